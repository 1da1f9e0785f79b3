/*
 * Lays out the General options page. Each editor's Tag pairs a control property with a
 * GeneralOptions property, and the priority items run in PriorityIndex order.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options page for the application title and the process priority (GeneralOptions).
	/// </summary>
	public class GeneralOptionsControl : OptionsControl
	{
		private Label titleLabel;
		private TextBox titleTextBox;
		private Label priorityLabel;
		private ComboBox priorityComboBox;

		public GeneralOptionsControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			titleLabel = new Label();
			titleTextBox = new TextBox();
			priorityLabel = new Label();
			priorityComboBox = new ComboBox();
			SuspendLayout();
			// 
			// titleLabel
			// 
			titleLabel.AutoSize = true;
			titleLabel.Location = new Point(3, 6);
			titleLabel.Name = "titleLabel";
			titleLabel.Text = "Application title";
			// 
			// titleTextBox
			// 
			titleTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			titleTextBox.Location = new Point(110, 3);
			titleTextBox.Name = "titleTextBox";
			titleTextBox.Size = new Size(200, 20);
			titleTextBox.TabIndex = 0;
			titleTextBox.Tag = "Text:GeneralOptions.ApplicationTitle";
			// 
			// priorityLabel
			// 
			priorityLabel.AutoSize = true;
			priorityLabel.Location = new Point(3, 33);
			priorityLabel.Name = "priorityLabel";
			priorityLabel.Text = "Process priority";
			// 
			// priorityComboBox
			// 
			priorityComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			priorityComboBox.Items.AddRange(new object[] { "Idle", "Below normal", "Normal", "Above normal", "High", "Real time" });
			priorityComboBox.Location = new Point(110, 30);
			priorityComboBox.Name = "priorityComboBox";
			priorityComboBox.Size = new Size(120, 21);
			priorityComboBox.TabIndex = 1;
			priorityComboBox.Tag = "SelectedIndex:GeneralOptions.PriorityIndex";
			// 
			// GeneralOptionsControl
			// 
			Controls.Add(titleLabel);
			Controls.Add(titleTextBox);
			Controls.Add(priorityLabel);
			Controls.Add(priorityComboBox);
			Hint = "Setup application title and process priority";
			Name = "GeneralOptionsControl";
			Size = new Size(320, 60);
			Title = "General";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
