using System.Runtime.InteropServices;
using LORREVEX.Framework.Forms;

namespace LORREVEX.Framework.Interface
{
	/// <summary>
	/// Base class of a project's script. The program's script class (Program.ScriptType) derives
	/// from it and reaches the program through Interface. The project's script derives from that
	/// class and overrides Run, which Script → Run calls on a thread of its own.
	/// </summary>
	[ComVisible(true)]
	public class Script
	{
		/// <summary>
		/// The interface object of the main form the script runs in.
		/// </summary>
		public Interface Interface { get; set; }

		/// <summary>
		/// The script engine that runs the script; it shows what the script logs.
		/// </summary>
		internal ScriptEngine ScriptEngine { get; set; }

		/// <summary>
		/// The script's entry point. Script → Stop aborts it.
		/// </summary>
		public virtual void Run()
		{
		}

		/// <summary>
		/// Writes a line to the script editor's output and to the logger.
		/// </summary>
		public void Log(string message)
		{
			ScriptEngine.AddOutputLine(message, LogLevel.Info);
		}
	}
}
