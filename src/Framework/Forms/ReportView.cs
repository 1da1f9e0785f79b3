using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// A report view: a card that shows the user data registered with it, a tab with a grid for
	/// each table. The report renderer itself is not here (see RunTimeResource).
	/// </summary>
	public class ReportView : Card
	{
		readonly TabControl tabControl;

		public ReportView(LORREVEX.Framework.Logger.Logger logger, ReportViewOptions reportViewOptions, List<LORREVEXForm> lorrevexForms, int index, MainForm mainForm)
			: base(logger, mainForm.Trace, "ReportView" + index, "Report view " + index)
		{
			// A name, so that RegisterUserData reaches each view as "ReportViewN.x".
			if (reportViewOptions.DefaultName == string.Empty)
			{
				reportViewOptions.DefaultName = "ReportView" + index;
			}
			CardParameter = reportViewOptions;
			tabControl = new TabControl();
			tabControl.Dock = DockStyle.Fill;
			Controls.Add(tabControl);
		}

		/// <summary>
		/// Shows each table of the data set. May be called from any thread.
		/// </summary>
		public void RegisterUserData(DataSet dataSet)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<DataSet>(RegisterUserData), dataSet);
				return;
			}
			ShowTables(dataSet.Tables);
		}

		/// <summary>
		/// Shows the items as the rows of one table: a column for each property of the first
		/// item, or a single Value column for strings and numbers. May be called from any thread.
		/// </summary>
		public void RegisterUserData(IEnumerable enumerable)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<IEnumerable>(RegisterUserData), enumerable);
				return;
			}
			DataTable table = new DataTable("Data");
			PropertyDescriptorCollection properties = null;
			foreach (object item in enumerable)
			{
				if (properties == null)
				{
					properties = TypeDescriptor.GetProperties(item);
					if (item is string || item.GetType().IsPrimitive || properties.Count == 0)
					{
						properties = new PropertyDescriptorCollection(null);
						table.Columns.Add("Value", item.GetType());
					}
					foreach (PropertyDescriptor property in properties)
					{
						table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
					}
				}
				DataRow row = table.NewRow();
				if (properties.Count == 0)
				{
					row[0] = item;
				}
				for (int i = 0; i < properties.Count; i++)
				{
					row[i] = properties[i].GetValue(item) ?? DBNull.Value;
				}
				table.Rows.Add(row);
			}
			ShowTables(new[] { table });
		}

		void ShowTables(IEnumerable tables)
		{
			while (tabControl.TabPages.Count > 0)
			{
				tabControl.TabPages[0].Dispose();
			}
			foreach (DataTable table in tables)
			{
				DataGridView grid = new DataGridView();
				grid.Dock = DockStyle.Fill;
				grid.ReadOnly = true;
				grid.AllowUserToAddRows = false;
				foreach (DataColumn column in table.Columns)
				{
					grid.Columns.Add(column.ColumnName, column.ColumnName);
				}
				foreach (DataRow row in table.Rows)
				{
					grid.Rows.Add(row.ItemArray);
				}
				TabPage tabPage = new TabPage(table.TableName);
				tabPage.Controls.Add(grid);
				tabControl.TabPages.Add(tabPage);
			}
		}
	}
}
