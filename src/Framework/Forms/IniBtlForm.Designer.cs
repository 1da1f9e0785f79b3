namespace LORREVEX.Framework.Forms
{
  partial class IniBtlForm
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label labelIniBtlFile;
    private System.Windows.Forms.TextBox textBoxIniBtlFile;
    private System.Windows.Forms.Button buttonSelectBtl;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.OpenFileDialog openFileDialog;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.labelIniBtlFile = new System.Windows.Forms.Label();
      this.textBoxIniBtlFile = new System.Windows.Forms.TextBox();
      this.buttonSelectBtl = new System.Windows.Forms.Button();
      this.buttonOk = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.SuspendLayout();
      // 
      // labelIniBtlFile
      // 
      this.labelIniBtlFile.AutoSize = true;
      this.labelIniBtlFile.Location = new System.Drawing.Point(12, 15);
      this.labelIniBtlFile.Text = "BTL file:";
      // 
      // textBoxIniBtlFile
      // 
      this.textBoxIniBtlFile.Location = new System.Drawing.Point(70, 12);
      this.textBoxIniBtlFile.Size = new System.Drawing.Size(300, 20);
      // 
      // buttonSelectBtl
      // 
      this.buttonSelectBtl.Location = new System.Drawing.Point(376, 10);
      this.buttonSelectBtl.Size = new System.Drawing.Size(30, 23);
      this.buttonSelectBtl.Text = "...";
      this.buttonSelectBtl.Click += new System.EventHandler(this.buttonSelectBtl_Click);
      // 
      // buttonOk
      // 
      this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOk.Location = new System.Drawing.Point(250, 45);
      this.buttonOk.Size = new System.Drawing.Size(75, 23);
      this.buttonOk.Text = "OK";
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(331, 45);
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.Text = "Cancel";
      // 
      // IniBtlForm
      // 
      this.AcceptButton = this.buttonOk;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(418, 80);
      this.Controls.Add(this.labelIniBtlFile);
      this.Controls.Add(this.textBoxIniBtlFile);
      this.Controls.Add(this.buttonSelectBtl);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.buttonCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Text = "BTL file";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IniBtlForm_FormClosing);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
