/*
 * Builds a page whose number box, bound through its Tag, edits
 * ScriptEngineOptions.NumberReportForms; no Minimum or Maximum is set, so the control's default
 * range applies.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options page for the number of report views (ScriptEngineOptions.NumberReportForms).
	/// </summary>
	public class ReportOptionsControl : OptionsControl
	{
		private Label reportFormsLabel;
		private NumericUpDown reportFormsNumericUpDown;

		public ReportOptionsControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			reportFormsLabel = new Label();
			reportFormsNumericUpDown = new NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(reportFormsNumericUpDown)).BeginInit();
			SuspendLayout();
			// 
			// reportFormsLabel
			// 
			reportFormsLabel.AutoSize = true;
			reportFormsLabel.Location = new Point(3, 6);
			reportFormsLabel.Name = "reportFormsLabel";
			reportFormsLabel.Text = "Report views";
			// 
			// reportFormsNumericUpDown
			// 
			reportFormsNumericUpDown.Location = new Point(110, 3);
			reportFormsNumericUpDown.Name = "reportFormsNumericUpDown";
			reportFormsNumericUpDown.Size = new Size(80, 20);
			reportFormsNumericUpDown.TabIndex = 0;
			reportFormsNumericUpDown.Tag = "Value:ScriptEngineOptions.NumberReportForms";
			// 
			// ReportOptionsControl
			// 
			Controls.Add(reportFormsLabel);
			Controls.Add(reportFormsNumericUpDown);
			Hint = "Setup the number of report views";
			Name = "ReportOptionsControl";
			Size = new Size(320, 30);
			Title = "Report";
			((System.ComponentModel.ISupportInitialize)(reportFormsNumericUpDown)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
