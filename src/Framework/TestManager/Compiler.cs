namespace LORREVEX.Framework.TestManager
{
	/// <summary>
	/// Registers the program as a COM server (USBHub8 -r / -u, Setup menu). COM registration is
	/// not available on Mono, so nothing is registered yet and both calls report failure.
	/// </summary>
	public static class Compiler
	{
		/// <summary>
		/// Returns whether the assembly at path was registered; always false for now.
		/// </summary>
		public static bool Register(string path, bool codeBase)
		{
			return false;
		}

		/// <summary>
		/// Returns whether the assembly at path was unregistered; always false for now.
		/// </summary>
		public static bool Unregister(string path)
		{
			return false;
		}
	}
}
