using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The script editor window. It creates the main form's interface object from
	/// Program.InterfaceType, and holds the project's script and the namespaces registered for it.
	/// </summary>
	public class ScriptEngine : DockForm
	{
		readonly MainForm mainForm;
		readonly List<string> namespaces = new List<string>();
		readonly TextBox scriptTextBox;

		public ScriptEngine(MainForm mainForm, ScriptEngineOptions scriptEngineOptions, Type interfaceType)
			: base(mainForm.Logger, mainForm.Trace, "ScriptEngine", "Script editor")
		{
			this.mainForm = mainForm;
			if (interfaceType != null)
			{
				mainForm.Interface = (LORREVEX.Framework.Interface.Interface)Activator.CreateInstance(interfaceType, mainForm);
			}
			// Remote calls from other programs reach this main form.
			RemotingInterface.MainForm = mainForm;

			scriptTextBox = new TextBox();
			scriptTextBox.Dock = DockStyle.Fill;
			scriptTextBox.Multiline = true;
			scriptTextBox.AcceptsTab = true;
			scriptTextBox.WordWrap = false;
			scriptTextBox.ScrollBars = ScrollBars.Both;
			scriptTextBox.Font = new Font(FontFamily.GenericMonospace, 9F);
			Controls.Add(scriptTextBox);
		}

		/// <summary>
		/// Adds a namespace that scripts may use without qualifying its names.
		/// </summary>
		public void RegisterNamespace(string nspace)
		{
			if (!namespaces.Contains(nspace))
			{
				namespaces.Add(nspace);
			}
		}

		/// <summary>
		/// Called once the forms are initialized. Nothing is run at start yet.
		/// </summary>
		public void StartUp()
		{
		}

		public void RunScriptFromMainMenu()
		{
			throw new NotImplementedException("Scripts can't be run yet.");
		}

		/// <summary>
		/// Stops a running script. As no script can run yet, there is nothing to stop.
		/// </summary>
		public void TryStopScript()
		{
		}

		/// <summary>
		/// Loads a script file into the editor and shows the editor.
		/// </summary>
		public void LoadScript()
		{
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Filter = "C# script (*.cs)|*.cs|All files (*.*)|*.*";
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					scriptTextBox.Lines = File.ReadAllLines(openFileDialog.FileName);
					Show(mainForm.DockPanel);
				}
			}
		}

		/// <summary>
		/// Saves the editor's script to a file.
		/// </summary>
		public void SaveScript()
		{
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = "C# script (*.cs)|*.cs|All files (*.*)|*.*";
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					File.WriteAllLines(saveFileDialog.FileName, scriptTextBox.Lines);
				}
			}
		}

		/// <summary>
		/// Called before the project is saved. The script is not kept in the project yet.
		/// </summary>
		public void OnPresetSave()
		{
		}
	}
}
