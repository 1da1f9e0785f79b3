namespace LORREVEX.Forms
{
  partial class USBHub8Current
  {
    #region Windows Forms Designer
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.lorrevexTablePanel = new LORREVEX.Framework.Controls.LORREVEXTablePanel();
      this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.indexVisibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.commentVisibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.timer = new System.Windows.Forms.Timer(this.components);
      this.contextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // lorrevexTablePanel
      // 
      this.lorrevexTablePanel.AllowedTestMode = LORREVEX.Framework.Options.TestMode.None;
      this.lorrevexTablePanel.AllowedUserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
      this.lorrevexTablePanel.BlockSize = 1;
      this.lorrevexTablePanel.BlockSpace = 0;
      this.lorrevexTablePanel.ColumnSpace = 4;
      this.lorrevexTablePanel.ContextMenuStrip = this.contextMenuStrip;
      this.lorrevexTablePanel.DefaultControlWidth = 200;
      this.lorrevexTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lorrevexTablePanel.Location = new System.Drawing.Point(0, 0);
      this.lorrevexTablePanel.Name = "lorrevexTablePanel";
      this.lorrevexTablePanel.RowHeight = 25;
      this.lorrevexTablePanel.RowsCount = 4;
      this.lorrevexTablePanel.RowSpace = 0;
      this.lorrevexTablePanel.Sizable = true;
      this.lorrevexTablePanel.Size = new System.Drawing.Size(540, 421);
      this.lorrevexTablePanel.TabIndex = 0;
      this.lorrevexTablePanel.TestMode = LORREVEX.Framework.Options.TestMode.None;
      this.lorrevexTablePanel.UserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.indexVisibleToolStripMenuItem,
            this.commentVisibleToolStripMenuItem});
      this.contextMenuStrip.Name = "contextMenuStrip";
      this.contextMenuStrip.Size = new System.Drawing.Size(165, 48);
      // 
      // indexVisibleToolStripMenuItem
      // 
      this.indexVisibleToolStripMenuItem.Checked = true;
      this.indexVisibleToolStripMenuItem.CheckOnClick = true;
      this.indexVisibleToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.indexVisibleToolStripMenuItem.Name = "indexVisibleToolStripMenuItem";
      this.indexVisibleToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
      this.indexVisibleToolStripMenuItem.Text = "Index visible";
      this.indexVisibleToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.IndexVisibleToolStripMenuItemCheckStateChanged);
      // 
      // commentVisibleToolStripMenuItem
      // 
      this.commentVisibleToolStripMenuItem.Checked = true;
      this.commentVisibleToolStripMenuItem.CheckOnClick = true;
      this.commentVisibleToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
      this.commentVisibleToolStripMenuItem.Name = "commentVisibleToolStripMenuItem";
      this.commentVisibleToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
      this.commentVisibleToolStripMenuItem.Text = "Comment visible";
      this.commentVisibleToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.CommentVisibleToolStripMenuItemCheckStateChanged);
      // 
      // timer
      // 
      this.timer.Enabled = true;
      this.timer.Interval = 3000;
      this.timer.Tick += new System.EventHandler(this.TimerTick);
      // 
      // USBHub8Current
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(540, 421);
      this.Controls.Add(this.lorrevexTablePanel);
      this.Name = "USBHub8Current";
      this.VisibleChanged += new System.EventHandler(this.USBHub8CurrentVisibleChanged);
      this.contextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    #endregion

    private LORREVEX.Framework.Controls.LORREVEXTablePanel lorrevexTablePanel;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem indexVisibleToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem commentVisibleToolStripMenuItem;
    private System.Windows.Forms.Timer timer;
  }
}
