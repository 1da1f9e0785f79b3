/*
 * Builds a page with one check box whose Tag binds its Checked state to StatusLightOptions.Active.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options page for the status light window (StatusLightOptions.Active).
	/// </summary>
	public class StatusLightOptionsControl : OptionsControl
	{
		private CheckBox activeCheckBox;

		public StatusLightOptionsControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			activeCheckBox = new CheckBox();
			SuspendLayout();
			// 
			// activeCheckBox
			// 
			activeCheckBox.AutoSize = true;
			activeCheckBox.Location = new Point(110, 3);
			activeCheckBox.Name = "activeCheckBox";
			activeCheckBox.TabIndex = 0;
			activeCheckBox.Tag = "Checked:StatusLightOptions.Active";
			activeCheckBox.Text = "Active";
			// 
			// StatusLightOptionsControl
			// 
			Controls.Add(activeCheckBox);
			Hint = "Setup the status light";
			Name = "StatusLightOptionsControl";
			Size = new Size(320, 30);
			Title = "Status light";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
