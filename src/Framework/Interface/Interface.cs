/*
 * Each member packs its call to the main form into a lambda whose delegate type matches the result
 * type and passes it to the matching MainForm.Safe*Invoke, then returns whatever that gives back.
 * The only state held is the MainForm reference set at construction, so one instance always serves
 * one form. The calls in the Values region add false and TraceInfo to the MainForm call, except
 * GetInterfaceType, which passes only the name. The other calls forward their arguments unchanged.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Interface
{
	/// <summary>
	/// The object handed to scripts and COM clients. It gives them the public calls of the main
	/// form it was created for (Program.InterfaceType names the program's own subclass). Each call
	/// runs on the main form's thread through its Safe*Invoke, so MainForm.SafeInvoke decides
	/// whether a failure is thrown or only logged (and kept as the last error).
	/// </summary>
	[ComVisible(true)]
	public class Interface
	{
		/// <summary>
		/// The info argument of the value calls, so all of them carry the same caller tag whichever
		/// script or client makes them.
		/// </summary>
		const string TraceInfo = "Interface";

		/// <summary>
		/// The form is stored without a check, so a null mainForm makes every later call throw
		/// NullReferenceException on the caller's own thread, before any Safe*Invoke is reached.
		/// </summary>
		public Interface(MainForm mainForm)
		{
			MainForm = mainForm;
		}

		/// <summary>
		/// The main form whose calls this object gives.
		/// </summary>
		protected MainForm MainForm { get; private set; }

		#region Values
		public void SetValue(string name, double value)
		{
			// value.ToString() uses the current culture, so 1.5 becomes "1,5" under a culture with
			// a comma decimal separator; the value then takes the same string path as the overload
			// below.
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetValue(name, value.ToString(), false, TraceInfo)));
		}

		public void SetValue(string name, string value)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetValue(name, value, false, TraceInfo)));
		}

		public void SetEvent(string name)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetEvent(name, false, TraceInfo)));
		}

		public void SetStream(string name, double[] value)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetStream(name, value, false, TraceInfo)));
		}

		public void SetStringStream(string name, string[] value)
		{
			// MainForm.SetStream is overloaded too, and the compiler picks the string[] version
			// here and the double[] version above from the array type.
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetStream(name, value, false, TraceInfo)));
		}

		public double GetValue(string name)
		{
			return MainForm.SafeDoubleInvoke(new DoubleDelegate(() => MainForm.GetValue(name, false, TraceInfo)));
		}

		public string GetString(string name)
		{
			return MainForm.SafeStringInvoke(new StringDelegate(() => MainForm.GetString(name, false, TraceInfo)));
		}

		public double[] GetStream(string name)
		{
			return MainForm.SafeDoubleArrayInvoke(new DoubleArrayDelegate(() => MainForm.GetStream(name, false, TraceInfo)));
		}

		public string[] GetStringStream(string name)
		{
			return MainForm.SafeStringArrayInvoke(new StringArrayDelegate(() => MainForm.GetStringStream(name, false, TraceInfo)));
		}

		/// <summary>
		/// The VirtualInterfaceType flags of name as a number (Invalid when it is defined twice).
		/// </summary>
		public int GetInterfaceType(string name)
		{
			// The enum is cast to int so that scripts and COM clients get a plain number whose
			// bits are the flags.
			return MainForm.SafeIntInvoke(new IntDelegate(() => (int)MainForm.GetInterfaceType(name)));
		}

		/// <summary>
		/// Every valid name, as "Card.Name:Type;" (or "Name:Type;" for the main form's own names).
		/// </summary>
		public string GetInterfaceNames()
		{
			// The name list is read as the value named "InterfaceNames" through GetString, so it
			// follows the same path, tracing and error handling as any other string value.
			return MainForm.SafeStringInvoke(new StringDelegate(() => MainForm.GetString("InterfaceNames", false, TraceInfo)));
		}
		#endregion

		#region Windows
		public void ShowWindow(string title, int mode, bool activate, int x, int y, int w, int h, bool setPos, bool setSize, bool dockFull, IntPtr parent)
		{
			// Every argument, including the parent window handle, is passed on as given; the flags
			// setPos, setSize and dockFull are interpreted by MainForm.
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ShowWindow(title, mode, activate, x, y, w, h, setPos, setSize, dockFull, parent)));
		}

		public void HideWindow(string title)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.HideWindow(title)));
		}

		public void UpdateWindow(string title)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.UpdateWindow(title)));
		}

		public void SetWindowTitle(string title, string value)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetWindowTitle(title, value)));
		}

		public void SetPos(int x, int y)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetPos(x, y)));
		}

		public void SetSize(int w, int h)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetSize(w, h)));
		}

		public void SetTopMost(bool value)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetTopMost(value)));
		}

		public void ShowMainMenu()
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ShowMainMenu()));
		}

		public void HideMainMenu()
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.HideMainMenu(true)));
		}

		public void ShowToolmonitorEmbedded(IntPtr parent, int left, int top, int width, int height, bool setSize, bool show)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ShowToolmonitorEmbedded(parent, left, top, width, height, setSize, show)));
		}

		public void HideEmbeddedForms()
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.HideEmbeddedForms()));
		}

		public void ChangeParent(IntPtr handle)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ChangeParent(handle)));
		}

		public void ResizeEmbeddedForms(int width, int height)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ResizeEmbeddedForms(width, height)));
		}

		public void ResizeEmbeddedFormsEx(int width, int height)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ResizeEmbeddedFormsEx(width, height)));
		}
		#endregion

		#region Presets and setup
		public void LoadPresetFromFile(string fileName, bool updateDefaultOptions)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.LoadPresetFromFile(fileName, updateDefaultOptions)));
		}

		public void LoadPresetFromString(string content, string preset)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.LoadPresetFromString(content, preset)));
		}

		public void SavePreset(string fileName, bool adjustCurrentPreset)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SavePreset(fileName, adjustCurrentPreset)));
		}

		public string GetSetup()
		{
			return MainForm.SafeStringInvoke(new StringDelegate(() => MainForm.GetSetup()));
		}

		public string GetSetupWithoutLayout()
		{
			return MainForm.SafeStringInvoke(new StringDelegate(() => MainForm.GetSetupWithoutLayout()));
		}
		#endregion

		#region User screens
		/// <summary>
		/// A control of a user screen, found by the screen's default or card name.
		/// </summary>
		public Control GetUserScreenControl(string userScreen, string controlName)
		{
			Control control = null;
			// There is no Control-returning Safe*Invoke, so the lambda writes into the captured
			// local instead. This relies on SafeVoidInvoke having run the delegate by the time it
			// returns.
			MainForm.SafeVoidInvoke(new VoidDelegate(() => control = MainForm.GetUserScreenControl(userScreen, controlName)));
			// When the lookup failed and the failure was only logged, the assignment never
			// happened and null is returned.
			return control;
		}
		#endregion

		#region Last error
		public string GetLastError()
		{
			return MainForm.SafeStringInvoke(new StringDelegate(() => MainForm.GetLastError()));
		}

		public void ClearLastError()
		{
			// This is the only call here that passes a second argument (true) to SafeVoidInvoke;
			// all the others use its one-argument form.
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ClearLastError()), true);
		}

		public void ClearCriticalWarning()
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ClearCriticalWarning()));
		}
		#endregion

		#region Events
		public string GetNextEvent()
		{
			return MainForm.SafeStringInvoke(new StringDelegate(() => MainForm.GetNextEvent()));
		}

		public int GetEventCount()
		{
			return MainForm.SafeIntInvoke(new IntDelegate(() => MainForm.GetEventCount()));
		}

		public bool HasEvents()
		{
			// Unlike the other calls, this one uses Func<bool> rather than a named delegate type,
			// because SafeBoolInvoke takes that.
			return MainForm.SafeBoolInvoke(new Func<bool>(() => MainForm.HasEvents()));
		}

		public void ClearEvents()
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.ClearEvents()));
		}

		public void SetRemoteEvent(string value)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetRemoteEvent(value)));
		}
		#endregion

		#region User level, test mode and version
		public void SetUserLevel(UserLevel value)
		{
			// The enum is passed on unchanged; a COM client supplies its underlying integer.
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetUserLevel(value)));
		}

		public void SetTestMode(TestMode value)
		{
			MainForm.SafeVoidInvoke(new VoidDelegate(() => MainForm.SetTestMode(value)));
		}

		public int GetVersion()
		{
			return MainForm.SafeIntInvoke(new IntDelegate(() => MainForm.GetVersion()));
		}

		public string GetVersionString()
		{
			return MainForm.SafeStringInvoke(new StringDelegate(() => MainForm.GetVersionString()));
		}
		#endregion
	}
}
