using System;
using System.Drawing;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The window that lists the calls made through the virtual interface (names set, read and
	/// raised, and the exceptions they gave), each line in the colour its caller chooses.
	/// </summary>
	public class VirtualInterface : DockForm
	{
		readonly ListView listView;

		public VirtualInterface(LORREVEX.Framework.Logger.Logger logger, Trace trace, string title, VirtualInterfaceOptions virtualInterfaceOptions, MainForm mainForm)
			: base(logger, trace, "VirtualInterface", title)
		{
			listView = new ListView();
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.FullRowSelect = true;
			listView.Columns.Add("Time", 90);
			listView.Columns.Add("Info", 90);
			listView.Columns.Add("Name", 200);
			listView.Columns.Add("Value", 200);
			Controls.Add(listView);
		}

		/// <summary>
		/// Adds one line: the time, the caller's info, then the values (a name and its value, or
		/// an exception's message).
		/// </summary>
		public void AddLogLine(string[] values, Color color, string info)
		{
			ListViewItem item = new ListViewItem(DateTime.Now.ToString("HH:mm:ss.fff"));
			item.ForeColor = color;
			item.SubItems.Add(info);
			foreach (string value in values)
			{
				item.SubItems.Add(value);
			}
			listView.Items.Add(item);
			item.EnsureVisible();
		}
	}
}
