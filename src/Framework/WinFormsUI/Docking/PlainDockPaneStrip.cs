using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace LORREVEX.Framework.WinFormsUI.Docking
{
	/// <summary>
	/// The tab strip of a pane: one tab per content, side by side from the left, the active one
	/// highlighted. The package places it above a document pane and below a tool window pane
	/// (there only while the pane holds more than one content). A document strip also has a
	/// close button at its right end, as a document pane has no caption.
	/// </summary>
	class PlainDockPaneStrip : DockPaneStripBase
	{
		const int TextGap = 6;
		const int MaxTabWidth = 200;

		public PlainDockPaneStrip(DockPane pane) : base(pane)
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		bool IsDocument
		{
			get { return Appearance == DockPane.AppearanceStyle.Document; }
		}

		protected override int MeasureHeight()
		{
			return Font.Height + 2 * TextGap;
		}

		/// <summary>
		/// The close button of a document strip; empty for a tool window strip or when the active
		/// content hides its close button.
		/// </summary>
		Rectangle CloseButtonRectangle
		{
			get
			{
				IDockContent content = DockPane.ActiveContent;
				if (!IsDocument || content == null || !content.DockHandler.CloseButtonVisible)
					return Rectangle.Empty;
				int size = ClientSize.Height - 6;
				return new Rectangle(ClientSize.Width - size - 3, 3, size, size);
			}
		}

		/// <summary>
		/// Each tab is as wide as its text (at most MaxTabWidth); when they do not all fit, they
		/// share the width equally.
		/// </summary>
		protected override Rectangle GetTabBounds(Tab tab)
		{
			int index = Tabs.IndexOf(tab);
			if (index < 0)
				return Rectangle.Empty;
			int available = ClientSize.Width - (IsDocument ? ClientSize.Height : 0);
			int[] widths = new int[Tabs.Count];
			int total = 0;
			for (int i = 0; i < Tabs.Count; i++)
			{
				widths[i] = Math.Min(MaxTabWidth, TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? string.Empty, Font).Width + 2 * TextGap);
				total += widths[i];
			}
			int x = 0;
			for (int i = 0; i < index; i++)
				x += total > available ? available / Tabs.Count : widths[i];
			int width = total > available ? available / Tabs.Count : widths[index];
			return new Rectangle(x, 0, Math.Max(width, 1), ClientSize.Height);
		}

		protected override int HitTest(Point point)
		{
			for (int i = 0; i < Tabs.Count; i++)
			{
				if (GetTabBounds(Tabs[i]).Contains(point))
					return i;
			}
			return -1;
		}

		protected override void EnsureTabVisible(IDockContent content)
		{
			Invalidate();
		}

		public override GraphicsPath GetOutline(int index)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
			return path;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(SystemColors.Control);
			foreach (Tab tab in Tabs)
			{
				Rectangle bounds = GetTabBounds(tab);
				bool active = tab.Content == DockPane.ActiveContent;
				Color back = active ? (DockPane.IsActivated ? SystemColors.Highlight : SystemColors.Window) : SystemColors.Control;
				Color fore = active && DockPane.IsActivated ? SystemColors.HighlightText : SystemColors.ControlText;
				using (Brush brush = new SolidBrush(back))
					e.Graphics.FillRectangle(brush, bounds);
				e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
				TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, bounds, fore,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
			}

			Rectangle close = CloseButtonRectangle;
			if (!close.IsEmpty)
			{
				PlainTheme.DrawCloseButton(e.Graphics, close, DockPane.ActiveContent.DockHandler.CloseButton ? SystemColors.ControlText : SystemColors.GrayText);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && CloseButtonRectangle.Contains(e.Location))
			{
				DockPane.CloseActiveContent();
				return;
			}
			base.OnMouseUp(e);
		}

		protected override void OnRefreshChanges()
		{
			Invalidate();
		}
	}
}
