/*
 * Builds the remoting page, which binds a check box to GeneralOptions.Remoting and a text box to
 * GeneralOptions.RemotingChannel through their Tags.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options page for remoting (GeneralOptions.Remoting and RemotingChannel).
	/// </summary>
	public class RemotingOptionsControl : OptionsControl
	{
		private CheckBox remotingCheckBox;
		private Label channelLabel;
		private TextBox channelTextBox;
		private Label defaultChannelLabel;

		public RemotingOptionsControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// defaultChannel is the name used when the channel is left empty; the page shows it.
		/// </summary>
		public RemotingOptionsControl(string defaultChannel)
		{
			InitializeComponent();
			// The parameterless constructor leaves this label empty.
			defaultChannelLabel.Text = "Empty uses " + defaultChannel;
		}

		private void InitializeComponent()
		{
			remotingCheckBox = new CheckBox();
			channelLabel = new Label();
			channelTextBox = new TextBox();
			defaultChannelLabel = new Label();
			SuspendLayout();
			// 
			// remotingCheckBox
			// 
			remotingCheckBox.AutoSize = true;
			remotingCheckBox.Location = new Point(110, 3);
			remotingCheckBox.Name = "remotingCheckBox";
			remotingCheckBox.TabIndex = 0;
			remotingCheckBox.Tag = "Checked:GeneralOptions.Remoting";
			remotingCheckBox.Text = "Remoting";
			// 
			// channelLabel
			// 
			channelLabel.AutoSize = true;
			channelLabel.Location = new Point(3, 33);
			channelLabel.Name = "channelLabel";
			channelLabel.Text = "Channel";
			// 
			// channelTextBox
			// 
			channelTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			channelTextBox.Location = new Point(110, 30);
			channelTextBox.Name = "channelTextBox";
			channelTextBox.Size = new Size(200, 20);
			channelTextBox.TabIndex = 1;
			channelTextBox.Tag = "Text:GeneralOptions.RemotingChannel";
			// 
			// defaultChannelLabel
			// 
			defaultChannelLabel.AutoSize = true;
			defaultChannelLabel.Location = new Point(107, 56);
			defaultChannelLabel.Name = "defaultChannelLabel";
			defaultChannelLabel.Text = string.Empty;
			// 
			// RemotingOptionsControl
			// 
			Controls.Add(remotingCheckBox);
			Controls.Add(channelLabel);
			Controls.Add(channelTextBox);
			Controls.Add(defaultChannelLabel);
			Hint = "Setup remoting: channel name, or port:name for a TCP channel";
			Name = "RemotingOptionsControl";
			Size = new Size(320, 75);
			Title = "Remoting";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
