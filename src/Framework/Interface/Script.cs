using System.Runtime.InteropServices;

namespace LORREVEX.Framework.Interface
{
	/// <summary>
	/// Base class of a project's script. The program's script class (Program.ScriptType) derives
	/// from it and reaches the program through Interface.
	/// </summary>
	[ComVisible(true)]
	public class Script
	{
		/// <summary>
		/// The interface object of the main form the script runs in.
		/// </summary>
		public Interface Interface { get; set; }
	}
}
