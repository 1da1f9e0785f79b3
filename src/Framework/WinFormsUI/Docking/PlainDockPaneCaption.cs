using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace LORREVEX.Framework.WinFormsUI.Docking
{
	/// <summary>
	/// The title bar of a tool window pane: the caption text and, when the active content allows
	/// it, a close button at the right. The active pane is drawn in the active caption colours.
	/// </summary>
	class PlainDockPaneCaption : DockPaneCaptionBase
	{
		const int TextGap = 4;

		public PlainDockPaneCaption(DockPane pane) : base(pane)
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override int MeasureHeight()
		{
			return Font.Height + 2 * TextGap;
		}

		/// <summary>
		/// A square at the right end of the caption; empty when the close button is not shown.
		/// </summary>
		Rectangle CloseButtonRectangle
		{
			get
			{
				IDockContent content = DockPane.ActiveContent;
				if (content == null || !content.DockHandler.CloseButtonVisible)
					return Rectangle.Empty;
				int size = ClientSize.Height - 4;
				return new Rectangle(ClientSize.Width - size - 2, 2, size, size);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			bool active = DockPane.IsActivated;
			Color back = active ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
			Color fore = active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
			e.Graphics.Clear(back);

			Rectangle close = CloseButtonRectangle;
			Rectangle text = new Rectangle(TextGap, 0, (close.IsEmpty ? ClientSize.Width : close.Left) - 2 * TextGap, ClientSize.Height);
			TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, text, fore,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);

			if (!close.IsEmpty)
			{
				PlainTheme.DrawCloseButton(e.Graphics, close, DockPane.ActiveContent.DockHandler.CloseButton ? fore : SystemColors.GrayText);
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
