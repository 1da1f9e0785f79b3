using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace LORREVEX.Framework.WinFormsUI.Docking
{
	/// <summary>
	/// The program's own dock panel theme: plain controls drawn with the system colours. Every
	/// factory of the Extender is set, because DockPanel.Theme refuses a theme with one missing.
	/// Drag docking is off on Mono, so the outline and indicator factories are never asked there.
	/// </summary>
	public class PlainTheme : ThemeBase
	{
		public PlainTheme()
		{
			Extender.DockPaneCaptionFactory = new CaptionFactory();
			Extender.DockPaneStripFactory = new StripFactory();
			Extender.AutoHideStripFactory = new AutoHideStripFactory();
			Extender.AutoHideWindowFactory = new AutoHideWindowFactory();
			Extender.DockWindowFactory = new DockWindowFactory();
			Extender.DockPaneSplitterControlFactory = new PaneSplitterFactory();
			Extender.WindowSplitterControlFactory = new WindowSplitterFactory();
			Extender.DockOutlineFactory = new DragDockingFactory();
			Extender.DockIndicatorFactory = new DragDockingFactory();
			Extender.PaneIndicatorFactory = new DragDockingFactory();
			Extender.PanelIndicatorFactory = new DragDockingFactory();
		}

		/// <summary>
		/// Draws the close button of a caption or tab strip: a cross in the given colour.
		/// </summary>
		internal static void DrawCloseButton(Graphics graphics, Rectangle close, Color color)
		{
			using (Pen pen = new Pen(color, 2))
			{
				close.Inflate(-close.Width / 4, -close.Height / 4);
				graphics.DrawLine(pen, close.Left, close.Top, close.Right, close.Bottom);
				graphics.DrawLine(pen, close.Left, close.Bottom, close.Right, close.Top);
			}
		}

		class CaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
		{
			public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
			{
				return new PlainDockPaneCaption(pane);
			}
		}

		class StripFactory : DockPanelExtender.IDockPaneStripFactory
		{
			public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
			{
				return new PlainDockPaneStrip(pane);
			}
		}

		class AutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
		{
			public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
			{
				return new PlainAutoHideStrip(panel);
			}
		}

		class AutoHideWindowFactory : DockPanelExtender.IAutoHideWindowFactory
		{
			public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel)
			{
				return new PlainAutoHideWindow(panel);
			}
		}

		class DockWindowFactory : DockPanelExtender.IDockWindowFactory
		{
			public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState)
			{
				return new PlainDockWindow(dockPanel, dockState);
			}
		}

		class PaneSplitterFactory : DockPanelExtender.IDockPaneSplitterControlFactory
		{
			public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane)
			{
				return new PlainPaneSplitter(pane);
			}
		}

		class WindowSplitterFactory : DockPanelExtender.IWindowSplitterControlFactory
		{
			public SplitterBase CreateSplitterControl(ISplitterHost host)
			{
				return new PlainWindowSplitter(host);
			}
		}

		/// <summary>
		/// Stands for the drag docking factories (outline, dock indicator, pane and panel
		/// indicators). Drag docking is switched off, so asking one of them is an error.
		/// </summary>
		class DragDockingFactory : DockPanelExtender.IDockOutlineFactory, DockPanelExtender.IDockIndicatorFactory,
			DockPanelExtender.IPaneIndicatorFactory, DockPanelExtender.IPanelIndicatorFactory
		{
			public DockOutlineBase CreateDockOutline()
			{
				throw new NotSupportedException("Drag docking is off");
			}

			public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler dockDragHandler)
			{
				throw new NotSupportedException("Drag docking is off");
			}

			public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme)
			{
				throw new NotSupportedException("Drag docking is off");
			}

			public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme)
			{
				throw new NotSupportedException("Drag docking is off");
			}
		}
	}

	/// <summary>
	/// The window that holds the panes docked to one side of the dock panel, or the document
	/// area; the package lays it out, with the splitter from the theme.
	/// </summary>
	class PlainDockWindow : DockWindow
	{
		public PlainDockWindow(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState)
		{
		}
	}

	/// <summary>
	/// The window an auto-hidden content slides out in: the pane, with the splitter on the edge
	/// towards the middle of the dock panel.
	/// </summary>
	class PlainAutoHideWindow : DockPanel.AutoHideWindowControl
	{
		public PlainAutoHideWindow(DockPanel dockPanel) : base(dockPanel)
		{
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			DockStyle splitterDock = DockStyle.None;
			if (DockState == DockState.DockLeftAutoHide)
				splitterDock = DockStyle.Right;
			else if (DockState == DockState.DockRightAutoHide)
				splitterDock = DockStyle.Left;
			else if (DockState == DockState.DockTopAutoHide)
				splitterDock = DockStyle.Bottom;
			else if (DockState == DockState.DockBottomAutoHide)
				splitterDock = DockStyle.Top;
			if (m_splitter.Dock != splitterDock)
				m_splitter.Dock = splitterDock;
			if (ActivePane != null)
				ActivePane.Bounds = DisplayingRectangle;
			base.OnLayout(levent);
		}
	}

	/// <summary>
	/// The splitter between two panes docked beside each other.
	/// </summary>
	class PlainPaneSplitter : DockPane.SplitterControlBase
	{
		public PlainPaneSplitter(DockPane pane) : base(pane)
		{
			BackColor = SystemColors.Control;
		}
	}

	/// <summary>
	/// The splitter on the inner edge of a side dock window or of an auto-hide window; dragging
	/// it resizes that window. Its width is the theme's SplitterSize, or AutoHideSplitterSize in
	/// an auto-hide window.
	/// </summary>
	class PlainWindowSplitter : SplitterBase
	{
		readonly ISplitterHost host;

		public PlainWindowSplitter(ISplitterHost host)
		{
			this.host = host;
			BackColor = SystemColors.Control;
		}

		protected override int SplitterSize
		{
			get { return host.IsDockWindow ? host.DockPanel.Theme.Measures.SplitterSize : host.DockPanel.Theme.Measures.AutoHideSplitterSize; }
		}

		protected override void StartDrag()
		{
			host.DockPanel.BeginDrag(host, Parent.RectangleToScreen(Bounds));
		}
	}
}
