using System;
using System.Drawing;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;

namespace LORREVEX.Framework.Logger
{
	/// <summary>
	/// The window listing the logged lines, the newest at the bottom; warnings and errors are
	/// coloured. It keeps the last MaxLines lines.
	/// </summary>
	public class LogMonitor : DockForm
	{
		const int MaxLines = 1000;

		readonly ListView listView;

		public LogMonitor(Logger logger)
			: base(logger, null, "LogMonitor", "Logger")
		{
			listView = new ListView();
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.FullRowSelect = true;
			listView.HeaderStyle = ColumnHeaderStyle.None;
			listView.Columns.Add("Time", 90);
			listView.Columns.Add("Level", 100);
			listView.Columns.Add("Source", 200);
			listView.Columns.Add("Message", 600);
			Controls.Add(listView);
		}

		/// <summary>
		/// Adds a line; called on the main form's thread.
		/// </summary>
		public void AddLogLine(DateTime time, LogLevel logLevel, string source, string message)
		{
			if (IsDisposed)
			{
				return;
			}
			ListViewItem item = new ListViewItem(new[] { time.ToString("HH:mm:ss.fff"), logLevel.ToString(), source, message });
			if (logLevel >= LogLevel.Error)
			{
				item.BackColor = Color.SandyBrown;
			}
			else if (logLevel >= LogLevel.Warning)
			{
				item.BackColor = Color.Khaki;
			}
			listView.BeginUpdate();
			listView.Items.Add(item);
			while (listView.Items.Count > MaxLines)
			{
				listView.Items.RemoveAt(0);
			}
			listView.EndUpdate();
			item.EnsureVisible();
		}
	}
}
