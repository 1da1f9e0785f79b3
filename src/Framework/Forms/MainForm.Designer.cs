using System.Collections.Generic;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Windows.Forms;
using LORREVEX.Framework.WinFormsUI.Docking;

namespace LORREVEX.Framework.Forms
{
	public partial class MainForm
	{
		#region Nested types

		/// <summary>
		/// The controls of one user screen, as GetUserScreenControls hands them to the script editor.
		/// </summary>
		public class UserScreenControls
		{
			public string UserScreenName { get; set; }

			public List<Control> Controls { get; set; }
		}

		// The remote calls run through BeginInvoke on these, so that Wait can serve calls from
		// other instances meanwhile.
		delegate void SetDoubleValueRemoteDelegate(string toolMonitor, string name, double value);
		delegate void SetStringValueRemoteDelegate(string toolMonitor, string name, string value);
		delegate void SetEventRemoteDelegate(string toolMonitor, string name);
		delegate void SetStreamRemoteDelegate(string toolMonitor, string name, double[] value);
		delegate void SetStringStreamRemoteDelegate(string toolMonitor, string name, string[] value);
		delegate double GetDoubleValueRemoteDelegate(string toolMonitor, string name);
		delegate string GetStringValueRemoteDelegate(string toolMonitor, string name);
		delegate double[] GetStreamRemoteDelegate(string toolMonitor, string name);
		delegate string[] GetStringStreamRemoteDelegate(string toolMonitor, string name);
		delegate int GetInterfaceTypeRemoteDelegate(string toolMonitor, string name);

		#endregion

		#region Private fields

		List<Designer> designers;
		List<string> eventList = new List<string>();
		bool newEvent;
		bool firstInit;
		string lastError = string.Empty;
		string lastAutoSave;
		IpcChannel ipcChannel;
		TcpChannel tcpChannel;
		bool optionsChanged;
		bool onlyLayoutChanged;
		bool ignoreChanges;
		bool lockProjectChangesAndExit;

		// What ShowToolmonitorEmbedded restores when the form leaves its host window.
		FormBorderStyle formBorderStyle;
		bool showInTaskBar;
		bool visible;
		FormWindowState formWindowState;

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.restoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.hideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.hideSpaceToolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.presetsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.registerComServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loggerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.traceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.virtualInterfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusLightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scriptEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scriptRunToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scriptStopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.loadToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.visualizationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
			this.localToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.interfaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.showMainMenuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
			this.closeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mainFormBasePanel = new System.Windows.Forms.Panel();
			this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
			this.pleaseWaitPanel = new System.Windows.Forms.Panel();
			this.pleaseWaitTitleLabel = new System.Windows.Forms.Label();
			this.pleaseWaitLogoPictureBox = new System.Windows.Forms.PictureBox();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.autoSaveTimer = new System.Windows.Forms.Timer(this.components);
			this.resizeTimer = new System.Windows.Forms.Timer(this.components);
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.openProjectDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveProjectDialog = new System.Windows.Forms.SaveFileDialog();
			this.mainMenuStrip.SuspendLayout();
			this.contextMenuStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.mainFormBasePanel.SuspendLayout();
			this.pleaseWaitPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pleaseWaitLogoPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenuStrip
			// 
			this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.presetsToolStripMenuItem,
				this.setupToolStripMenuItem,
				this.toolsToolStripMenuItem,
				this.helpToolStripMenuItem});
			this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
			this.mainMenuStrip.Name = "mainMenuStrip";
			this.mainMenuStrip.Size = new System.Drawing.Size(792, 24);
			this.mainMenuStrip.TabIndex = 0;
			this.mainMenuStrip.Text = "mainMenuStrip";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.loadToolStripMenuItem,
				this.saveToolStripMenuItem,
				this.saveAsToolStripMenuItem,
				this.toolStripMenuItem1,
				this.restoreToolStripMenuItem,
				this.toolStripMenuItem3,
				this.importToolStripMenuItem,
				this.exportToolStripMenuItem,
				this.toolStripMenuItem2,
				this.hideToolStripMenuItem,
				this.hideSpaceToolStripMenuItem,
				this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// loadToolStripMenuItem
			// 
			this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
			this.loadToolStripMenuItem.Text = "&Load...";
			this.loadToolStripMenuItem.Click += new System.EventHandler(this.LoadToolStripMenuItemClick);
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.Text = "&Save";
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItemClick);
			// 
			// saveAsToolStripMenuItem
			// 
			this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			this.saveAsToolStripMenuItem.Text = "Save &as...";
			this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.SaveAsToolStripMenuItemClick);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// restoreToolStripMenuItem
			// 
			this.restoreToolStripMenuItem.Name = "restoreToolStripMenuItem";
			this.restoreToolStripMenuItem.Text = "&Import window positions...";
			this.restoreToolStripMenuItem.Click += new System.EventHandler(this.ImportToolStripMenuItemClick);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Visible = false;
			// 
			// importToolStripMenuItem
			// 
			this.importToolStripMenuItem.Name = "importToolStripMenuItem";
			this.importToolStripMenuItem.Text = "Import";
			this.importToolStripMenuItem.Visible = false;
			// 
			// exportToolStripMenuItem
			// 
			this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
			this.exportToolStripMenuItem.Text = "Export";
			this.exportToolStripMenuItem.Visible = false;
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			// 
			// hideToolStripMenuItem
			// 
			this.hideToolStripMenuItem.Name = "hideToolStripMenuItem";
			this.hideToolStripMenuItem.Text = "&Hide";
			this.hideToolStripMenuItem.Click += new System.EventHandler(this.HideToolStripMenuItemClick);
			// 
			// hideSpaceToolStripMenuItem
			// 
			this.hideSpaceToolStripMenuItem.Name = "hideSpaceToolStripMenuItem";
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Text = "E&xit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItemClick);
			// 
			// presetsToolStripMenuItem
			// 
			this.presetsToolStripMenuItem.Name = "presetsToolStripMenuItem";
			this.presetsToolStripMenuItem.Text = "&Presets";
			// 
			// setupToolStripMenuItem
			// 
			this.setupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.optionsToolStripMenuItem,
				this.toolStripMenuItem4,
				this.registerComServerToolStripMenuItem});
			this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
			this.setupToolStripMenuItem.Text = "&Setup";
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Text = "&Options...";
			this.optionsToolStripMenuItem.Click += new System.EventHandler(this.OptionsToolStripMenuItemClick);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			// 
			// registerComServerToolStripMenuItem
			// 
			this.registerComServerToolStripMenuItem.Name = "registerComServerToolStripMenuItem";
			this.registerComServerToolStripMenuItem.Text = "&Register COM server...";
			this.registerComServerToolStripMenuItem.Click += new System.EventHandler(this.RegisterComServerToolStripMenuItemClick);
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.loggerToolStripMenuItem,
				this.traceToolStripMenuItem,
				this.virtualInterfaceToolStripMenuItem,
				this.statusLightToolStripMenuItem,
				this.scriptToolStripMenuItem,
				this.visualizationToolStripMenuItem,
				this.reportToolStripMenuItem,
				this.toolStripMenuItem6,
				this.localToolStripMenuItem});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			this.toolsToolStripMenuItem.Text = "&Tools";
			// 
			// loggerToolStripMenuItem
			// 
			this.loggerToolStripMenuItem.Name = "loggerToolStripMenuItem";
			this.loggerToolStripMenuItem.Text = "Logger";
			// 
			// traceToolStripMenuItem
			// 
			this.traceToolStripMenuItem.Name = "traceToolStripMenuItem";
			this.traceToolStripMenuItem.Text = "Trace";
			// 
			// virtualInterfaceToolStripMenuItem
			// 
			this.virtualInterfaceToolStripMenuItem.Name = "virtualInterfaceToolStripMenuItem";
			this.virtualInterfaceToolStripMenuItem.Text = "Virtual interface";
			// 
			// statusLightToolStripMenuItem
			// 
			this.statusLightToolStripMenuItem.Name = "statusLightToolStripMenuItem";
			this.statusLightToolStripMenuItem.Text = "Status light";
			this.statusLightToolStripMenuItem.Visible = false;
			// 
			// scriptToolStripMenuItem
			// 
			this.scriptToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.scriptEditorToolStripMenuItem,
				this.scriptRunToolStripMenuItem,
				this.scriptStopToolStripMenuItem,
				this.toolStripMenuItem5,
				this.loadToolStripMenuItem1,
				this.saveToolStripMenuItem1});
			this.scriptToolStripMenuItem.Name = "scriptToolStripMenuItem";
			this.scriptToolStripMenuItem.Text = "Script";
			this.scriptToolStripMenuItem.Click += new System.EventHandler(this.ScriptToolStripMenuItemClick);
			// 
			// scriptEditorToolStripMenuItem
			// 
			this.scriptEditorToolStripMenuItem.Name = "scriptEditorToolStripMenuItem";
			this.scriptEditorToolStripMenuItem.Text = "Editor";
			// 
			// scriptRunToolStripMenuItem
			// 
			this.scriptRunToolStripMenuItem.Name = "scriptRunToolStripMenuItem";
			this.scriptRunToolStripMenuItem.Text = "Run";
			this.scriptRunToolStripMenuItem.Click += new System.EventHandler(this.ScriptRunToolStripMenuItemClick);
			// 
			// scriptStopToolStripMenuItem
			// 
			this.scriptStopToolStripMenuItem.Name = "scriptStopToolStripMenuItem";
			this.scriptStopToolStripMenuItem.Text = "Stop";
			this.scriptStopToolStripMenuItem.Click += new System.EventHandler(this.ScriptStopToolStripMenuItemClick);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			// 
			// loadToolStripMenuItem1
			// 
			this.loadToolStripMenuItem1.Name = "loadToolStripMenuItem1";
			this.loadToolStripMenuItem1.Text = "Load script...";
			this.loadToolStripMenuItem1.Click += new System.EventHandler(this.LoadToolStripMenuItem1Click);
			// 
			// saveToolStripMenuItem1
			// 
			this.saveToolStripMenuItem1.Name = "saveToolStripMenuItem1";
			this.saveToolStripMenuItem1.Text = "Save script...";
			this.saveToolStripMenuItem1.Click += new System.EventHandler(this.SaveToolStripMenuItem1Click);
			// 
			// visualizationToolStripMenuItem
			// 
			this.visualizationToolStripMenuItem.Name = "visualizationToolStripMenuItem";
			this.visualizationToolStripMenuItem.Text = "Visualization";
			this.visualizationToolStripMenuItem.Visible = false;
			// 
			// reportToolStripMenuItem
			// 
			this.reportToolStripMenuItem.Name = "reportToolStripMenuItem";
			this.reportToolStripMenuItem.Text = "Report";
			this.reportToolStripMenuItem.Visible = false;
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			// 
			// localToolStripMenuItem
			// 
			this.localToolStripMenuItem.Checked = true;
			this.localToolStripMenuItem.Enabled = false;
			this.localToolStripMenuItem.Name = "localToolStripMenuItem";
			this.localToolStripMenuItem.Text = "Local";
			this.localToolStripMenuItem.Click += new System.EventHandler(this.LocalToolStripMenuItemClick);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.contentToolStripMenuItem,
				this.interfaceToolStripMenuItem,
				this.toolStripMenuItem7,
				this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// contentToolStripMenuItem
			// 
			this.contentToolStripMenuItem.Name = "contentToolStripMenuItem";
			this.contentToolStripMenuItem.Text = "Content";
			this.contentToolStripMenuItem.Click += new System.EventHandler(this.ContentToolStripMenuItemClick);
			// 
			// interfaceToolStripMenuItem
			// 
			this.interfaceToolStripMenuItem.Name = "interfaceToolStripMenuItem";
			this.interfaceToolStripMenuItem.Text = "Interface";
			// 
			// toolStripMenuItem7
			// 
			this.toolStripMenuItem7.Name = "toolStripMenuItem7";
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Text = "&About...";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItemClick);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.showMainMenuToolStripMenuItem,
				this.toolStripMenuItem8,
				this.closeAllToolStripMenuItem,
				this.clearToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			// 
			// showMainMenuToolStripMenuItem
			// 
			this.showMainMenuToolStripMenuItem.Checked = true;
			this.showMainMenuToolStripMenuItem.CheckOnClick = true;
			this.showMainMenuToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.showMainMenuToolStripMenuItem.Name = "showMainMenuToolStripMenuItem";
			this.showMainMenuToolStripMenuItem.Text = "Show main menu";
			this.showMainMenuToolStripMenuItem.Click += new System.EventHandler(this.ShowMainMenuToolStripMenuItemClick);
			// 
			// toolStripMenuItem8
			// 
			this.toolStripMenuItem8.Name = "toolStripMenuItem8";
			// 
			// closeAllToolStripMenuItem
			// 
			this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
			this.closeAllToolStripMenuItem.Text = "Close all";
			this.closeAllToolStripMenuItem.Click += new System.EventHandler(this.CloseAllToolStripMenuItemClick);
			// 
			// clearToolStripMenuItem
			// 
			this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
			this.clearToolStripMenuItem.Text = "Clear last error";
			this.clearToolStripMenuItem.Click += new System.EventHandler(this.ClearToolStripMenuItemClick);
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripStatusLabel});
			this.statusStrip.Location = new System.Drawing.Point(0, 544);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(792, 22);
			this.statusStrip.TabIndex = 2;
			this.statusStrip.Visible = false;
			// 
			// toolStripStatusLabel
			// 
			this.toolStripStatusLabel.AutoSize = false;
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(752, 17);
			this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mainFormBasePanel
			// 
			this.mainFormBasePanel.Controls.Add(this.pleaseWaitPanel);
			this.mainFormBasePanel.Controls.Add(this.dockPanel);
			this.mainFormBasePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainFormBasePanel.Location = new System.Drawing.Point(0, 24);
			this.mainFormBasePanel.Name = "mainFormBasePanel";
			this.mainFormBasePanel.Size = new System.Drawing.Size(792, 542);
			this.mainFormBasePanel.TabIndex = 1;
			// 
			// dockPanel
			// 
			this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
			this.dockPanel.Location = new System.Drawing.Point(0, 0);
			this.dockPanel.Name = "dockPanel";
			this.dockPanel.Size = new System.Drawing.Size(792, 542);
			this.dockPanel.TabIndex = 0;
			this.dockPanel.Theme = new PlainTheme();
			// 
			// pleaseWaitPanel
			// 
			this.pleaseWaitPanel.BackColor = System.Drawing.SystemColors.Window;
			this.pleaseWaitPanel.Controls.Add(this.pleaseWaitTitleLabel);
			this.pleaseWaitPanel.Controls.Add(this.pleaseWaitLogoPictureBox);
			this.pleaseWaitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pleaseWaitPanel.Location = new System.Drawing.Point(0, 0);
			this.pleaseWaitPanel.Name = "pleaseWaitPanel";
			this.pleaseWaitPanel.Size = new System.Drawing.Size(792, 542);
			this.pleaseWaitPanel.TabIndex = 1;
			// 
			// pleaseWaitTitleLabel
			// 
			this.pleaseWaitTitleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pleaseWaitTitleLabel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 14F, System.Drawing.FontStyle.Bold);
			this.pleaseWaitTitleLabel.Location = new System.Drawing.Point(0, 200);
			this.pleaseWaitTitleLabel.Name = "pleaseWaitTitleLabel";
			this.pleaseWaitTitleLabel.Size = new System.Drawing.Size(792, 342);
			this.pleaseWaitTitleLabel.TabIndex = 1;
			this.pleaseWaitTitleLabel.Text = "Please wait, starting";
			this.pleaseWaitTitleLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// pleaseWaitLogoPictureBox
			// 
			this.pleaseWaitLogoPictureBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.pleaseWaitLogoPictureBox.Location = new System.Drawing.Point(0, 0);
			this.pleaseWaitLogoPictureBox.Name = "pleaseWaitLogoPictureBox";
			this.pleaseWaitLogoPictureBox.Size = new System.Drawing.Size(792, 200);
			this.pleaseWaitLogoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pleaseWaitLogoPictureBox.TabIndex = 0;
			this.pleaseWaitLogoPictureBox.TabStop = false;
			// 
			// timer
			// 
			this.timer.Interval = 5000;
			this.timer.Tick += new System.EventHandler(this.TimerTick);
			// 
			// autoSaveTimer
			// 
			this.autoSaveTimer.Interval = 300000;
			this.autoSaveTimer.Tick += new System.EventHandler(this.AutoSaveTimerTick);
			// 
			// resizeTimer
			// 
			this.resizeTimer.Interval = 200;
			this.resizeTimer.Tick += new System.EventHandler(this.ResizeTimerTick);
			// 
			// notifyIcon
			// 
			this.notifyIcon.Click += new System.EventHandler(this.NotifyIconClick);
			// 
			// openProjectDialog
			// 
			this.openProjectDialog.DefaultExt = "xml";
			this.openProjectDialog.Filter = "Project files (*.xml)|*.xml|All files (*.*)|*.*";
			this.openProjectDialog.Title = "Load project";
			// 
			// saveProjectDialog
			// 
			this.saveProjectDialog.DefaultExt = "xml";
			this.saveProjectDialog.Filter = "Project files (*.xml)|*.xml|All files (*.*)|*.*";
			this.saveProjectDialog.Title = "Save project";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.ContextMenuStrip = this.contextMenuStrip;
			this.Controls.Add(this.mainFormBasePanel);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.mainMenuStrip);
			this.MainMenuStrip = this.mainMenuStrip;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormFormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainFormFormClosed);
			this.Shown += new System.EventHandler(this.MainFormShown);
			this.ResizeBegin += new System.EventHandler(this.MainFormResizeBegin);
			this.ResizeEnd += new System.EventHandler(this.MainFormResizeEnd);
			this.Resize += new System.EventHandler(this.MainFormResize);
			this.mainMenuStrip.ResumeLayout(false);
			this.mainMenuStrip.PerformLayout();
			this.contextMenuStrip.ResumeLayout(false);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.mainFormBasePanel.ResumeLayout(false);
			this.pleaseWaitPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pleaseWaitLogoPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.MenuStrip mainMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem restoreToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem hideToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator hideSpaceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem presetsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem registerComServerToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loggerToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem traceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem virtualInterfaceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem statusLightToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem scriptToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem scriptEditorToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem scriptRunToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem scriptStopToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
		private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem visualizationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem reportToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
		private System.Windows.Forms.ToolStripMenuItem localToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem contentToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem interfaceToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem showMainMenuToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
		private System.Windows.Forms.ToolStripMenuItem closeAllToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
		private System.Windows.Forms.Panel mainFormBasePanel;
		private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
		private System.Windows.Forms.Panel pleaseWaitPanel;
		private System.Windows.Forms.Label pleaseWaitTitleLabel;
		private System.Windows.Forms.PictureBox pleaseWaitLogoPictureBox;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Timer autoSaveTimer;
		private System.Windows.Forms.Timer resizeTimer;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.OpenFileDialog openProjectDialog;
		private System.Windows.Forms.SaveFileDialog saveProjectDialog;
	}
}
