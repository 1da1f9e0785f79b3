using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;

namespace LORREVEX.Framework
{
	/// <summary>
	/// The start of a program: the types that make up the product (set by the product's own
	/// Program in its constructor), its presets, and how the main window behaves. MainLoop opens
	/// the main window and runs until it is closed.
	/// </summary>
	public class Program
	{
		public Program() : this(null)
		{
		}

		/// <summary>
		/// The command-line arguments select nothing yet; args may be null.
		/// </summary>
		public Program(string[] args)
		{
			Presets = new List<ProgramPresets>();
			Instance = string.Empty;
			CanClose = true;
			HideAllowed = true;
			ShowInTaskBar = true;
		}

		public Type InterfaceType { get; set; }

		public Type ScriptType { get; set; }

		public Type OptionsDialogType { get; set; }

		public Type OptionsType { get; set; }

		/// <summary>
		/// A MainForm with a constructor that takes the Program.
		/// </summary>
		public Type MainFormType { get; set; }

		/// <summary>
		/// The entries of the Presets menu in their order; the first one is loaded when there are
		/// no saved options yet.
		/// </summary>
		public List<ProgramPresets> Presets { get; private set; }

		/// <summary>
		/// Name of this instance when several run side by side; empty for the only one.
		/// </summary>
		public string Instance { get; set; }

		/// <summary>
		/// Shown on the main window while it starts; without a logo there is no splash screen.
		/// </summary>
		public Image ProductLogo { get; set; }

		public bool ShowSplashScreen
		{
			get { return ProductLogo != null; }
		}

		public bool HideOnStartup { get; set; }

		/// <summary>
		/// Whether the File menu offers to hide the main window to the tray.
		/// </summary>
		public bool HideAllowed { get; set; }

		public bool ToolWindow { get; set; }

		public bool ShowInTaskBar { get; set; }

		public bool TopMost { get; set; }

		/// <summary>
		/// Set when the program runs inside a host program: it then never ends the message loop
		/// and never writes presets.
		/// </summary>
		public bool IsEmbeddedTool { get; set; }

		/// <summary>
		/// False when closing the main window could break a host program (asked before closing).
		/// </summary>
		public bool CanClose { get; set; }

		/// <summary>
		/// Closing the main window only hides it.
		/// </summary>
		public bool HideOnExit { get; set; }

		/// <summary>
		/// The folder of the program's options, logs and help file (created when missing).
		/// </summary>
		public string DataPath
		{
			get
			{
				Assembly assembly = MainFormType != null ? MainFormType.Assembly : Assembly.GetEntryAssembly();
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), assembly.GetName().Name);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// The product's help file, the "Help" entry of its Properties/Resources; null when it has
		/// none.
		/// </summary>
		public byte[] Help
		{
			get { return GetProductResource("Help"); }
		}

		/// <summary>
		/// The help on the remote interface, the "InterfaceHelp" entry of the product's
		/// Properties/Resources; null when it has none.
		/// </summary>
		public byte[] InterfaceHelp
		{
			get { return GetProductResource("InterfaceHelp"); }
		}

		byte[] GetProductResource(string name)
		{
			const string suffix = ".Properties.Resources.resources";
			Assembly assembly = MainFormType.Assembly;
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				if (resource.EndsWith(suffix))
				{
					ResourceManager resourceManager = new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
					return resourceManager.GetObject(name) as byte[];
				}
			}
			return null;
		}

		/// <summary>
		/// Adds an entry to the Presets menu; content is the options XML the entry loads.
		/// </summary>
		public void AddPreset(string name, string content)
		{
			Presets.Add(new ProgramPresets(name, content));
		}

		/// <summary>
		/// Adds a separator to the Presets menu.
		/// </summary>
		public void AddPresetSpace()
		{
			Presets.Add(new ProgramPresets("-", string.Empty));
		}

		/// <summary>
		/// Creates the main window, loads the saved options (or the first preset), shows it unless
		/// HideOnStartup, and runs the message loop until the main window ends it on closing.
		/// </summary>
		public void MainLoop()
		{
			Application.EnableVisualStyles();
			MainForm mainForm = (MainForm)Activator.CreateInstance(MainFormType, this);
			mainForm.LoadDefaultPreset();
			if (!HideOnStartup)
			{
				mainForm.Show();
			}
			Application.Run();
		}
	}

	/// <summary>
	/// One entry of the Presets menu: a name and the options XML it loads. A separator has the
	/// name "-" and no content.
	/// </summary>
	public class ProgramPresets
	{
		public ProgramPresets(string name, string content)
		{
			Name = name;
			Content = content;
		}

		public string Name { get; private set; }

		public string Content { get; private set; }
	}
}
