/*
 * Builds a fixed-size About dialog from the assembly that holds the program's main form type. The
 * heading shows that assembly's AssemblyTitle when one is set and not empty, otherwise the
 * assembly's name.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The Help menu's About dialog: the program's title and version.
	/// </summary>
	public class AboutBox : Form
	{
		public AboutBox(Program program)
		{
			Assembly assembly = program.MainFormType.Assembly;
			string title = assembly.GetName().Name;
			object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			if (attributes.Length > 0 && ((AssemblyTitleAttribute)attributes[0]).Title != string.Empty)
			{
				title = ((AssemblyTitleAttribute)attributes[0]).Title;
			}

			Label titleLabel = new Label
			{
				Text = title,
				Font = new Font(Font.FontFamily, 12F, FontStyle.Bold),
				Location = new Point(12, 12),
				Size = new Size(296, 24)
			};
			Label versionLabel = new Label
			{
				Text = "Version " + assembly.GetName().Version,
				Location = new Point(12, 44),
				Size = new Size(296, 20)
			};
			Button okButton = new Button
			{
				Text = "OK",
				DialogResult = DialogResult.OK,
				Location = new Point(233, 76),
				Size = new Size(75, 23)
			};

			Text = "About " + title;
			ClientSize = new Size(320, 111);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// OK is both the accept and the cancel button, so Enter and Escape both close the
			// dialog with DialogResult.OK.
			AcceptButton = okButton;
			CancelButton = okButton;
			Controls.Add(titleLabel);
			Controls.Add(versionLabel);
			Controls.Add(okButton);
		}
	}
}
