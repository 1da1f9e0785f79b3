using System.Runtime.InteropServices;
using LORREVEX.Framework.Forms;

namespace LORREVEX.Framework.Interface
{
	/// <summary>
	/// The object handed to scripts and COM clients. It gives them the public calls of the main
	/// form it was created for (Program.InterfaceType names the program's own subclass).
	/// </summary>
	[ComVisible(true)]
	public class Interface
	{
		public Interface(MainForm mainForm)
		{
			MainForm = mainForm;
		}

		/// <summary>
		/// The main form whose calls this object gives.
		/// </summary>
		protected MainForm MainForm { get; private set; }
	}
}
