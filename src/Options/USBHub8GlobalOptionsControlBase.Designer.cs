namespace LORREVEX.Options
{
  partial class USBHub8GlobalOptionsControlBase
  {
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
      this.countLabel = new System.Windows.Forms.Label();
      this.countNumericUpDown = new LORREVEX.Framework.Controls.LORREVEXNumericUpDown();
      this.label1 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.countNumericUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // countLabel
      // 
      this.countLabel.AutoSize = true;
      this.countLabel.Location = new System.Drawing.Point(3, 9);
      this.countLabel.Name = "countLabel";
      this.countLabel.Size = new System.Drawing.Size(84, 13);
      this.countLabel.TabIndex = 152;
      this.countLabel.Text = "Number devices";
      // 
      // countNumericUpDown
      // 
      this.countNumericUpDown.AllowedTestMode = LORREVEX.Framework.Options.TestMode.None;
      this.countNumericUpDown.AllowedUserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
      this.countNumericUpDown.DoubleValue = 8D;
      this.countNumericUpDown.Location = new System.Drawing.Point(93, 7);
      this.countNumericUpDown.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
      this.countNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.countNumericUpDown.Name = "countNumericUpDown";
      this.countNumericUpDown.Persistent = false;
      this.countNumericUpDown.SetEvent = null;
      this.countNumericUpDown.SetString = null;
      this.countNumericUpDown.SetValue = null;
      this.countNumericUpDown.Size = new System.Drawing.Size(106, 20);
      this.countNumericUpDown.StringValue = "8";
      this.countNumericUpDown.TabIndex = 154;
      this.countNumericUpDown.Tag = "Value:USBHub8GlobalOptions.Count";
      this.countNumericUpDown.TestMode = LORREVEX.Framework.Options.TestMode.None;
      this.countNumericUpDown.UserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
      this.countNumericUpDown.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(205, 9);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(195, 13);
      this.label1.TabIndex = 157;
      this.label1.Text = "(Press \"OK\" button to accept changes.)";
      // 
      // USBHub8GlobalOptionsControlBase
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.countNumericUpDown);
      this.Controls.Add(this.countLabel);
      this.Hint = "Setup number devices";
      this.Name = "USBHub8GlobalOptionsControlBase";
      this.Nodes = new string[0];
      this.Size = new System.Drawing.Size(408, 36);
      this.Title = "USBHub8";
      ((System.ComponentModel.ISupportInitialize)(this.countNumericUpDown)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label countLabel;
    private LORREVEX.Framework.Controls.LORREVEXNumericUpDown countNumericUpDown;
    private System.Windows.Forms.Label label1;
  }
}
