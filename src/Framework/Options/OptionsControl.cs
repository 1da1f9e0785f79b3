using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Base of an options page shown by OptionsBaseControl. The page's controls are bound to the
	/// options through their Tag, written "Property:Path" (e.g. "Text:GeneralOptions.ApplicationTitle");
	/// a "%" in the path stands for InstanceNumber.
	/// </summary>
	public class OptionsControl : UserControl
	{
		public OptionsControl()
		{
			Title = string.Empty;
			Hint = string.Empty;
			Nodes = new string[0];
			InstanceName = string.Empty;
			InstanceNumber = 0;
			InstanceNameDataSource = string.Empty;
		}

		/// <summary>
		/// The text of the page's node in the tree. Pages of one Title with an InstanceName get
		/// one child node each below that node.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Shown above the page.
		/// </summary>
		public string Hint { get; set; }

		/// <summary>
		/// The texts of the nodes above the page's node, from the top.
		/// </summary>
		public string[] Nodes { get; set; }

		/// <summary>
		/// The text of the page's own node below the Title node; empty for a single page.
		/// </summary>
		public string InstanceName { get; set; }

		/// <summary>
		/// Replaces "%" in the paths of the page's bindings, e.g. the index of a line.
		/// </summary>
		public int InstanceNumber { get; set; }

		/// <summary>
		/// Path (with "%") of an options value that, when not empty, names the page's node instead
		/// of InstanceName.
		/// </summary>
		public string InstanceNameDataSource { get; set; }

		/// <summary>
		/// The page's node, set when the page is added to an OptionsBaseControl.
		/// </summary>
		public TreeNode TreeNode { get; set; }
	}
}
