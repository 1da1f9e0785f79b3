/*
 * Builds a page that binds a number box to ScriptEngineOptions.NumberUserScreens and a check box
 * to ShowDesignerMenus through their Tags, for OptionsBaseControl.SetBinding.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options page for the user screens and designer menus of the script engine
	/// (ScriptEngineOptions).
	/// </summary>
	public class ScriptOptionsControl : OptionsControl
	{
		private Label userScreensLabel;
		private NumericUpDown userScreensNumericUpDown;
		private CheckBox designerMenusCheckBox;

		public ScriptOptionsControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			userScreensLabel = new Label();
			userScreensNumericUpDown = new NumericUpDown();
			designerMenusCheckBox = new CheckBox();
			((System.ComponentModel.ISupportInitialize)(userScreensNumericUpDown)).BeginInit();
			SuspendLayout();
			// 
			// userScreensLabel
			// 
			userScreensLabel.AutoSize = true;
			userScreensLabel.Location = new Point(3, 6);
			userScreensLabel.Name = "userScreensLabel";
			userScreensLabel.Text = "User screens";
			// 
			// userScreensNumericUpDown
			// 
			userScreensNumericUpDown.Location = new Point(110, 3);
			userScreensNumericUpDown.Name = "userScreensNumericUpDown";
			userScreensNumericUpDown.Size = new Size(80, 20);
			userScreensNumericUpDown.TabIndex = 0;
			userScreensNumericUpDown.Tag = "Value:ScriptEngineOptions.NumberUserScreens";
			// 
			// designerMenusCheckBox
			// 
			designerMenusCheckBox.AutoSize = true;
			designerMenusCheckBox.Location = new Point(110, 30);
			designerMenusCheckBox.Name = "designerMenusCheckBox";
			designerMenusCheckBox.TabIndex = 1;
			designerMenusCheckBox.Tag = "Checked:ScriptEngineOptions.ShowDesignerMenus";
			designerMenusCheckBox.Text = "Show designer menus";
			// 
			// ScriptOptionsControl
			// 
			Controls.Add(userScreensLabel);
			Controls.Add(userScreensNumericUpDown);
			Controls.Add(designerMenusCheckBox);
			Hint = "Setup user screens and designer menus";
			Name = "ScriptOptionsControl";
			Size = new Size(320, 60);
			Title = "Script";
			((System.ComponentModel.ISupportInitialize)(userScreensNumericUpDown)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
