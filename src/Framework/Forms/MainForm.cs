/*
 * Hosts a set of dockable tool windows in one dock panel: logger monitor, trace, script engine,
 * user screens, virtual interface, optional interface help, report views and status light. The
 * windows are built from options loaded from a preset file or string. A full preset load hides the
 * dock panel and deinitializes the existing forms and remoting channels. It then clears and
 * reloads the options, rebuilds forms through PreInitializeForms and the overridable
 * InitializeForms, and re-registers remoting. Finally it restores the window layout and resets
 * change tracking and both timers. Subclasses extend it through the overridable InitializeForms,
 * InitializeUserScreen, PreInitializeForms and DeinitializeForms hooks.
 */
using LORREVEX.Framework.Interface;
using LORREVEX.Framework.Logger;
using LORREVEX.Framework.Options;
using WeifenLuo.WinFormsUI.Docking;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;

namespace LORREVEX.Framework.Forms
{
	public partial class MainForm : LORREVEXForm
	{
		#region Constructors

		/// <summary>
		/// Creates its own default Program and does none of the splash, menu-visibility or
		/// presets-menu setup that the Program constructor performs.
		/// </summary>
		public MainForm()
		{
			DesignerUserControls	= new List<Type>();
			lastAutoSave = string.Empty;
			firstInit = true;
			Program = new Program();
			SafeInvoke = InvokeLevel.Medium;
			SetTestModeEnabled = true;
			InitializeComponent();
			HasReportData = false;
			ForceInitFastReportRunTime = false;
			designers = new List<Designer>();
		}

		public bool ShowDocumentIcon
		{
			get { return DockPanel.ShowDocumentIcon; }
			set { DockPanel.ShowDocumentIcon = value; }
		}

		public Panel MainFormBasePanel
		{
			get { return mainFormBasePanel; }
		}

		public ToolStripMenuItem HelpToolStripMenuItem
		{
			get { return helpToolStripMenuItem; }
		}

		/// <summary>
		/// Applies the Program settings to the splash, the hide and exit menu entries, the border
		/// style, the taskbar presence and the presets menu, before any options are loaded.
		/// </summary>
		public MainForm(Program program)
		{
			DesignerUserControls = new List<Type>();
			lastAutoSave = string.Empty;
			firstInit = true;
			Program = program;
			lastError = string.Empty;
			SetTestModeEnabled = true;
			SafeInvoke = InvokeLevel.Medium;
			InitializeComponent();

			// The form doubles as a splash only when one is requested and the program does not
			// start hidden.
			if (program.ShowSplashScreen && !program.HideOnStartup)
				ShowSplashScreen();
			else
			{
				// Reading Handle creates the window handle without showing the form; the returned
				// value itself is discarded.
				Handle.ToString();
				pleaseWaitPanel.Visible = false;
			}
			// Hide entries appear only when hiding is allowed and either closing is allowed or
			// Exit is not already acting as Hide; e.g. HideAllowed true, CanClose false,
			// HideOnExit true hides them, since the Exit item itself reads "Hide".
			hideToolStripMenuItem.Visible = program.HideAllowed && (program.CanClose || !program.HideOnExit);
			hideSpaceToolStripMenuItem.Visible = program.HideAllowed && (program.CanClose || !program.HideOnExit);
			exitToolStripMenuItem.Enabled = program.CanClose || program.HideOnExit;
			exitToolStripMenuItem.Text = program.HideOnExit ? "Hide" : "Exit";

			FormBorderStyle = program.ToolWindow ? System.Windows.Forms.FormBorderStyle.SizableToolWindow : System.Windows.Forms.FormBorderStyle.Sizable;
			ShowInTaskbar = program.ShowInTaskBar;
			
			// Each preset's content rides in its menu item's Tag; presets with empty content get
			// no click handler, so they are listed but do nothing when clicked.
			foreach(ProgramPresets presetPair in program.Presets)
			{
				ToolStripItem preset = presetsToolStripMenuItem.DropDownItems.Add(presetPair.Name);
				preset.Tag = presetPair.Content;
				if(presetPair.Content!=string.Empty)
				{
					preset.Click += PresetToolStripMenuItemClick;
				}
			}
			// After this the menu holds Presets.Count + 2 items, the count PreInitializeForms
			// trims back to on every load.
			presetsToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
			presetsToolStripMenuItem.DropDownItems.Add("Reset window positions").Click += OnResetWindowPositionsClick;
			
			Update();
			HasReportData = false;
			ForceInitFastReportRunTime = false;
			designers = new List<Designer>();
		}

		/// <summary>
		/// Does nothing until PreInitializeForms has created the ScriptEngine.
		/// </summary>
		protected void RegisterAdditionalNamespace(string nspace)
		{
			if(ScriptEngine!=null)
			{
				ScriptEngine.RegisterNamespace(nspace);
			}
		}

		/// <summary>
		/// Update paints the form at once so the please-wait panel is visible during the long
		/// initialization; InitializeMainFormLayout hides that panel later.
		/// </summary>
		void ShowSplashScreen()
		{
			Text = "Please wait";
			pleaseWaitTitleLabel.Text = pleaseWaitTitleLabel.Text + " " + AssemblyTitle;
			TopMost = true;
			pleaseWaitLogoPictureBox.Image = Program.ProductLogo;
			Show();
			Update();
		}
		#endregion

		#region Properties
		private System.ComponentModel.IContainer components = null;

		public Program Program { get; private set; }

		public bool IsClosed { get; private set; }

		public bool HasReportData { get; set; }

		public bool ForceInitFastReportRunTime { get; set; }

		public string ProjectScript { get; set; }

		public string BaseScript { get; set; }

		public LORREVEX.Framework.Interface.Script Script { get; set; }

		public LORREVEX.Framework.Logger.Logger Logger { get; private set; }

		public Trace Trace { get; private set; }

		public ScriptEngine ScriptEngine { get; private set; }

		public OptionsData Options { get; private set; }

		public InterfaceHelp InterfaceHelp { get; private set; }

		public VirtualInterface VirtualInterface { get; private set; }

		public ReportView[] ReportView { get; private set; }

		public UserScreen[] UserScreen { get; private set; }

		public StatusLight StatusLight { get; private set; }

		public DockPanel DockPanel
		{
			get { return dockPanel; }
		}

		protected bool IsEmbedded { get ; private set; }
		
		protected List<Type> DesignerUserControls { get; private set; }

		/// <summary>
		/// Reads the title attribute of the assembly holding Program.MainFormType; a missing or
		/// empty title falls back to the CodeBase file name without extension, e.g. ".../Tool.exe"
		/// gives "Tool". The result feeds options file names, log names and remoting channel names.
		/// </summary>
		public string AssemblyTitle
		{
			
			get
			{
				object[] attributes = Program.MainFormType.Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				if (attributes.Length > 0)
				{
					AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
					if (titleAttribute.Title != "")
					{
						return titleAttribute.Title;
					}
				}
				return System.IO.Path.GetFileNameWithoutExtension(Program.MainFormType.Assembly.CodeBase);
			}
		}

		public InvokeLevel SafeInvoke { get; set; }

		public bool SetTestModeEnabled { get; protected set; }

		protected string LastError
		{
			get { return lastError; }
		}

		/// <summary>
		/// Forms that DeinitializeForms tears down; PreInitializeForms clears it before each
		/// rebuild.
		/// </summary>
		protected readonly List<LORREVEXForm> LORREVEXForms = new List<LORREVEXForm>();

		public int ScriptIndex { get; set; }

		readonly List<VirtualInterfaceRegisteredName> registeredNames = new List<VirtualInterfaceRegisteredName>();

		readonly List<RemotingInvokeListEntry> remotingInvokeList = new List<RemotingInvokeListEntry>();
		#endregion

		#region Public methods
		/// <summary>
		/// Only floating DockForm instances are hidden; docked windows and other form types are
		/// left as they are.
		/// </summary>
		public void HideAllFloatingWindows()
		{
			for(int i = 0; i < LORREVEXForms.Count; i++)
			{
				if(typeof(DockForm).IsAssignableFrom(LORREVEXForms[i].GetType()))
				{
					if(((DockForm)LORREVEXForms[i]).IsFloat)((DockForm)LORREVEXForms[i]).Hide();
				}
			}
		}

		/// <summary>
		/// Prefers the saved options file for this title and instance; without one it loads the
		/// first built-in preset, or with no presets empty content, which leaves the options as
		/// ClearOptions set them.
		/// </summary>
		public void LoadDefaultPreset()
		{
			string optionsFileName = GetDefaultFileName();
			if(File.Exists(optionsFileName))
			{
				LoadPresetFromFile(optionsFileName, false);
			}
			else
			{
				LoadPresetFromString((Program.Presets.Count > 0) ? Program.Presets[0].Content : string.Empty, string.Empty);
			}
		}

		public Control GetDockPanel()
		{
			return dockPanel;
		}

		public ToolStripMenuItem GetOptionsMenu()
		{
			return optionsToolStripMenuItem;
		}

		public ToolStripMenuItem GetPresetsMenu()
		{
			return presetsToolStripMenuItem;
		}

		public ToolStripMenuItem GetLoadMenu()
		{
			return loadToolStripMenuItem;
		}

		public ToolStripMenuItem GetSaveMenu()
		{
			return saveToolStripMenuItem;
		}

		/// <summary>
		/// Example: DataPath "D:\Data", title "Tool" and no instance give
		/// "D:\Data\ToolOptions.xml"; instance "A" gives "D:\Data\Tool_A_Options.xml".
		/// </summary>
		string GetDefaultFileName()
		{
			string optionsFileName;
			if(Program.Instance == string.Empty)
			{
				optionsFileName = Program.DataPath + "\\" + AssemblyTitle + "Options.xml";
			}
			else
			{
				optionsFileName = Program.DataPath + "\\" + AssemblyTitle + "_" + Program.Instance + "_Options.xml";
			}
			return optionsFileName;
		}

		/// <summary>
		/// A relative name not found as given is retried under DataPath; a missing file throws
		/// before any teardown, so the current forms survive. Only when updateDefaultOptions is
		/// true does the path become currentPreset, shown in the title; otherwise the previous
		/// preset name stays.
		/// </summary>
		public void LoadPresetFromFile(string loadOptionsFileName, bool updateDefaultOptions)
		{
			try
			{
				if(!File.Exists(loadOptionsFileName))
				{
					if(!Path.IsPathRooted(loadOptionsFileName))
					{
						loadOptionsFileName = Program.DataPath + "\\" + loadOptionsFileName;
						if(!File.Exists(loadOptionsFileName))
						{
							throw new System.Exception("File not found: " + loadOptionsFileName);
						}
					}
					else
					{
						throw new System.Exception("File not found: " + loadOptionsFileName);
					}
				}
				// The panel stays hidden during the rebuild; the finally block shows it again even
				// if loading throws after the old forms were already deinitialized.
				dockPanel.Visible = false;
				DeinitializeForms();
				ClearOptions();
				LoadOptionsFromFile(loadOptionsFileName);
				InitializeForms(Options.MainFormLayout.DockContent);
				if(updateDefaultOptions)
				{
					currentPreset = loadOptionsFileName;
				}
				UpdateFromOptions();
				AdjustStatusLabel();
				UpdateRemoteMode();
			}
			finally
			{
				dockPanel.Visible = true;
			}
			// Outside the try, so change tracking is reset only after a successful load; an
			// exception propagates past it.
			AdjustLastLoadedOptions();
		}

		/// <summary>
		/// Empties the stored option snapshots and clears both change flags so the title loses its
		/// marker. Both timers are restarted with a 1 ms interval, so their next tick follows
		/// almost immediately.
		/// </summary>
		public void AdjustLastLoadedOptions()
		{
			lastAutoSave = string.Empty;
			lastLoadedOptions = string.Empty;
			lastLoadedOptionsWithoutLayout = string.Empty;
			optionsChanged = false;
			onlyLayoutChanged = false;
			timer.Stop();
			timer.Interval = 1;
			timer.Start();
			autoSaveTimer.Stop();
			autoSaveTimer.Interval = 1;
			autoSaveTimer.Start();
			UpdateTitle(string.Empty);
		}

		/// <summary>
		/// Applies only the saved layout; with no default file nothing happens.
		/// </summary>
		public void LoadDefaultDockContentFromFile()
		{
			string optionsFileName = GetDefaultFileName();
			if(File.Exists(optionsFileName))
			{
				LoadDockContentFromFile(optionsFileName);
			}
		}

		/// <summary>
		/// Unlike LoadPresetFromFile, this keeps the current forms and Options and only re-docks
		/// the windows and restores the main window geometry from the file.
		/// </summary>
		public void LoadDockContentFromFile(string loadOptionsFileName)
		{
			try
			{
				if(!File.Exists(loadOptionsFileName))
				{
					if(!Path.IsPathRooted(loadOptionsFileName))
					{
						loadOptionsFileName = Program.DataPath + "\\" + loadOptionsFileName;
						if(!File.Exists(loadOptionsFileName))
						{
							throw new System.Exception("File not found: " + loadOptionsFileName);
						}
					}
					else
					{
						throw new System.Exception("File not found: " + loadOptionsFileName);
					}
				}
				ShowToolmonitorEmbedded(IntPtr.Zero, 0, 0, 0, 0, false, false);
				dockPanel.Visible = false;
				// Every DockForm is hidden and detached from the panel so LoadDockContent can
				// place them afresh.
				for(int i = 0; i < LORREVEXForms.Count; i++)
				{
					if(typeof(DockForm).IsAssignableFrom(LORREVEXForms[i].GetType()))
					{
						((DockForm)LORREVEXForms[i]).Hide();
						((DockForm)LORREVEXForms[i]).DockPanel = null;
					}
				}

				// The loaded data is used only for its layout; the Options property is not
				// replaced.
				var optionsData = (OptionsData)OptionsData.LoadFromFile(loadOptionsFileName, Program.OptionsType);

				MainFormLayout mainFormLayout = optionsData.MainFormLayout;
				LoadDockContent(mainFormLayout.DockContent);
				AdjustBounds(mainFormLayout);
				Location = new Point(mainFormLayout.Location.X, mainFormLayout.Location.Y);
				Size = new Size(mainFormLayout.Size.Width, mainFormLayout.Size.Height);
				// A minimized window stays minimized; otherwise the saved state is applied.
				if(WindowState != FormWindowState.Minimized)
				{
					WindowState = mainFormLayout.WindowState;
				}
				mainMenuStrip.Visible = mainFormLayout.ShowMainMenu;
				showMainMenuToolStripMenuItem.Checked = mainFormLayout.ShowMainMenu;
				AdjustDockPanelSize();
			}
			finally
			{
				dockPanel.Visible = true;
			}
		}
		/// <summary>
		/// Same sequence as LoadPresetFromFile, but the content comes from a string, and preset
		/// always becomes currentPreset, whose file-name part the title shows. Empty content leaves
		/// the cleared options in place.
		/// </summary>
		public void LoadPresetFromString(string content, string preset)
		{
			try
			{
				ShowToolmonitorEmbedded(IntPtr.Zero, 0, 0, 0, 0, false, false);
				dockPanel.Visible = false;
				DeinitializeForms();
				ClearOptions();
				if(content != string.Empty)
				{
					LoadOptionsFromString(content);
				}
				InitializeForms(Options.MainFormLayout.DockContent);
				currentPreset = preset;
				UpdateFromOptions();
				AdjustStatusLabel();
				UpdateRemoteMode();
			}
			finally
			{
				dockPanel.Visible = true;
			}
			AdjustLastLoadedOptions();
		}

		void UpdateFromOptions()
		{
			UpdateTitle(string.Empty);
			SetPriority();
		}

		/// <summary>
		/// Indexes 0 to 5 map from Idle up to RealTime; any other value, e.g. -1 or 6, falls back
		/// to AboveNormal. The choice applies to the whole process.
		/// </summary>
		void SetPriority()
		{
			ProcessPriorityClass priority;
			switch(Options.GeneralOptions.PriorityIndex)
			{
				case 0:
					priority = ProcessPriorityClass.Idle;
					break;
				case 1:
					priority = ProcessPriorityClass.BelowNormal;
					break;
				case 2:
					priority = ProcessPriorityClass.Normal;
					break;
				case 3:
					priority = ProcessPriorityClass.AboveNormal;
					break;
				case 4:
					priority = ProcessPriorityClass.High;
					break;
				case 5:
					priority = ProcessPriorityClass.RealTime;
					break;
				default:
					priority = ProcessPriorityClass.AboveNormal;
					break;
 				
			}
			Process.GetCurrentProcess().PriorityClass = priority;
		}

		/// <summary>
		/// Builds the title from the application title, instance, preset file name in parentheses,
		/// a change marker and the extension. "+" means only the layout changed, "*" means other
		/// options changed. Example: "Tool", instance "A", preset "C:\p\x.xml", layout-only change
		/// gives "Tool A (x.xml)+".
		/// </summary>
		public virtual void UpdateTitle(string extension)
		{
			Text = Options.GeneralOptions.ApplicationTitle;

            if (Program.Instance != string.Empty)
            {
                Text += " " + Program.Instance;
            }
            if (currentPreset != string.Empty)
			{
				Text += string.Format(" ({0})", Path.GetFileName(currentPreset));
			}
			if(optionsChanged)
			{
				if(onlyLayoutChanged)
				{
					Text += "+";
				}
				else
				{
					Text += "*";
				}
			}
			// Null and empty extensions both add nothing.
			if(extension!=null)
			{
				if(extension != string.Empty)
				{
					Text += extension;
				}
			}
			// NotifyIcon text is limited to fewer than 64 characters, so longer titles fall back
			// to the plain assembly title.
			notifyIcon.Text = (Text.Length < 64) ? Text : AssemblyTitle;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Order matters: the report runtime is set up once, then base forms, subclass forms,
		/// topmost and remoting. Report views, dock layout, window layout, embedded-tool hiding and
		/// script engine start follow, and rely on the forms created earlier.
		/// </summary>
		void InitializeForms(string dockContent)
		{
			try
			{
				// firstInit limits FastReport runtime setup to the first load in the form's
				// lifetime; later preset loads skip it, even if their options ask for report
				// forms.
				if(firstInit)
				{
					firstInit = false;
					if(ForceInitFastReportRunTime || (HasReportData && Options.ScriptEngineOptions.NumberReportForms > 0))
					{
						InitFastReportRunTime();
					}
				}
				PreInitializeForms();
				InitializeForms();
				SetTopMost(Program.TopMost);

				InitRemoting();
			}
			catch (System.Exception ex)
			{
				// Without a logger the error cannot be recorded, so it propagates; with one, the
				// error is logged and initialization continues with whatever forms were built.
				if(Logger!=null)
				{
					Logger.Log(GetType().ToString(), LogLevel.Error, ex);
					Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
				}
				else
				{
					throw;
				}
			}
			InitReportView();
			if(dockContent != string.Empty)
			{
				LoadDockContent(dockContent);
			}
			InitializeMainFormLayout();
			// An embedded tool hides the trace, log monitor and interface help windows after the
			// layout has been applied.
			if(Program.IsEmbeddedTool)
			{
				Trace.Hide();
				Logger.LogMonitor.Hide();
				if(InterfaceHelp!=null)
					InterfaceHelp.Hide();
			}
			ScriptEngine.StartUp();
			IsInitialized = true;
		}

		/// <summary>
		/// Does nothing unless remoting is enabled. The default channel is "LORREVEX.&lt;title&gt;"
		/// or "LORREVEX.&lt;title&gt;.&lt;instance&gt;". A configured name such as "8085:Name"
		/// registers a TCP channel on port 8085 and an IPC channel "Name". With "8085:" only TCP is
		/// registered.
		/// </summary>
		void InitRemoting()
		{
			if(Options.GeneralOptions.Remoting)
			{
				string channel;
				if(Options.GeneralOptions.RemotingChannel == string.Empty)
				{
					if(string.IsNullOrEmpty(Program.Instance))
						channel = string.Format("LORREVEX.{0}", AssemblyTitle);
					else
						channel = string.Format("LORREVEX.{0}.{1}", AssemblyTitle, Program.Instance);
				}
				else
				{
					channel = Options.GeneralOptions.RemotingChannel;
				}
				//Separate port number from channel name
				int pos = channel.IndexOf(":");
				// Only a colon after the first character splits the name; ":Name" is used whole as
				// the IPC name.
				if(pos>0)
				{
					// Separate tcp URI into port number and name
					Int32 port;
					// If the port does not parse, channel is never reassigned, so the full string
					// including the colon is then tried as the IPC name.
					try
					{
						port = System.Convert.ToInt32(channel.Substring(0,pos));
						channel = channel.Substring(pos+1);
						// Register the server channel.
						tcpChannel = new TcpChannel(port);
						ChannelServices.RegisterChannel(tcpChannel, false);
					}
					catch(System.Exception ex)
					{
						if(Logger!=null)
						{
							Logger.Log(GetType().ToString(), LogLevel.CriticalWarning,"Can't create remoting: " + ex.Message);
						}
					}
				}
				if(channel != string.Empty)
				{
					try
					{
						ipcChannel = new IpcChannel(channel);
						ChannelServices.RegisterChannel(ipcChannel, false);
					}
					catch(System.Exception ex)
					{
						if(Logger!=null)
						{
							Logger.Log(GetType().ToString(), LogLevel.CriticalWarning,"Can't create remoting: " + ex.Message);
						}
					}
				}
				// The static MainForm is set before registration so the singleton served to
				// clients can reach this form; any registration failure is only logged.
				RemotingInterface.MainForm = this;
				try
				{
					RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemotingInterface), "RemotingInterface", WellKnownObjectMode.Singleton);
				}
				catch(System.Exception ex)
				{
					if(Logger!=null)
					{
						Logger.Log(GetType().ToString(), LogLevel.CriticalWarning,"Can't create remoting: " + ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Resizes ReportOptions to NumberReportForms by trimming from the end or appending
		/// defaults. E.g. 3 entries and 1 form remove two; 0 entries and 2 forms add two. The
		/// report menu is visible only with report data and at least one form.
		/// </summary>
		void InitReportView()
		{
			reportToolStripMenuItem.DropDownItems.Clear();
			reportToolStripMenuItem.Visible = HasReportData && Options.ScriptEngineOptions.NumberReportForms > 0;
			if(HasReportData)
			{
				try
				{
					while(Options.ReportOptions.Count > Options.ScriptEngineOptions.NumberReportForms)
					{
						Options.ReportOptions.RemoveAt(Options.ReportOptions.Count - 1);
					}
					while(Options.ReportOptions.Count < Options.ScriptEngineOptions.NumberReportForms)
					{
						Options.ReportOptions.Add(new ReportViewOptions());
					}
					ReportView = new ReportView[Options.ScriptEngineOptions.NumberReportForms];
					for(int i = 0; i < ReportView.Length; i++)
					{
						ReportView[i] = new ReportView(Logger, Options.ReportOptions[i], LORREVEXForms, i, this);
						AddDockForm(ReportView[i], reportToolStripMenuItem.DropDownItems.Add("Report view " + i));
					}
				}
				catch
				{
					// Any failure disables the report menu; views created before the failure
					// remain docked.
					reportToolStripMenuItem.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Hiding pleaseWaitPanel here ends the splash view once the saved geometry is applied.
		/// </summary>
		void InitializeMainFormLayout()
		{
			MainFormLayout mainFormLayout = Options.MainFormLayout;
			AdjustBounds(mainFormLayout);
			pleaseWaitPanel.Hide();
			Location = new Point(mainFormLayout.Location.X, mainFormLayout.Location.Y);
			Size = new Size(mainFormLayout.Size.Width, mainFormLayout.Size.Height);
			if(WindowState != FormWindowState.Minimized)
			{
				WindowState = mainFormLayout.WindowState;
			}
			mainMenuStrip.Visible = mainFormLayout.ShowMainMenu;
			showMainMenuToolStripMenuItem.Checked = mainFormLayout.ShowMainMenu;
			AdjustDockPanelSize();
			dockPanel.Visible = true;
		}

		/// <summary>
		/// Forms and designers are torn down only when initialized, and IsInitialized is cleared
		/// first. A form whose Deinitialize throws is logged and the loop continues. Remoting
		/// channels are unregistered in every case, and GC.Collect then runs a collection after the
		/// references are dropped.
		/// </summary>
		protected virtual void DeinitializeForms()
		{
			if(IsInitialized)
			{
				IsInitialized = false;
				for(int i = 0; i < designers.Count; i++)
				{
					Designer designer = designers[i];
					if(designer != null)
					{
						if(!designer.IsDisposed)
						{
							designer.Deinitialize();
						}
						designers[i] = null;
					}
				}
				designers.Clear();

				for(int i = 0; i < LORREVEXForms.Count; i++)
				{
					try
					{
						LORREVEXForms[i].Deinitialize();
					}
					catch(System.Exception ex)
					{
						Logger.Log(GetType().ToString(), LogLevel.Error, ex);
						Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
					}
					LORREVEXForms[i] = null;
				}
				LORREVEXForms.Clear();
			}
 
			if(ipcChannel != null)
			{
				try
				{
					ChannelServices.UnregisterChannel(ipcChannel);
				}
				catch(System.Exception ex)
				{
					Logger.Log(GetType().ToString(), LogLevel.Warning,"Can't unregsiter channel: " + ex.Message);
				}
				ipcChannel = null;
			}
			if(tcpChannel != null)
			{
				try
				{
					ChannelServices.UnregisterChannel(tcpChannel);
				}
				catch(System.Exception ex)
				{
					Logger.Log(GetType().ToString(), LogLevel.Warning,"Can't unregsiter channel: " + ex.Message);
				}
				tcpChannel = null;
			}
			GC.Collect();
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Runs at most once. The close and hide flags are set before Close, so the closing path
		/// sees closing allowed and hide-on-exit off, and ignoreChanges is set as well.
		/// </summary>
		public void ForceClose()
		{
			if(IsClosed == false)
			{
				IsClosed = true;
				ignoreChanges = true;
				Program.CanClose = true;
				Program.HideOnExit = false;
				Close();
			}
		}

		/// <summary>
		/// Both the user level and the test mode call UpdateRemoteMode only when the value actually
		/// changes.
		/// </summary>
		UserLevel userLevel = UserLevel.Developer;
		public void SetUserLevel(UserLevel value)
		{
			if(userLevel != value)
			{
				userLevel = value;
				UpdateRemoteMode();
			}
		}

		protected TestMode TestMode = TestMode.None;

		public void SetTestMode(TestMode value)
		{
			if(TestMode != value)
			{
				TestMode = value;
				UpdateRemoteMode();
			}
		}

		public LORREVEX.Framework.Interface.Interface Interface { get; set; }

		string lastLoadedOptions = string.Empty;
		string lastLoadedOptionsWithoutLayout = string.Empty;
		string currentPreset = string.Empty;
		#endregion

		#region Overriden methods
		/// <summary>
		/// Subclass hook called after PreInitializeForms on every load; the base version does
		/// nothing.
		/// </summary>
		protected virtual void InitializeForms()
		{
		}

		protected ToolStripMenuItem DesignerToolStripMenuItem { get; private set; }

		/// <summary>
		/// Rebuilds the base windows on every load in a fixed order: logger, trace, optional
		/// interface help, user screens, script engine, virtual interface, optional status light.
		/// The user screens exist before the ScriptEngine, so each is handed the engine afterwards.
		/// </summary>
		protected virtual void PreInitializeForms()
		{
			eventList = new List<string>();
			LORREVEXForms.Clear();

			string fileName = AssemblyTitle;
			// The log is named after the instance when one is set, otherwise after the title; the
			// log file name is always the title.
			string logName = Program.Instance == string.Empty ? fileName : Program.Instance;
			Logger = new LORREVEX.Framework.Logger.Logger(Options.LoggerOptions, logName)
			{
				LogPath = Program.DataPath,
				FileName = fileName
			};
			Logger.LogEvent += OnLog;
			
			Logger.Log(Name, LogLevel.Info, fileName + " started");
			AddDockForm(Logger.LogMonitor, loggerToolStripMenuItem);
			
			Trace = new Trace(Logger, Options.TraceOptions);
			AddDockForm(Trace, traceToolStripMenuItem);
			// The help menu shows only when interface help or help content is present.
			bool anyToolsVisible = false;
			if(Program.InterfaceHelp==null)
			{
				interfaceToolStripMenuItem.Visible = false;
			}
			else
			{
				InterfaceHelp = new InterfaceHelp(Logger,Program);
				AddDockForm(InterfaceHelp, interfaceToolStripMenuItem);
				interfaceToolStripMenuItem.Visible = true;
				anyToolsVisible = true;
			}

			if(Program.Help==null)
			{
				contentToolStripMenuItem.Visible = false;
			}
			else
			{
				contentToolStripMenuItem.Visible = true;
				anyToolsVisible = true;
			}
			helpToolStripMenuItem.Visible =  anyToolsVisible;
			UserScreen = new UserScreen[Options.ScriptEngineOptions.NumberUserScreens];

			visualizationToolStripMenuItem.DropDownItems.Clear();

			DesignerToolStripMenuItem = new ToolStripMenuItem("Designer");

			// UserScreenOptions is resized to NumberUserScreens. New entries are named by their
			// position, since Count + 1 is read before the Add. E.g. 1 entry and 3 screens add
			// "UserScreen 2" and "UserScreen 3".
			while(Options.ScriptEngineOptions.UserScreenOptions.Count > Options.ScriptEngineOptions.NumberUserScreens)
			{
				Options.ScriptEngineOptions.UserScreenOptions.RemoveAt(Options.ScriptEngineOptions.UserScreenOptions.Count - 1);
			}
			while (Options.ScriptEngineOptions.UserScreenOptions.Count < Options.ScriptEngineOptions.NumberUserScreens)
			{
                Options.ScriptEngineOptions.UserScreenOptions.Add(new UserScreenOptions
                {
                    CardName = "UserScreen " + (Options.ScriptEngineOptions.UserScreenOptions.Count + 1),
                    DefaultName = "UserScreen " + (Options.ScriptEngineOptions.UserScreenOptions.Count + 1)
                });
			}

		    for (int i = 0; i < Options.ScriptEngineOptions.NumberUserScreens; i++)
			{
				UserScreen[i] = new UserScreen(Logger, Trace, "UserScreen", Options.ScriptEngineOptions.UserScreenOptions[i], i, this);
				// Screens hidden from the tools menu are still added as dock forms, just without a
				// menu item.
				if(UserScreen[i].ShowInToolsMenu)
				{
					var toolStripMenuItem = visualizationToolStripMenuItem.DropDownItems.Add("Screen " + i);
					AddDockForm(UserScreen[i], toolStripMenuItem);
				}
				else
				{
					AddDockForm(UserScreen[i]);
				}
				// The Tag carries the screen so the designer click handler knows which screen to
				// open.
				if(Options.ScriptEngineOptions.ShowDesignerMenus)
				{
					var toolStripMenuItem = DesignerToolStripMenuItem.DropDownItems.Add(UserScreen[i].Text);
					toolStripMenuItem.Tag = UserScreen[i];
					toolStripMenuItem.Click += DesignerToolStripMenuItemClick;
				}
			}
			InitializeUserScreen();
			ScriptEngine = new ScriptEngine(this, Options.ScriptEngineOptions, Program.InterfaceType);

			AddDockForm(ScriptEngine, scriptEditorToolStripMenuItem);
			for(int i = 0; i < Options.ScriptEngineOptions.NumberUserScreens; i++)
			{
				UserScreen[i].SetScriptEngine(ScriptEngine);
			}

			VirtualInterface = new VirtualInterface(Logger, Trace, "Virtual interface", Options.VirtualInterfaceOptions, this);
			AddDockForm(VirtualInterface, virtualInterfaceToolStripMenuItem);

			// The designer submenu is attached only if it has items, after a separator when screen
			// items already exist.
			if(Options.ScriptEngineOptions.ShowDesignerMenus)
			{
				if(DesignerToolStripMenuItem.DropDownItems.Count > 0)
				{
					if(visualizationToolStripMenuItem.DropDownItems.Count > 0)
					{
						visualizationToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
					}
					visualizationToolStripMenuItem.DropDownItems.Add(DesignerToolStripMenuItem);
				}
			}
			visualizationToolStripMenuItem.Visible = (visualizationToolStripMenuItem.DropDownItems.Count > 0);
			// Repeatedly removing index 1 keeps the first item and the last two; e.g. 5 items lose
			// the original items at 1 and 2.
			while(setupToolStripMenuItem.DropDownItems.Count > 3)
			{
				setupToolStripMenuItem.DropDownItems.RemoveAt(1);
			}
			// Removing at index Presets.Count drops entries placed right after the built-in
			// presets until only the presets, separator and reset item remain.
			while(presetsToolStripMenuItem.DropDownItems.Count > Program.Presets.Count + 2)
			{
				presetsToolStripMenuItem.DropDownItems.RemoveAt(Program.Presets.Count);
			}
			importToolStripMenuItem.DropDownItems.Clear();
			exportToolStripMenuItem.DropDownItems.Clear();
			importToolStripMenuItem.Visible = false;
			exportToolStripMenuItem.Visible = false;
			toolStripMenuItem3.Visible = false;

			// The status light window and its menu item exist only when its options mark it
			// active.
			if(Options.StatusLightOptions.Active==true)
			{
				statusLightToolStripMenuItem.Visible = true;
				
				StatusLight = new StatusLight(Logger,Trace,Options.StatusLightOptions);
				AddDockForm(StatusLight, statusLightToolStripMenuItem);
			}
			else
			{
				statusLightToolStripMenuItem.Visible = false;
			}
		}

		/// <summary>
		/// Subclass hook called after the user screens are created but before the ScriptEngine
		/// exists or is assigned to them.
		/// </summary>
		protected virtual void InitializeUserScreen()
		{
		}
		#endregion
	}
}
