using System;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Controls
{
	/// <summary>
	/// A panel that lays its controls out as a table in the order they were added: column by
	/// column, RowsCount controls to a column (fewer than 1 counts as 1). After every BlockSize rows
	/// BlockSpace pixels stay free. Rows are RowHeight high with RowSpace between them, columns
	/// ColumnSpace apart. When Sizable, the columns share the panel's width; otherwise each column
	/// is DefaultControlWidth wide.
	/// </summary>
	public class LORREVEXTablePanel : Panel
	{
		UserLevel allowedUserLevel;
		UserLevel userLevel;
		TestMode allowedTestMode;
		TestMode testMode;
		int blockSize = 1;
		int blockSpace;
		int columnSpace = 4;
		int defaultControlWidth = 200;
		int rowHeight = 25;
		int rowsCount = 1;
		int rowSpace;
		bool sizable = true;

		/// <summary>
		/// The panel scrolls when its columns are wider, or its rows higher, than it is.
		/// </summary>
		public LORREVEXTablePanel()
		{
			AutoScroll = true;
		}

		public int BlockSize
		{
			get { return blockSize; }
			set { blockSize = value; AdjustControls(); }
		}

		public int BlockSpace
		{
			get { return blockSpace; }
			set { blockSpace = value; AdjustControls(); }
		}

		public int ColumnSpace
		{
			get { return columnSpace; }
			set { columnSpace = value; AdjustControls(); }
		}

		public int DefaultControlWidth
		{
			get { return defaultControlWidth; }
			set { defaultControlWidth = value; AdjustControls(); }
		}

		public int RowHeight
		{
			get { return rowHeight; }
			set { rowHeight = value; AdjustControls(); }
		}

		public int RowsCount
		{
			get { return rowsCount; }
			set { rowsCount = value; AdjustControls(); }
		}

		public int RowSpace
		{
			get { return rowSpace; }
			set { rowSpace = value; AdjustControls(); }
		}

		/// <summary>
		/// Whether the controls stretch to share the panel's width.
		/// </summary>
		public bool Sizable
		{
			get { return sizable; }
			set { sizable = value; AdjustControls(); }
		}

		/// <summary>
		/// The lowest user level that may use the panel's controls.
		/// </summary>
		public UserLevel AllowedUserLevel
		{
			get { return allowedUserLevel; }
			set { allowedUserLevel = value; UpdateEnabled(); }
		}

		public UserLevel UserLevel
		{
			get { return userLevel; }
			set { userLevel = value; UpdateEnabled(); }
		}

		/// <summary>
		/// The test mode, besides None, in which the panel's controls may be used.
		/// </summary>
		public TestMode AllowedTestMode
		{
			get { return allowedTestMode; }
			set { allowedTestMode = value; UpdateEnabled(); }
		}

		public TestMode TestMode
		{
			get { return testMode; }
			set { testMode = value; UpdateEnabled(); }
		}

		/// <summary>
		/// Places every control in its cell; runs by itself whenever the panel lays out, e.g. when
		/// it is resized or a control is added.
		/// </summary>
		public void AdjustControls()
		{
			int count = Controls.Count;

			if (count == 0)
			{
				return;
			}

			int rows = Math.Max(1, rowsCount);
			int columns = (count + rows - 1) / rows;
			int width = sizable ? (ClientSize.Width - (columns - 1) * columnSpace) / columns : defaultControlWidth;

			SuspendLayout();

			for (int i = 0; i < count; i++)
			{
				int column = i / rows;
				int row = i % rows;
				int x = column * (width + columnSpace);
				int y = row * (rowHeight + rowSpace) + row / Math.Max(1, blockSize) * blockSpace;

				Controls[i].SetBounds(x + AutoScrollPosition.X, y + AutoScrollPosition.Y, width, rowHeight);
			}

			ResumeLayout();
		}

		/// <summary>
		/// The controls are placed before the base layout, so that the scroll bars of an AutoScroll
		/// panel follow their new places.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			AdjustControls();
			base.OnLayout(levent);
		}

		void UpdateEnabled()
		{
			Enabled = userLevel >= allowedUserLevel && (testMode == TestMode.None || testMode == allowedTestMode);
		}
	}
}
