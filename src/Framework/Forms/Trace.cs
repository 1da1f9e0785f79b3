using System;
using System.Drawing;
using System.Windows.Forms;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The trace window: one line per traced exchange, the newest at the bottom, at most
	/// TraceOptions.MaxTraceLines lines. A TraceBoxMessage is drawn in its colour.
	/// </summary>
	public class Trace : DockForm
	{
		readonly TraceOptions traceOptions;
		readonly ListBox traceListBox;

		public Trace(LORREVEX.Framework.Logger.Logger logger, TraceOptions traceOptions)
			: base(logger, null, "Trace", "Trace")
		{
			this.traceOptions = traceOptions;
			traceListBox = new ListBox();
			traceListBox.Dock = DockStyle.Fill;
			traceListBox.IntegralHeight = false;
			traceListBox.HorizontalScrollbar = true;
			traceListBox.Font = new Font(FontFamily.GenericMonospace, 9F);
			traceListBox.DrawMode = DrawMode.OwnerDrawFixed;
			traceListBox.DrawItem += TraceListBoxDrawItem;
			Controls.Add(traceListBox);
		}

		/// <summary>
		/// Adds a line showing message.ToString(). May be called from any thread.
		/// </summary>
		public void AddLogLine(object message)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<object>(AddLogLine), message);
				return;
			}
			if (IsDisposed)
			{
				return;
			}
			traceListBox.BeginUpdate();
			traceListBox.Items.Add(message);
			while (traceListBox.Items.Count > traceOptions.MaxTraceLines)
			{
				traceListBox.Items.RemoveAt(0);
			}
			traceListBox.EndUpdate();
			traceListBox.TopIndex = traceListBox.Items.Count - 1;
		}

		void TraceListBoxDrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				object item = traceListBox.Items[e.Index];
				TraceBoxMessage message = item as TraceBoxMessage;
				Color color = message != null && (e.State & DrawItemState.Selected) == 0 ? message.Color : e.ForeColor;
				TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, e.Bounds, color, TextFormatFlags.Left | TextFormatFlags.NoPrefix);
			}
		}
	}
}
