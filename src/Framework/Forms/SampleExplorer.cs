using System;
using System.Collections;
using System.Windows.Forms;

using QWhale.Common;
using QWhale.Syntax;
using QWhale.Syntax.CodeCompletion;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// Fills a tree view with the nodes of a syntax tree.
	/// </summary>
	public class SampleExplorer
	{
		private const int CDotImage = 0;
		private const int CEnumFieldImage = 1;
		internal const int CNameSpaceImage = 2;
		private const int CClassImage = 3;
		private const int CConstImage = 4;
		private const int CDelegateImage = 5;
		private const int CEnumImage  = 6;
		private const int CEventImage = 7;
		private const int CFieldImage = 8;
		private const int CInterfaceImage = 9;
		private const int CMethodImage = 10;
		private const int CPropImage = 11;
		private const int CStructImage = 12;
		/// <summary>
		/// Not used in this class. The scope offsets in ScopeImageIndex are multiples of 10.
		/// </summary>
		private const int CImageDelta = 10;
		
		private TreeView explorer;
		private string selectedNode = String.Empty;
		private string topNode = String.Empty;
		
		/// <summary>
		/// This field is used to prevent duplicate entries in the Explorer.
		/// </summary>
		protected internal Hashtable Items;
	
		/// <summary>
		/// The constructor for the SampleExplorer.
		/// </summary>
		public SampleExplorer()
		{
			Items = new Hashtable();
		}
		#region Explorer Tree Methods
		// save/restore the open nodes
		private static void BeforeRefresh(ArrayList list, TreeNodeCollection nodes)
		{
			// Only descends into expanded nodes. An expanded child under a collapsed parent is not
			// recorded and comes back collapsed.
			foreach (TreeNode node in nodes)
				if (node.IsExpanded)
				{
					list.Add(node.FullPath);
					BeforeRefresh(list, node.Nodes);
				}
		}

		// save/restore the open nodes
		private void BeforeRefresh(ArrayList list)
		{
			// Stored as FullPath strings, because Nodes.Clear discards the TreeNode objects.
			// Matching after the rebuild is by path text only.
			topNode = explorer.TopNode != null ? explorer.TopNode.FullPath : String.Empty;

			selectedNode = explorer.SelectedNode != null ? explorer.SelectedNode.FullPath : String.Empty;

			list.Clear();

			BeforeRefresh(list, explorer.Nodes);
		}

		private void AfterRefresh(ArrayList list, TreeNodeCollection nodes, ref TreeNode selectedTreeNode, ref TreeNode topTreeNode)
		{
			foreach (TreeNode node in nodes)
			{
				string key = node.FullPath;
				
				// The first node in depth-first order with a matching path wins.
				if (selectedTreeNode == null && key == selectedNode)
					selectedTreeNode = node;

				if (topTreeNode == null && key == topNode)
					topTreeNode = node;
				
				// IndexOf is a linear search of the saved paths for every node in the tree.
				if (node.Nodes.Count > 0 && list.IndexOf(key) >= 0)
					node.Expand();
				
				AfterRefresh(list, node.Nodes, ref selectedTreeNode, ref topTreeNode);
			}
		}

		private void AfterRefresh(ArrayList list)
		{
			TreeNode topTreeNode = null;
			TreeNode selectedTreeNode = null;

			AfterRefresh(list, explorer.Nodes, ref selectedTreeNode, ref topTreeNode);
			
			if (selectedTreeNode != null)
				explorer.SelectedNode = selectedTreeNode;
			if (topTreeNode != null)
				topTreeNode.EnsureVisible();
		}

		/// <summary>
		/// Gets the image color based on the access qualifier.
		/// </summary>
		/// <param name="node">
		/// A syntax node.
		/// </param>
		/// <param name="isScopedImage">
		/// Is the node scoped.
		/// </param>
		/// <returns>
		/// The image index for the explorer.
		/// </returns>
		public static int ScopeImageIndex(ISyntaxNode node, bool isScopedImage)
		{
			// 10  Navy
			// 20  Leaf
			// 30  Yellow
			// 40  Brown
			// 50  Red
			// 60  Fuchsia		
			// 70  Olive
			// 80  White
			// 90  Blue
			// 100 Cyan
			
			ISyntaxAttribute attr = node.FindAttribute(NetNodeType.Modifier.ToString());
			// The returned value is added to a base image index from IsValidNode. For example, a
			// public method is CMethodImage 10 + 30 = 40. The comparison ignores case.
			if (attr != null)
			{
				string modifier = attr.Value.ToString().ToLower();
				
				if (modifier == "private")
					return 10;
				
				else if (modifier == "protected")
					return 20;

				else if (modifier == "public")
					return 30;
			}

			// Unscoped must be either internal or proteced-internal which is not implemented.
			return isScopedImage ? 10 : 0;
		}

		/// <summary>
		/// Determines if node is an identifier node.  Ident nodes are stored in a hashtable
		/// to quickly create the typing-completion information.
		/// </summary>
		/// <param name="nodeType">
		/// The node type in question
		/// </param>
		/// <returns>
		/// Returns true when and identitier node, false when it is not an identifier node.
		/// </returns>
		private static bool IsIdentNode(NetNodeType nodeType)
		{
			switch (nodeType) 
			{
				case NetNodeType.Namespace:
				case NetNodeType.Class:
				case NetNodeType.Struct:
				case NetNodeType.Interface:
				case NetNodeType.Enum:
				case NetNodeType.Field:
				case NetNodeType.Method:
				case NetNodeType.Constructor:
				case NetNodeType.Destructor:
				case NetNodeType.Delegate:
				case NetNodeType.Property:
				case NetNodeType.Event:
				case NetNodeType.Indexer:
					return true;
					
				default:
					return false;
			}
		}

		/// <summary>
		/// Determines if node is a valid node type for the treeview.  
		/// </summary>
		/// <param name="nodeType">
		/// node type in question
		/// </param>
		/// <param name="index">
		/// the image index related to the node type
		/// </param>
		/// <returns>
		/// True if it should be in the explorer tree and false if it does not.
		/// </returns>
		public static bool IsValidNode(NetNodeType nodeType, out int index)
		{
			switch (nodeType) 
			{
				case NetNodeType.Class: 
					index = CClassImage; 
					return true;
				case NetNodeType.Constructor: 
					index = CMethodImage; 
					return true;
				case NetNodeType.Delegate: 
					index = CDelegateImage; 
					return true;
				case NetNodeType.Destructor: 
					index = CMethodImage; 
					return true;
				case NetNodeType.Enum: 
					index = CEnumImage; 
					return true;
				case NetNodeType.Constant: 
					index = CConstImage; 
					return true;
				case NetNodeType.Event: 
					index = CEventImage; 
					return true;
				case NetNodeType.Field: 
					index = CFieldImage; 
					return true;
				case NetNodeType.Indexer: 
					index = CPropImage; 
					return true;
				case NetNodeType.Interface: 
					index = CInterfaceImage; 
					return true;
				case NetNodeType.Method: 
					index = CMethodImage; 
					return true;
				case NetNodeType.Namespace: 
					index = CNameSpaceImage; 
					return true;
				case NetNodeType.Property: 
					index = CPropImage; 
					return true;
				case NetNodeType.Struct: 
					index = CStructImage; 
					return true;
				case NetNodeType.Unit: 
					index = CDotImage; 
					return true;
				case NetNodeType.Using: 
					index = CNameSpaceImage; 
					return true;
				case NetNodeType.UsingList: 
					index = CNameSpaceImage; 
					return true;
				default: 
					index = -1; 
					return false;
			}
		}

		/// <summary>
		/// determines if node already exists.
		/// </summary>
		/// <param name="nodes">
		/// The nodes already in the treeview.
		/// </param>
		/// <param name="nodeName">
		/// The name of the node to search for.
		/// </param>
		/// <returns>
		/// True if it exists and false if it does not.
		/// </returns>
		private static bool IsNodeExist(TreeNodeCollection nodes, string nodeName)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text == nodeName)
					return true;
				if (IsNodeExist(node.Nodes, nodeName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the syntax tree for the explorer.
		/// </summary>
		/// <param name="nodes">
		/// The treenode for the explorer.
		/// </param>
		/// <param name="snode">
		/// The syntax node to build the tree from.
		/// </param>
		private void BuildNode(TreeNodeCollection nodes, ISyntaxNode snode)
		{
            TreeNode trNode = null;
			int imageIndexValue;
			
			// Add only valid nodes and prevent duplicates.
			if (IsValidNode((NetNodeType)snode.NodeType, out imageIndexValue) == true)
			{
				string nodeText = ((NetNodeType)snode.NodeType) + " : " + snode.Name;
				// The search covers the parent's nodes, so members of different classes may share
				// a name. The text includes the node type, so a field and a method with the same
				// name both appear, but a second method with the same name is skipped.
				if(IsNodeExist(nodes, nodeText) == false)
				{
    				trNode = nodes.Add(snode.Name);
					trNode.Text = nodeText;
					// Kinds above CNameSpaceImage always get a colour block (private, or +10 when
					// no modifier is found). Unit, namespace and using nodes are shifted only if
					// they carry a modifier.
					imageIndexValue += ScopeImageIndex(snode, imageIndexValue > CNameSpaceImage);
	    			trNode.ImageIndex    = imageIndexValue;
		    		trNode.SelectedImageIndex = imageIndexValue;
					trNode.Tag = snode;
					// Keyed by name, so the same identifier from several nodes gives one entry.
					if (snode.Name != String.Empty && IsIdentNode((NetNodeType)snode.NodeType))
						Items[snode.Name] = snode.Name;
				}
			}

			// and process nodes inside, not all nodes folder nodes as they are nested.
			if (snode.ChildList != null)
			{
				foreach (ISyntaxNode childNode in snode.ChildList)
				{
					// When a node is skipped as invalid or duplicate, its children attach to the
					// current parent instead of being lost.
					BuildNode((trNode != null ? trNode.Nodes : nodes), childNode);
				}
			}
		}

        /// <summary>
        /// Rebuilds the tree view from the syntax tree, keeping the expanded and selected nodes.
        /// </summary>
        /// <param name="tree">
        /// </param>
        /// <param name="treeView">
        /// </param>
		private void BuildSyntaxTree(ISyntaxTree tree, TreeView treeView)
		{
			// Items is rebuilt from scratch on every refresh, so names from an earlier tree do not
			// remain.
			Items.Clear();
			
			ArrayList list = new ArrayList();
			
			treeView.BeginUpdate();
			
			// Must run before Nodes.Clear. AfterRefresh and EndUpdate are in finally, so expansion
			// is restored and drawing resumes even if BuildNode throws.
			BeforeRefresh(list);
			try
			{
				treeView.Nodes.Clear();

				if (tree != null)
					BuildNode(treeView.Nodes, tree.Root);
			}
			finally
			{
				AfterRefresh(list);

				treeView.EndUpdate();
			}
		}

		/// <summary>
		/// creates the explorer tree.
		/// </summary>
		/// <param name="syntaxTree">
		/// the syntax node that contains the nodes to enumerate.
		/// </param>
		public void UpdateExplorer(ISyntaxTree syntaxTree)
		{
			// Without an assigned tree view, an update does nothing.
			if(explorer != null)
				BuildSyntaxTree(syntaxTree, explorer);	
		}

		public TreeView ExplorerTree
		{
			get { return explorer; }
			set { explorer = value; }
		}

		#endregion	
	}
}
