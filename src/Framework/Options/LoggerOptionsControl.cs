/*
 * Builds the logger options page with two drop-down lists filled with the LogLevel and TraceLevel
 * enum names. Each list's Tag binds its Text to LoggerOptions for OptionsBaseControl.SetBinding.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options page for the levels from which the logger writes (LoggerOptions).
	/// </summary>
	public class LoggerOptionsControl : OptionsControl
	{
		private Label logLevelLabel;
		private ComboBox logLevelComboBox;
		private Label traceLevelLabel;
		private ComboBox traceLevelComboBox;

		public LoggerOptionsControl()
		{
			InitializeComponent();
		}

		private void LevelComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			// Under Mono choosing an item does not raise TextChanged, so the Text binding is
			// written to the options here.
			foreach (Binding binding in ((ComboBox)sender).DataBindings)
			{
				binding.WriteValue();
			}
		}

		/// <summary>
		/// Both lists use DropDownList style, so only the listed enum names can be chosen.
		/// </summary>
		private void InitializeComponent()
		{
			logLevelLabel = new Label();
			logLevelComboBox = new ComboBox();
			traceLevelLabel = new Label();
			traceLevelComboBox = new ComboBox();
			SuspendLayout();
			// 
			// logLevelLabel
			// 
			logLevelLabel.AutoSize = true;
			logLevelLabel.Location = new Point(3, 6);
			logLevelLabel.Name = "logLevelLabel";
			logLevelLabel.Text = "Log level";
			// 
			// logLevelComboBox
			// 
			logLevelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			logLevelComboBox.Items.AddRange(Enum.GetNames(typeof(LogLevel)));
			logLevelComboBox.Location = new Point(110, 3);
			logLevelComboBox.Name = "logLevelComboBox";
			logLevelComboBox.Size = new Size(120, 21);
			logLevelComboBox.TabIndex = 0;
			logLevelComboBox.Tag = "Text:LoggerOptions.LogLevel";
			logLevelComboBox.SelectedIndexChanged += LevelComboBoxSelectedIndexChanged;
			// 
			// traceLevelLabel
			// 
			traceLevelLabel.AutoSize = true;
			traceLevelLabel.Location = new Point(3, 33);
			traceLevelLabel.Name = "traceLevelLabel";
			traceLevelLabel.Text = "Trace level";
			// 
			// traceLevelComboBox
			// 
			traceLevelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			traceLevelComboBox.Items.AddRange(Enum.GetNames(typeof(TraceLevel)));
			traceLevelComboBox.Location = new Point(110, 30);
			traceLevelComboBox.Name = "traceLevelComboBox";
			traceLevelComboBox.Size = new Size(120, 21);
			traceLevelComboBox.TabIndex = 1;
			traceLevelComboBox.Tag = "Text:LoggerOptions.TraceLevel";
			traceLevelComboBox.SelectedIndexChanged += LevelComboBoxSelectedIndexChanged;
			// 
			// LoggerOptionsControl
			// 
			Controls.Add(logLevelLabel);
			Controls.Add(logLevelComboBox);
			Controls.Add(traceLevelLabel);
			Controls.Add(traceLevelComboBox);
			Hint = "Setup the levels from which messages are logged";
			Name = "LoggerOptionsControl";
			Size = new Size(320, 60);
			Title = "Logger";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
