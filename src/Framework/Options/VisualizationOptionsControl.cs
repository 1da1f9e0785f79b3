/*
 * Builds a page that binds a check box to MainFormLayout.ShowMainMenu and a number box to
 * TraceOptions.MaxTraceLines through their Tags.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options page for the main menu (MainFormLayout.ShowMainMenu) and the length of the trace
	/// (TraceOptions.MaxTraceLines).
	/// </summary>
	public class VisualizationOptionsControl : OptionsControl
	{
		private CheckBox showMainMenuCheckBox;
		private Label maxTraceLinesLabel;
		private NumericUpDown maxTraceLinesNumericUpDown;

		public VisualizationOptionsControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The trace-lines box accepts 1 to 1000000.
		/// </summary>
		private void InitializeComponent()
		{
			showMainMenuCheckBox = new CheckBox();
			maxTraceLinesLabel = new Label();
			maxTraceLinesNumericUpDown = new NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(maxTraceLinesNumericUpDown)).BeginInit();
			SuspendLayout();
			// 
			// showMainMenuCheckBox
			// 
			showMainMenuCheckBox.AutoSize = true;
			showMainMenuCheckBox.Location = new Point(110, 3);
			showMainMenuCheckBox.Name = "showMainMenuCheckBox";
			showMainMenuCheckBox.TabIndex = 0;
			showMainMenuCheckBox.Tag = "Checked:MainFormLayout.ShowMainMenu";
			showMainMenuCheckBox.Text = "Show main menu";
			// 
			// maxTraceLinesLabel
			// 
			maxTraceLinesLabel.AutoSize = true;
			maxTraceLinesLabel.Location = new Point(3, 33);
			maxTraceLinesLabel.Name = "maxTraceLinesLabel";
			maxTraceLinesLabel.Text = "Trace lines";
			// 
			// maxTraceLinesNumericUpDown
			// 
			maxTraceLinesNumericUpDown.Location = new Point(110, 30);
			maxTraceLinesNumericUpDown.Maximum = new decimal(1000000);
			maxTraceLinesNumericUpDown.Minimum = new decimal(1);
			maxTraceLinesNumericUpDown.Name = "maxTraceLinesNumericUpDown";
			maxTraceLinesNumericUpDown.Size = new Size(80, 20);
			maxTraceLinesNumericUpDown.TabIndex = 1;
			maxTraceLinesNumericUpDown.Tag = "Value:TraceOptions.MaxTraceLines";
			// 
			// VisualizationOptionsControl
			// 
			Controls.Add(showMainMenuCheckBox);
			Controls.Add(maxTraceLinesLabel);
			Controls.Add(maxTraceLinesNumericUpDown);
			Hint = "Setup main menu and trace length";
			Name = "VisualizationOptionsControl";
			Size = new Size(320, 60);
			Title = "Visualization";
			((System.ComponentModel.ISupportInitialize)(maxTraceLinesNumericUpDown)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
