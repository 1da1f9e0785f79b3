using System;
using System.Globalization;
using System.Windows.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// The body of the options dialog: a tree of the pages beside the page selected in it, the
	/// page's hint above it, and OK and Cancel buttons.
	/// </summary>
	public class OptionsBaseControl : UserControl
	{
		private TreeView treeView;
		private TreeNode rootNode;
		private Label hintLabel;
		private Panel pagePanel;
		private Panel buttonPanel;
		private Button okButton;
		private Button cancelButton;
		private ScrollableControl shownPage;

		public OptionsBaseControl()
		{
			InitializeComponent();
		}

		public event EventHandler OkClick;

		public event EventHandler CancelClick;

		public Button OkButton
		{
			get { return okButton; }
		}

		public Button CancelButton
		{
			get { return cancelButton; }
		}

		/// <summary>
		/// Adds a page and its node (see OptionsControl.Title, Nodes and InstanceName). The first
		/// page added is shown; the others stay hidden until their node is selected.
		/// </summary>
		public void AddOptionsControl(ScrollableControl optionsControl)
		{
			optionsControl.Dock = DockStyle.Fill;
			optionsControl.AutoScroll = true;
			pagePanel.Controls.Add(optionsControl);
			TreeNode node;
			OptionsControl page = optionsControl as OptionsControl;
			if (page != null)
			{
				TreeNodeCollection nodes = rootNode.Nodes;
				foreach (string name in page.Nodes)
				{
					nodes = GetNode(nodes, name).Nodes;
				}
				node = GetNode(nodes, page.Title);
				if (page.InstanceName != string.Empty)
				{
					node = node.Nodes.Add(page.InstanceName);
				}
				else if (node.Tag != null)
				{
					// A second page with the same title gets a node of its own.
					node = nodes.Add(page.Title);
				}
				page.TreeNode = node;
			}
			else
			{
				node = rootNode.Nodes.Add(optionsControl.Text);
			}
			node.Tag = optionsControl;
			treeView.ExpandAll();
			if (shownPage == null)
			{
				ShowPage(optionsControl);
				treeView.SelectedNode = node;
			}
			else
			{
				optionsControl.Visible = false;
			}
		}

		/// <summary>
		/// Adds a node below the tree's root; a node whose Tag is a page shows that page.
		/// </summary>
		public void AddTreeNode(TreeNode treeNode)
		{
			rootNode.Nodes.Add(treeNode);
			treeView.ExpandAll();
		}

		/// <summary>
		/// The pages added.
		/// </summary>
		public Control.ControlCollection GetOptionsControls()
		{
			return pagePanel.Controls;
		}

		/// <summary>
		/// The tree's root node; the pages' nodes are below it.
		/// </summary>
		public TreeNode GetTree()
		{
			return rootNode;
		}

		/// <summary>
		/// Binds every control of every page whose Tag is "Property:Path" to the options: the
		/// control's Property to the value at Path (property names separated by '.', "%" replaced
		/// by the page's InstanceNumber). Changes reach the options as they are made. Pages with an
		/// InstanceNameDataSource take their node's text from that value when it is not empty.
		/// </summary>
		public void SetBinding(OptionsData optionsData)
		{
			foreach (Control control in pagePanel.Controls)
			{
				OptionsControl page = control as OptionsControl;
				string instanceNumber = (page != null) ? page.InstanceNumber.ToString(CultureInfo.InvariantCulture) : "0";
				BindControls(control, optionsData, instanceNumber);
				if (page != null && !string.IsNullOrEmpty(page.InstanceNameDataSource))
				{
					string member;
					object owner = GetOwner(optionsData, page.InstanceNameDataSource.Replace("%", instanceNumber), out member);
					string name = owner.GetType().GetProperty(member).GetValue(owner, null) as string;
					if (!string.IsNullOrEmpty(name))
					{
						page.TreeNode.Text = name;
					}
				}
			}
		}

		private static void BindControls(Control parent, OptionsData optionsData, string instanceNumber)
		{
			foreach (Control control in parent.Controls)
			{
				string tag = control.Tag as string;
				int pos = (tag != null) ? tag.IndexOf(':') : -1;
				if (pos > 0)
				{
					string member;
					object owner = GetOwner(optionsData, tag.Substring(pos + 1).Replace("%", instanceNumber), out member);
					control.DataBindings.Add(new Binding(tag.Substring(0, pos), owner, member, true, DataSourceUpdateMode.OnPropertyChanged));
					// Mono makes the binding only once the control has a handle, so the controls of
					// pages not shown yet get theirs here.
					IntPtr handle = control.Handle;
				}
				BindControls(control, optionsData, instanceNumber);
			}
		}

		/// <summary>
		/// Follows the path up to its last name, which is returned as member; e.g.
		/// "USBHub8GlobalOptions.USBHub8LineOptions0.Comment0" gives the line options object and
		/// "Comment0".
		/// </summary>
		private static object GetOwner(object optionsData, string path, out string member)
		{
			string[] names = path.Split('.');
			object owner = optionsData;
			for (int i = 0; i < names.Length - 1; i++)
			{
				owner = owner.GetType().GetProperty(names[i]).GetValue(owner, null);
			}
			member = names[names.Length - 1];
			return owner;
		}

		private static TreeNode GetNode(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text == text)
				{
					return node;
				}
			}
			return nodes.Add(text);
		}

		private void ShowPage(ScrollableControl page)
		{
			shownPage = page;
			foreach (Control control in pagePanel.Controls)
			{
				control.Visible = (control == page);
			}
			OptionsControl optionsControl = page as OptionsControl;
			hintLabel.Text = (optionsControl != null) ? optionsControl.Hint : string.Empty;
		}

		private void TreeViewAfterSelect(object sender, TreeViewEventArgs e)
		{
			ScrollableControl page = e.Node.Tag as ScrollableControl;
			if (page != null)
			{
				ShowPage(page);
			}
		}

		private void OkButtonClick(object sender, EventArgs e)
		{
			if (OkClick != null)
			{
				OkClick(this, e);
			}
		}

		private void CancelButtonClick(object sender, EventArgs e)
		{
			if (CancelClick != null)
			{
				CancelClick(this, e);
			}
		}

		private void InitializeComponent()
		{
			treeView = new TreeView();
			rootNode = new TreeNode("Options");
			hintLabel = new Label();
			pagePanel = new Panel();
			buttonPanel = new Panel();
			okButton = new Button();
			cancelButton = new Button();
			buttonPanel.SuspendLayout();
			SuspendLayout();
			// 
			// treeView
			// 
			treeView.Dock = DockStyle.Left;
			treeView.HideSelection = false;
			treeView.Name = "treeView";
			treeView.Nodes.Add(rootNode);
			treeView.Size = new System.Drawing.Size(180, 400);
			treeView.TabIndex = 0;
			treeView.AfterSelect += TreeViewAfterSelect;
			// 
			// hintLabel
			// 
			hintLabel.Dock = DockStyle.Top;
			hintLabel.Name = "hintLabel";
			hintLabel.Padding = new Padding(6, 0, 0, 0);
			hintLabel.Size = new System.Drawing.Size(440, 24);
			hintLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pagePanel
			// 
			pagePanel.Dock = DockStyle.Fill;
			pagePanel.Name = "pagePanel";
			pagePanel.TabIndex = 1;
			// 
			// okButton
			// 
			okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			okButton.Location = new System.Drawing.Point(456, 7);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(75, 23);
			okButton.TabIndex = 0;
			okButton.Text = "OK";
			okButton.Click += OkButtonClick;
			// 
			// cancelButton
			// 
			cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cancelButton.Location = new System.Drawing.Point(537, 7);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new System.Drawing.Size(75, 23);
			cancelButton.TabIndex = 1;
			cancelButton.Text = "Cancel";
			cancelButton.Click += CancelButtonClick;
			// 
			// buttonPanel
			// 
			buttonPanel.Controls.Add(okButton);
			buttonPanel.Controls.Add(cancelButton);
			buttonPanel.Dock = DockStyle.Bottom;
			buttonPanel.Name = "buttonPanel";
			buttonPanel.Size = new System.Drawing.Size(620, 37);
			buttonPanel.TabIndex = 2;
			// 
			// OptionsBaseControl
			// 
			Controls.Add(pagePanel);
			Controls.Add(hintLabel);
			Controls.Add(treeView);
			Controls.Add(buttonPanel);
			Name = "OptionsBaseControl";
			Size = new System.Drawing.Size(620, 440);
			buttonPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
