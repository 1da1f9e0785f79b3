using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace LORREVEX.Framework.WinFormsUI.Docking
{
	/// <summary>
	/// The strips along the edges of the dock panel that hold the tabs of auto-hidden contents:
	/// one framed tab per content, its text written along the edge. Pointing at a tab slides the
	/// content out (the package does that).
	/// </summary>
	class PlainAutoHideStrip : AutoHideStripBase
	{
		const int TextGap = 4;

		static readonly DockState[] States = { DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide };

		public PlainAutoHideStrip(DockPanel panel) : base(panel)
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		/// <summary>
		/// The strip covers the whole dock panel and relies on its region to show only the edges;
		/// Mono does not clip child windows to a region, so the strip is kept behind the dock
		/// windows (which leave its edges free), also when the dock panel adds them later.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Parent != null)
			{
				Parent.ControlAdded += delegate { if (Parent != null) SendToBack(); };
				SendToBack();
			}
		}

		protected override int MeasureHeight()
		{
			return Font.Height + 2 * TextGap;
		}

		static bool IsVertical(DockState state)
		{
			return state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
		}

		/// <summary>
		/// Every tab of every edge with its rectangle, the tabs of an edge one after the other
		/// from its start.
		/// </summary>
		IEnumerable<KeyValuePair<Tab, Rectangle>> TabRectangles()
		{
			foreach (DockState state in States)
			{
				Rectangle strip = GetTabStripRectangle(state);
				int offset = 0;
				foreach (Pane pane in GetPanes(state))
				{
					foreach (Tab tab in pane.AutoHideTabs)
					{
						int length = TextRenderer.MeasureText(tab.Content.DockHandler.TabText ?? string.Empty, Font).Width + 2 * TextGap;
						Rectangle bounds = IsVertical(state)
							? new Rectangle(strip.X, strip.Y + offset, strip.Width, length)
							: new Rectangle(strip.X + offset, strip.Y, length, strip.Height);
						offset += length + TextGap;
						yield return new KeyValuePair<Tab, Rectangle>(tab, bounds);
					}
				}
			}
		}

		protected override Rectangle GetTabBounds(Tab tab)
		{
			foreach (KeyValuePair<Tab, Rectangle> pair in TabRectangles())
			{
				if (pair.Key.Content == tab.Content)
					return pair.Value;
			}
			return Rectangle.Empty;
		}

		protected override IDockContent HitTest(Point point)
		{
			foreach (KeyValuePair<Tab, Rectangle> pair in TabRectangles())
			{
				if (pair.Value.Contains(point))
					return pair.Key.Content;
			}
			return null;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(SystemColors.Control);
			foreach (KeyValuePair<Tab, Rectangle> pair in TabRectangles())
			{
				Rectangle bounds = pair.Value;
				e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
				string text = pair.Key.Content.DockHandler.TabText;
				using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
				{
					if (bounds.Height > bounds.Width)
					{
						// Written downwards along a left or right edge.
						GraphicsState state = e.Graphics.Save();
						e.Graphics.TranslateTransform(bounds.Right, bounds.Top);
						e.Graphics.RotateTransform(90);
						e.Graphics.DrawString(text, Font, SystemBrushes.ControlText, new RectangleF(0, 0, bounds.Height, bounds.Width), format);
						e.Graphics.Restore(state);
					}
					else
					{
						e.Graphics.DrawString(text, Font, SystemBrushes.ControlText, bounds, format);
					}
				}
			}
		}

		protected override void OnRefreshChanges()
		{
			Invalidate();
		}
	}
}
