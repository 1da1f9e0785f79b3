using System;
using System.Windows.Forms;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The designer window of one user screen, opened from Visualization → Designer.
	/// </summary>
	public class Designer : Form
	{
		public Designer(LORREVEX.Framework.Logger.Logger logger, UserScreen userScreen, ToolStripMenuItem toolStripMenuItem, ScriptEngine scriptEngine, Type[] userControls)
		{
			Text = "Designer - " + userScreen.Text;
		}

		/// <summary>
		/// Closes the designer when the main form's forms are deinitialized.
		/// </summary>
		public void Deinitialize()
		{
			Close();
		}
	}
}
