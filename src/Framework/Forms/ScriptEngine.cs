using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LORREVEX.Framework.Options;
using Microsoft.CSharp;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The script editor window. It creates the main form's interface object from
	/// Program.InterfaceType, and edits, compiles and runs the project's script: a class derived
	/// from Program.ScriptType whose Run method runs on a thread of its own. Compile errors, what
	/// the script logs and its exceptions are shown below the script and logged.
	/// </summary>
	public class ScriptEngine : DockForm
	{
		readonly MainForm mainForm;
		readonly ScriptEngineOptions scriptEngineOptions;
		readonly Type scriptType;
		readonly List<string> namespaces = new List<string>();
		readonly TextBox scriptTextBox;
		readonly ListBox outputListBox;
		readonly CheckBox runAtStartUpCheckBox;
		Thread scriptThread;

		public ScriptEngine(MainForm mainForm, ScriptEngineOptions scriptEngineOptions, Type interfaceType)
			: base(mainForm.Logger, mainForm.Trace, "ScriptEngine", "Script editor")
		{
			this.mainForm = mainForm;
			this.scriptEngineOptions = scriptEngineOptions;
			if (interfaceType != null)
			{
				mainForm.Interface = (LORREVEX.Framework.Interface.Interface)Activator.CreateInstance(interfaceType, mainForm);
			}

			scriptType = mainForm.Program.ScriptType ?? typeof(LORREVEX.Framework.Interface.Script);
			RegisterNamespace("System");
			RegisterNamespace("System.Threading");
			RegisterNamespace(scriptType.Namespace);
			// A new project's script: the script class with an empty Run.
			if (string.IsNullOrEmpty(mainForm.BaseScript))
			{
				mainForm.BaseScript = string.Join(Environment.NewLine,
					"public class ProjectScript : " + scriptType.Name,
					"{",
					"\tpublic override void Run()",
					"\t{",
					"\t}",
					"}",
					"");
			}
			mainForm.ProjectScript = (scriptEngineOptions.Script == string.Empty) ? mainForm.BaseScript : scriptEngineOptions.Script;

			scriptTextBox = new TextBox();
			scriptTextBox.Dock = DockStyle.Fill;
			scriptTextBox.Multiline = true;
			scriptTextBox.AcceptsReturn = true;
			scriptTextBox.AcceptsTab = true;
			scriptTextBox.WordWrap = false;
			scriptTextBox.ScrollBars = ScrollBars.Both;
			scriptTextBox.Font = new Font(FontFamily.GenericMonospace, 9F);
			scriptTextBox.Text = mainForm.ProjectScript;

			outputListBox = new ListBox();
			outputListBox.Dock = DockStyle.Fill;
			outputListBox.IntegralHeight = false;
			outputListBox.HorizontalScrollbar = true;
			outputListBox.Font = new Font(FontFamily.GenericMonospace, 9F);

			SplitContainer splitContainer = new SplitContainer();
			splitContainer.Dock = DockStyle.Fill;
			splitContainer.Orientation = Orientation.Horizontal;
			splitContainer.Panel1.Controls.Add(scriptTextBox);
			splitContainer.Panel2.Controls.Add(outputListBox);

			runAtStartUpCheckBox = new CheckBox();
			runAtStartUpCheckBox.Dock = DockStyle.Top;
			runAtStartUpCheckBox.Text = "Run the script when the project is loaded";
			runAtStartUpCheckBox.Checked = scriptEngineOptions.RunAtStartUp;

			Controls.Add(splitContainer);
			Controls.Add(runAtStartUpCheckBox);
			Size = new Size(600, 500);
			splitContainer.SplitterDistance = 360;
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
		/// Called once the forms are initialized: runs the script when the options ask for it.
		/// </summary>
		public void StartUp()
		{
			if (scriptEngineOptions.RunAtStartUp)
			{
				try
				{
					RunScriptFromMainMenu();
				}
				catch (Exception ex)
				{
					Logger.Log("Script", LogLevel.Error, ex);
				}
			}
		}

		/// <summary>
		/// Compiles the editor's script and runs it on a thread of its own; a script that is still
		/// running is stopped first. Compile errors are shown in the window.
		/// </summary>
		public void RunScriptFromMainMenu()
		{
			TryStopScript();
			outputListBox.Items.Clear();
			mainForm.ProjectScript = scriptTextBox.Text;
			LORREVEX.Framework.Interface.Script script = CompileScript(mainForm.ProjectScript);
			if (script == null)
			{
				Show(mainForm.DockPanel);
				return;
			}
			mainForm.ScriptIndex++;
			int index = mainForm.ScriptIndex;
			mainForm.Script = script;
			AddOutputLine(string.Format("Script {0} started", index), LogLevel.Info);
			scriptThread = new Thread(() => RunScript(script, index));
			scriptThread.Name = "Script " + index;
			scriptThread.IsBackground = true;
			scriptThread.Start();
		}

		/// <summary>
		/// Stops a running script: its thread is aborted and awaited.
		/// </summary>
		public void TryStopScript()
		{
			if (scriptThread != null && scriptThread.IsAlive)
			{
				scriptThread.Abort();
				if (scriptThread.Join(2000))
				{
					// Said here, as an abort before the script's thread enters RunScript ends the
					// thread without running its handlers.
					AddOutputLine(string.Format("Script {0} stopped", mainForm.ScriptIndex), LogLevel.Info);
					mainForm.Script = null;
				}
				else
				{
					Logger.Log("Script", LogLevel.Warning, "The script doesn't stop.");
				}
			}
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
		/// Called before the project is saved: the editor's script and the start-up choice go into
		/// the options.
		/// </summary>
		public void OnPresetSave()
		{
			mainForm.ProjectScript = scriptTextBox.Text;
			scriptEngineOptions.Script = mainForm.ProjectScript;
			scriptEngineOptions.RunAtStartUp = runAtStartUpCheckBox.Checked;
		}

		/// <summary>
		/// MainForm asks every window for its state (for the setup, the options dialog and the
		/// check for changes): the editor's script and the start-up choice go into the options.
		/// </summary>
		public override void UpdateOptions(bool withLayout)
		{
			OnPresetSave();
		}

		/// <summary>
		/// The project is dropped: a running script is stopped first.
		/// </summary>
		public override void Deinitialize()
		{
			TryStopScript();
			base.Deinitialize();
		}

		/// <summary>
		/// Shows a line below the script and logs it. May be called from any thread.
		/// </summary>
		internal void AddOutputLine(string line, LogLevel logLevel)
		{
			Logger.Log("Script", logLevel, line);
			if (mainForm.InvokeRequired)
			{
				if (!mainForm.IsDisposed)
				{
					mainForm.BeginInvoke(new Action<string>(AddOutputListLine), line);
				}
			}
			else
			{
				AddOutputListLine(line);
			}
		}

		void AddOutputListLine(string line)
		{
			if (!outputListBox.IsDisposed)
			{
				outputListBox.Items.Add(line);
				outputListBox.TopIndex = outputListBox.Items.Count - 1;
			}
		}

		/// <summary>
		/// Compiles the script against the program's assembly and the assemblies it references,
		/// with a using directive for each registered namespace, and creates an object of its class
		/// derived from the script type. Returns null, after showing why, when that fails.
		/// </summary>
		LORREVEX.Framework.Interface.Script CompileScript(string source)
		{
			CompilerParameters parameters = new CompilerParameters();
			parameters.GenerateInMemory = true;
			Assembly programAssembly = scriptType.Assembly;
			parameters.ReferencedAssemblies.Add(programAssembly.Location);
			foreach (AssemblyName assemblyName in programAssembly.GetReferencedAssemblies())
			{
				parameters.ReferencedAssemblies.Add(Assembly.Load(assemblyName).Location);
			}
			StringBuilder code = new StringBuilder();
			foreach (string nspace in namespaces)
			{
				code.AppendLine("using " + nspace + ";");
			}
			// Line numbers of errors count from the script's first line.
			code.AppendLine("#line 1");
			code.Append(source);
			CompilerResults results;
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				results = provider.CompileAssemblyFromSource(parameters, code.ToString());
			}
			if (results.Errors.HasErrors)
			{
				foreach (CompilerError error in results.Errors)
				{
					if (!error.IsWarning)
					{
						AddOutputLine(string.Format("Line {0}, column {1}: {2} ({3})", error.Line, error.Column, error.ErrorText, error.ErrorNumber), LogLevel.Error);
					}
				}
				return null;
			}
			Type type = results.CompiledAssembly.GetTypes().FirstOrDefault(t => scriptType.IsAssignableFrom(t) && !t.IsAbstract);
			if (type == null)
			{
				AddOutputLine("The script holds no class derived from " + scriptType.Name + ".", LogLevel.Error);
				return null;
			}
			LORREVEX.Framework.Interface.Script script = (LORREVEX.Framework.Interface.Script)Activator.CreateInstance(type);
			script.Interface = mainForm.Interface;
			script.ScriptEngine = this;
			return script;
		}

		/// <summary>
		/// The script's thread: runs the script and shows how it ended.
		/// </summary>
		void RunScript(LORREVEX.Framework.Interface.Script script, int index)
		{
			try
			{
				script.Run();
				AddOutputLine(string.Format("Script {0} ended", index), LogLevel.Info);
			}
			catch (ThreadAbortException)
			{
				// Stopped: TryStopScript says so.
			}
			catch (Exception ex)
			{
				AddOutputLine(string.Format("Script {0}: {1}", index, Logger.RemoveTargetInvocationException(ex).Message), LogLevel.Error);
				Logger.Log("Script", LogLevel.ErrorTrace, ex.StackTrace);
			}
			finally
			{
				if (!mainForm.IsDisposed)
				{
					mainForm.BeginInvoke(new Action(() => EndOfRun(index)));
				}
			}
		}

		void EndOfRun(int index)
		{
			// A newer run keeps its script.
			if (mainForm.ScriptIndex == index)
			{
				mainForm.Script = null;
			}
		}
	}
}
