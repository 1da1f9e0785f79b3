using System.Collections.Generic;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Settings of the script engine and of the forms it drives (user screens, report views).
	/// </summary>
	public class ScriptEngineOptions
	{
		public ScriptEngineOptions()
		{
			NumberReportForms = 0;
			NumberUserScreens = 0;
			ShowDesignerMenus = false;
			Script = string.Empty;
			RunAtStartUp = false;
			// Starts empty: XmlSerializer adds the loaded entries to the list it finds here.
			UserScreenOptions = new List<UserScreenOptions>();
		}

		public int NumberReportForms { get; set; }

		public int NumberUserScreens { get; set; }

		public bool ShowDesignerMenus { get; set; }

		/// <summary>
		/// The project's script (C# source); empty until the project's script is first saved.
		/// </summary>
		public string Script { get; set; }

		/// <summary>
		/// The script is run when the project is loaded.
		/// </summary>
		public bool RunAtStartUp { get; set; }

		/// <summary>
		/// One entry per user screen; MainForm keeps the count equal to NumberUserScreens.
		/// </summary>
		public List<UserScreenOptions> UserScreenOptions { get; set; }
	}
}
