using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// A user screen: a dock window holding the controls its UserScreenOptions describe, which
	/// scripts reach by name.
	/// </summary>
	public class UserScreen : DockForm
	{
		public UserScreen(LORREVEX.Framework.Logger.Logger logger, Trace trace, string persist, UserScreenOptions userScreenOptions, int index, MainForm mainForm)
			: base(logger, trace, persist + index, userScreenOptions.CardName)
		{
			UserScreenOptions = userScreenOptions;
			ShowInToolsMenu = true;
		}

		/// <summary>
		/// Whether the screen gets its own item in the Visualization menu.
		/// </summary>
		public bool ShowInToolsMenu { get; set; }

		public UserScreenOptions UserScreenOptions { get; private set; }

		ScriptEngine ScriptEngine { get; set; }

		/// <summary>
		/// The script engine that the screen's controls work with.
		/// </summary>
		public void SetScriptEngine(ScriptEngine scriptEngine)
		{
			ScriptEngine = scriptEngine;
		}

		/// <summary>
		/// The screen's control of that name. Throws when there is none, so it never returns null.
		/// </summary>
		public Control GetControl(string controlName)
		{
			Control[] found = Controls.Find(controlName, false);
			if (found.Length == 0)
			{
				throw new Exception("Control not found " + controlName + " on user screen " + Text + ".");
			}
			return found[0];
		}

		/// <summary>
		/// The controls on the screen.
		/// </summary>
		public List<Control> GetControls()
		{
			List<Control> controls = new List<Control>();
			foreach (Control control in Controls)
			{
				controls.Add(control);
			}
			return controls;
		}
	}
}
