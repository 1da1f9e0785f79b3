using System;
using System.Drawing;
using System.Windows.Forms;
using LORREVEX.Framework.Options;
using WeifenLuo.WinFormsUI.Docking;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// A window the main form's dock panel hosts. The dock panel finds it again in a saved layout by
	/// its persist string, so that string must be unique among the main form's windows.
	/// </summary>
	public class DockForm : LORREVEXForm, IDockContent
	{
		readonly string persistString;

		/// <summary>
		/// The Trace window that the form writes its exchanges to (null for the Trace window itself).
		/// </summary>
		protected readonly Trace trace;

		public DockForm()
			: this(null, null, string.Empty, string.Empty)
		{
		}

		public DockForm(LORREVEX.Framework.Logger.Logger logger, Trace trace, string persist, string title)
		{
			Logger = logger;
			this.trace = trace;
			persistString = persist;
			Text = title;
			// A closed tab or float window only hides the form, so its menu item shows it again.
			DockHandler = new DockContentHandler(this, GetPersistString) { HideOnClose = true };
			UserLevel = UserLevel.Developer;
			TestMode = TestMode.None;
			IsInitialized = true;
		}

		public LORREVEX.Framework.Logger.Logger Logger { get; private set; }

		public DockContentHandler DockHandler { get; private set; }

		/// <summary>
		/// Set for windows the tools menu opens as a modal dialog; they are never docked.
		/// </summary>
		public bool ShowModalFromToolsMenu { get; set; }

		public UserLevel UserLevel { get; set; }

		public TestMode TestMode { get; set; }

		/// <summary>
		/// Set while the form is shown inside another program's window; the Old* values keep what to
		/// restore when it leaves.
		/// </summary>
		public bool IsEmbedded { get; set; }

		/// <summary>
		/// Set when the embedded form fills the whole host window.
		/// </summary>
		public bool IsDockFull { get; set; }

		public FormBorderStyle OldFormBorderStyle { get; set; }

		public Point OldLocation { get; set; }

		public Size OldSize { get; set; }

		public string GetPersistString()
		{
			return persistString;
		}

		public DockPanel DockPanel
		{
			get { return DockHandler.DockPanel; }
			set { DockHandler.DockPanel = value; }
		}

		public bool IsFloat
		{
			get { return DockHandler.IsFloat; }
		}

		public DockPane Pane
		{
			get { return DockHandler.Pane; }
		}

		public string TabText
		{
			get { return DockHandler.TabText; }
			set { DockHandler.TabText = value; }
		}

		public bool CloseButton
		{
			get { return DockHandler.CloseButton; }
			set { DockHandler.CloseButton = value; }
		}

		public void Show(DockPanel dockPanel)
		{
			DockHandler.Show(dockPanel);
		}

		public void Show(DockPanel dockPanel, DockState dockState)
		{
			DockHandler.Show(dockPanel, dockState);
		}

		public void Show(DockPane pane, IDockContent beforeContent)
		{
			DockHandler.Show(pane, beforeContent);
		}

		/// <summary>
		/// Hides the form in its dock panel, or as a plain window when it is not docked.
		/// </summary>
		public new void Hide()
		{
			if (DockHandler.DockPanel != null)
			{
				DockHandler.Hide();
			}
			else
			{
				base.Hide();
			}
		}

		/// <summary>
		/// Takes the form out of its dock panel, so that it can be shown as a window of its own
		/// (modal, or embedded into another window).
		/// </summary>
		public void UnDock()
		{
			DockHandler.DockPanel = null;
			if (!TopLevel)
			{
				TopLevel = true;
			}
			// Leaving the panel leaves the form visible; it stays hidden until shown again.
			base.Hide();
		}

		/// <summary>
		/// Leaves the dock panel before the form is disposed, so a new layout can be loaded.
		/// </summary>
		public override void Deinitialize()
		{
			DockHandler.DockPanel = null;
			base.Deinitialize();
		}

		void IDockContent.OnActivated(EventArgs e)
		{
			OnActivated(e);
		}

		void IDockContent.OnDeactivate(EventArgs e)
		{
			OnDeactivate(e);
		}

		/// <summary>
		/// The form has no tab context menu, so the theme has nothing to apply.
		/// </summary>
		void IContextMenuStripHost.ApplyTheme()
		{
		}
	}
}
