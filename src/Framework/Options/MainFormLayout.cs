using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// The main window's position, size and state, and the dock panel's layout (DockPanelSuite
	/// XML), as stored in the options.
	/// </summary>
	public class MainFormLayout
	{
		/// <summary>
		/// A point that XmlSerializer can write (X and Y).
		/// </summary>
		public struct PointInt
		{
			public PointInt(int x, int y)
			{
				X = x;
				Y = y;
			}

			public int X;
			public int Y;
		}

		/// <summary>
		/// A size that XmlSerializer can write (Width and Height).
		/// </summary>
		public struct SizeInt
		{
			public SizeInt(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width;
			public int Height;
		}

		public MainFormLayout()
		{
			Location = new PointInt(50, 50);
			Size = new SizeInt(800, 600);
			WindowState = FormWindowState.Normal;
			ShowMainMenu = true;
			DockContent = string.Empty;
		}

		public PointInt Location { get; set; }

		public SizeInt Size { get; set; }

		public FormWindowState WindowState { get; set; }

		public bool ShowMainMenu { get; set; }

		/// <summary>
		/// The dock panel's saved layout; empty leaves the layout as it is.
		/// </summary>
		public string DockContent { get; set; }
	}
}
