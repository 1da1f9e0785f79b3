using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;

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
			AutoScroll = true;
			CreateControls();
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
		/// Replaces the screen's controls by new ones made from UserScreenOptions.UserControls
		/// (the designer calls it after each change). An entry whose type is not found is logged
		/// and left out.
		/// </summary>
		public void CreateControls()
		{
			while (Controls.Count > 0)
			{
				Controls[0].Dispose();
			}
			foreach (UserScreenControlOptions userControl in UserScreenOptions.UserControls)
			{
				Control control = CreateControl(userControl);
				if (control == null)
				{
					Logger.Log(GetType().ToString(), LogLevel.Warning, "Control type not found " + userControl.TypeName + " on user screen " + Text + ".");
				}
				else
				{
					Controls.Add(control);
				}
			}
		}

		/// <summary>
		/// A new control as the entry describes it, or null when its type is not found. A
		/// DigitalIoControlEx becomes a switch (an output); the name is shown as its comment or text.
		/// </summary>
		public static Control CreateControl(UserScreenControlOptions userControl)
		{
			Type type = FindType(userControl.TypeName);
			if (type == null)
			{
				return null;
			}
			Control control = (Control)Activator.CreateInstance(type);
			control.Name = userControl.Name;
			control.Location = new Point(userControl.Location.X, userControl.Location.Y);
			control.Size = new Size(userControl.Size.Width, userControl.Size.Height);
			DigitalIoControlEx digitalIoControl = control as DigitalIoControlEx;
			AnalogInputControl analogInputControl = control as AnalogInputControl;
			if (digitalIoControl != null)
			{
				digitalIoControl.Output = true;
				digitalIoControl.Comment = userControl.Name;
			}
			else if (analogInputControl != null)
			{
				analogInputControl.Comment = userControl.Name;
			}
			else
			{
				control.Text = userControl.Name;
			}
			return control;
		}

		static Type FindType(string typeName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName);
				if (type != null)
				{
					return type;
				}
			}
			return null;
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
