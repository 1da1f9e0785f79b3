using System.Text;
using System.Windows.Forms;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The window that shows the program's interface help (Program.InterfaceHelp): the names and
	/// calls that scripts and other programs can use.
	/// </summary>
	public class InterfaceHelp : DockForm
	{
		public InterfaceHelp(LORREVEX.Framework.Logger.Logger logger, Program program)
			: base(logger, null, "InterfaceHelp", "Interface")
		{
			TextBox textBox = new TextBox();
			textBox.Dock = DockStyle.Fill;
			textBox.Multiline = true;
			textBox.ReadOnly = true;
			textBox.ScrollBars = ScrollBars.Both;
			textBox.WordWrap = false;
			textBox.Lines = Encoding.UTF8.GetString(program.InterfaceHelp).Replace("\r\n", "\n").Split('\n');
			Controls.Add(textBox);
		}
	}
}
