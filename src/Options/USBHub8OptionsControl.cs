/*
 * Lays out an options page for one eight-port hub device: a title, a device picked from a
 * drop-down, active and auto-open flags, a row count and a comment for each of ports 0 to 7. Each
 * bound control's Tag holds a property name before the colon and an option path after it. Typing a
 * title renames this page's tree node. Opening the drop-down lists the connected devices again
 * each time.
 */
#region References

using System;
using System.Windows.Forms;
using LORREVEX.Framework.Hardware;
using LORREVEX.Framework.Options;

#endregion

namespace LORREVEX.Options
{
    public class USBHub8OptionsControl : OptionsControl
    {
        #region Private Fields

        /// <summary>
        /// Never assigned in the shown code, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Disposes the designer container only when called with disposing true, then lets the base
        /// class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Public Constructors

        /// <summary>
        /// All child controls and their option bindings exist once InitializeComponent returns.
        /// </summary>
        public USBHub8OptionsControl()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Private Methods

        private LORREVEX.Framework.Controls.LORREVEXTextBox titleTextBox;
        private System.Windows.Forms.Label titleLabel;
        private LORREVEX.Framework.Controls.LORREVEXCheckBox activeCheckBox;
        private System.Windows.Forms.ComboBox serialNumberComboBox;
        private System.Windows.Forms.Label comPortLabel;
        private System.Windows.Forms.NumericUpDown rowsCountNumericUpDown;
        private System.Windows.Forms.Label rowsCountLabel;
        private System.Windows.Forms.Label commentLabel;
        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.Label port0Label;
        private System.Windows.Forms.TextBox port0TextBox;
        private System.Windows.Forms.Label port7Label;
        private System.Windows.Forms.TextBox port7TextBox;
        private System.Windows.Forms.Label port6Label;
        private System.Windows.Forms.TextBox port6TextBox;
        private System.Windows.Forms.Label port5Label;
        private System.Windows.Forms.TextBox port5TextBox;
        private System.Windows.Forms.Label port4Label;
        private System.Windows.Forms.TextBox port4TextBox;
        private System.Windows.Forms.Label port3Label;
        private System.Windows.Forms.TextBox port3TextBox;
        private System.Windows.Forms.Label port2Label;
        private System.Windows.Forms.TextBox port2TextBox;
        private System.Windows.Forms.Label port1Label;
        private System.Windows.Forms.TextBox port1TextBox;
        private LORREVEX.Framework.Controls.LORREVEXCheckBox autoOpenCheckBox;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleTextBox = new LORREVEX.Framework.Controls.LORREVEXTextBox();
            this.titleLabel = new System.Windows.Forms.Label();
            this.activeCheckBox = new LORREVEX.Framework.Controls.LORREVEXCheckBox();
            this.serialNumberComboBox = new System.Windows.Forms.ComboBox();
            this.comPortLabel = new System.Windows.Forms.Label();
            this.rowsCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.rowsCountLabel = new System.Windows.Forms.Label();
            this.commentLabel = new System.Windows.Forms.Label();
            this.portLabel = new System.Windows.Forms.Label();
            this.port0Label = new System.Windows.Forms.Label();
            this.port0TextBox = new System.Windows.Forms.TextBox();
            this.port7Label = new System.Windows.Forms.Label();
            this.port7TextBox = new System.Windows.Forms.TextBox();
            this.port6Label = new System.Windows.Forms.Label();
            this.port6TextBox = new System.Windows.Forms.TextBox();
            this.port5Label = new System.Windows.Forms.Label();
            this.port5TextBox = new System.Windows.Forms.TextBox();
            this.port4Label = new System.Windows.Forms.Label();
            this.port4TextBox = new System.Windows.Forms.TextBox();
            this.port3Label = new System.Windows.Forms.Label();
            this.port3TextBox = new System.Windows.Forms.TextBox();
            this.port2Label = new System.Windows.Forms.Label();
            this.port2TextBox = new System.Windows.Forms.TextBox();
            this.port1Label = new System.Windows.Forms.Label();
            this.port1TextBox = new System.Windows.Forms.TextBox();
            this.autoOpenCheckBox = new LORREVEX.Framework.Controls.LORREVEXCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.rowsCountNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // titleTextBox
            // 
            this.titleTextBox.AllowedTestMode = LORREVEX.Framework.Options.TestMode.None;
            this.titleTextBox.AllowedUserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
            this.titleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.titleTextBox.DoubleValue = 0D;
            this.titleTextBox.Location = new System.Drawing.Point(92, 3);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Persistent = false;
            this.titleTextBox.SetEvent = null;
            this.titleTextBox.SetString = null;
            this.titleTextBox.SetValue = null;
            this.titleTextBox.Size = new System.Drawing.Size(214, 20);
            this.titleTextBox.StringValue = null;
            this.titleTextBox.TabIndex = 155;
            this.titleTextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.CardName";
            this.titleTextBox.TestMode = LORREVEX.Framework.Options.TestMode.None;
            this.titleTextBox.UserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
            this.titleTextBox.TextChanged += new System.EventHandler(this.TitleTextBoxTextChanged);
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(3, 6);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(27, 13);
            this.titleLabel.TabIndex = 156;
            this.titleLabel.Text = "Title";
            // 
            // activeCheckBox
            // 
            this.activeCheckBox.AllowedTestMode = LORREVEX.Framework.Options.TestMode.None;
            this.activeCheckBox.AllowedUserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
            this.activeCheckBox.AutoSize = true;
            this.activeCheckBox.DoubleValue = 0D;
            this.activeCheckBox.Location = new System.Drawing.Point(92, 56);
            this.activeCheckBox.Name = "activeCheckBox";
            this.activeCheckBox.Persistent = false;
            this.activeCheckBox.SetEvent = null;
            this.activeCheckBox.SetString = null;
            this.activeCheckBox.SetValue = null;
            this.activeCheckBox.Size = new System.Drawing.Size(56, 17);
            this.activeCheckBox.StringValue = null;
            this.activeCheckBox.TabIndex = 159;
            this.activeCheckBox.Tag = "Checked:USBHub8GlobalOptions.USBHub8LineOptions%.Active";
            this.activeCheckBox.TestMode = LORREVEX.Framework.Options.TestMode.None;
            this.activeCheckBox.Text = "Active";
            this.activeCheckBox.UserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
            this.activeCheckBox.UseVisualStyleBackColor = true;
            // 
            // serialNumberComboBox
            // 
            this.serialNumberComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.serialNumberComboBox.FormattingEnabled = true;
            this.serialNumberComboBox.Location = new System.Drawing.Point(92, 29);
            this.serialNumberComboBox.Name = "serialNumberComboBox";
            this.serialNumberComboBox.Size = new System.Drawing.Size(214, 21);
            this.serialNumberComboBox.TabIndex = 203;
            this.serialNumberComboBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Port";
            this.serialNumberComboBox.DropDown += new System.EventHandler(this.SerialNumberComboBoxDropDown);
            // 
            // comPortLabel
            // 
            this.comPortLabel.Location = new System.Drawing.Point(2, 29);
            this.comPortLabel.Name = "comPortLabel";
            this.comPortLabel.Size = new System.Drawing.Size(72, 44);
            this.comPortLabel.TabIndex = 202;
            this.comPortLabel.Text = "Serial number and / or description";
            // 
            // rowsCountNumericUpDown
            // 
            this.rowsCountNumericUpDown.Location = new System.Drawing.Point(92, 106);
            this.rowsCountNumericUpDown.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.rowsCountNumericUpDown.Name = "rowsCountNumericUpDown";
            this.rowsCountNumericUpDown.Size = new System.Drawing.Size(120, 20);
            this.rowsCountNumericUpDown.TabIndex = 256;
            this.rowsCountNumericUpDown.Tag = "Value:USBHub8GlobalOptions.USBHub8LineOptions%.RowsCount";
            this.rowsCountNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // rowsCountLabel
            // 
            this.rowsCountLabel.AutoSize = true;
            this.rowsCountLabel.Location = new System.Drawing.Point(2, 108);
            this.rowsCountLabel.Name = "rowsCountLabel";
            this.rowsCountLabel.Size = new System.Drawing.Size(84, 13);
            this.rowsCountLabel.TabIndex = 255;
            this.rowsCountLabel.Text = "Number of rows:";
            // 
            // commentLabel
            // 
            this.commentLabel.AutoSize = true;
            this.commentLabel.Location = new System.Drawing.Point(89, 142);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(51, 13);
            this.commentLabel.TabIndex = 274;
            this.commentLabel.Text = "Comment";
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(4, 142);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(26, 13);
            this.portLabel.TabIndex = 273;
            this.portLabel.Text = "Port";
            // 
            // port0Label
            // 
            this.port0Label.AutoSize = true;
            this.port0Label.Location = new System.Drawing.Point(4, 169);
            this.port0Label.Name = "port0Label";
            this.port0Label.Size = new System.Drawing.Size(35, 13);
            this.port0Label.TabIndex = 257;
            this.port0Label.Text = "Port 0";
            // 
            // port0TextBox
            // 
            this.port0TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.port0TextBox.Location = new System.Drawing.Point(92, 166);
            this.port0TextBox.Name = "port0TextBox";
            this.port0TextBox.Size = new System.Drawing.Size(214, 20);
            this.port0TextBox.TabIndex = 258;
            this.port0TextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Comment0";
            // 
            // port7Label
            // 
            this.port7Label.AutoSize = true;
            this.port7Label.Location = new System.Drawing.Point(4, 332);
            this.port7Label.Name = "port7Label";
            this.port7Label.Size = new System.Drawing.Size(35, 13);
            this.port7Label.TabIndex = 271;
            this.port7Label.Text = "Port 7";
            // 
            // port7TextBox
            // 
            this.port7TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.port7TextBox.Location = new System.Drawing.Point(92, 329);
            this.port7TextBox.Name = "port7TextBox";
            this.port7TextBox.Size = new System.Drawing.Size(214, 20);
            this.port7TextBox.TabIndex = 272;
            this.port7TextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Comment7";
            // 
            // port6Label
            // 
            this.port6Label.AutoSize = true;
            this.port6Label.Location = new System.Drawing.Point(4, 309);
            this.port6Label.Name = "port6Label";
            this.port6Label.Size = new System.Drawing.Size(35, 13);
            this.port6Label.TabIndex = 269;
            this.port6Label.Text = "Port 6";
            // 
            // port6TextBox
            // 
            this.port6TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.port6TextBox.Location = new System.Drawing.Point(92, 306);
            this.port6TextBox.Name = "port6TextBox";
            this.port6TextBox.Size = new System.Drawing.Size(214, 20);
            this.port6TextBox.TabIndex = 270;
            this.port6TextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Comment6";
            // 
            // port5Label
            // 
            this.port5Label.AutoSize = true;
            this.port5Label.Location = new System.Drawing.Point(4, 286);
            this.port5Label.Name = "port5Label";
            this.port5Label.Size = new System.Drawing.Size(35, 13);
            this.port5Label.TabIndex = 267;
            this.port5Label.Text = "Port 5";
            // 
            // port5TextBox
            // 
            this.port5TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.port5TextBox.Location = new System.Drawing.Point(92, 283);
            this.port5TextBox.Name = "port5TextBox";
            this.port5TextBox.Size = new System.Drawing.Size(214, 20);
            this.port5TextBox.TabIndex = 268;
            this.port5TextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Comment5";
            // 
            // port4Label
            // 
            this.port4Label.AutoSize = true;
            this.port4Label.Location = new System.Drawing.Point(4, 264);
            this.port4Label.Name = "port4Label";
            this.port4Label.Size = new System.Drawing.Size(35, 13);
            this.port4Label.TabIndex = 265;
            this.port4Label.Text = "Port 4";
            // 
            // port4TextBox
            // 
            this.port4TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.port4TextBox.Location = new System.Drawing.Point(92, 261);
            this.port4TextBox.Name = "port4TextBox";
            this.port4TextBox.Size = new System.Drawing.Size(214, 20);
            this.port4TextBox.TabIndex = 266;
            this.port4TextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Comment4";
            // 
            // port3Label
            // 
            this.port3Label.AutoSize = true;
            this.port3Label.Location = new System.Drawing.Point(4, 238);
            this.port3Label.Name = "port3Label";
            this.port3Label.Size = new System.Drawing.Size(35, 13);
            this.port3Label.TabIndex = 263;
            this.port3Label.Text = "Port 3";
            // 
            // port3TextBox
            // 
            this.port3TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.port3TextBox.Location = new System.Drawing.Point(92, 235);
            this.port3TextBox.Name = "port3TextBox";
            this.port3TextBox.Size = new System.Drawing.Size(214, 20);
            this.port3TextBox.TabIndex = 264;
            this.port3TextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Comment3";
            // 
            // port2Label
            // 
            this.port2Label.AutoSize = true;
            this.port2Label.Location = new System.Drawing.Point(4, 215);
            this.port2Label.Name = "port2Label";
            this.port2Label.Size = new System.Drawing.Size(35, 13);
            this.port2Label.TabIndex = 261;
            this.port2Label.Text = "Port 2";
            // 
            // port2TextBox
            // 
            this.port2TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.port2TextBox.Location = new System.Drawing.Point(92, 212);
            this.port2TextBox.Name = "port2TextBox";
            this.port2TextBox.Size = new System.Drawing.Size(214, 20);
            this.port2TextBox.TabIndex = 262;
            this.port2TextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Comment2";
            // 
            // port1Label
            // 
            this.port1Label.AutoSize = true;
            this.port1Label.Location = new System.Drawing.Point(4, 192);
            this.port1Label.Name = "port1Label";
            this.port1Label.Size = new System.Drawing.Size(35, 13);
            this.port1Label.TabIndex = 259;
            this.port1Label.Text = "Port 1";
            // 
            // port1TextBox
            // 
            this.port1TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.port1TextBox.Location = new System.Drawing.Point(92, 189);
            this.port1TextBox.Name = "port1TextBox";
            this.port1TextBox.Size = new System.Drawing.Size(214, 20);
            this.port1TextBox.TabIndex = 260;
            this.port1TextBox.Tag = "Text:USBHub8GlobalOptions.USBHub8LineOptions%.Comment1";
            // 
            // autoOpenCheckBox
            // 
            this.autoOpenCheckBox.AllowedTestMode = LORREVEX.Framework.Options.TestMode.None;
            this.autoOpenCheckBox.AllowedUserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
            this.autoOpenCheckBox.AutoSize = true;
            this.autoOpenCheckBox.DoubleValue = 0D;
            this.autoOpenCheckBox.Location = new System.Drawing.Point(92, 79);
            this.autoOpenCheckBox.Name = "autoOpenCheckBox";
            this.autoOpenCheckBox.Persistent = false;
            this.autoOpenCheckBox.SetEvent = null;
            this.autoOpenCheckBox.SetString = null;
            this.autoOpenCheckBox.SetValue = null;
            this.autoOpenCheckBox.Size = new System.Drawing.Size(75, 17);
            this.autoOpenCheckBox.StringValue = null;
            this.autoOpenCheckBox.TabIndex = 275;
            this.autoOpenCheckBox.Tag = "Checked:USBHub8GlobalOptions.USBHub8LineOptions%.AutoOpen";
            this.autoOpenCheckBox.TestMode = LORREVEX.Framework.Options.TestMode.None;
            this.autoOpenCheckBox.Text = "Auto open";
            this.autoOpenCheckBox.UserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
            this.autoOpenCheckBox.UseVisualStyleBackColor = true;
            // 
            // USBHub8OptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.autoOpenCheckBox);
            this.Controls.Add(this.commentLabel);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.port0Label);
            this.Controls.Add(this.port0TextBox);
            this.Controls.Add(this.port7Label);
            this.Controls.Add(this.port7TextBox);
            this.Controls.Add(this.port6Label);
            this.Controls.Add(this.port6TextBox);
            this.Controls.Add(this.port5Label);
            this.Controls.Add(this.port5TextBox);
            this.Controls.Add(this.port4Label);
            this.Controls.Add(this.port4TextBox);
            this.Controls.Add(this.port3Label);
            this.Controls.Add(this.port3TextBox);
            this.Controls.Add(this.port2Label);
            this.Controls.Add(this.port2TextBox);
            this.Controls.Add(this.port1Label);
            this.Controls.Add(this.port1TextBox);
            this.Controls.Add(this.rowsCountNumericUpDown);
            this.Controls.Add(this.rowsCountLabel);
            this.Controls.Add(this.serialNumberComboBox);
            this.Controls.Add(this.comPortLabel);
            this.Controls.Add(this.activeCheckBox);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.titleTextBox);
            this.Hint = "Setup title and serial number";
            this.InstanceNameDataSource = "USBHub8GlobalOptions.USBHub8LineOptions%.CardName";
            this.Name = "USBHub8OptionsControl";
            this.Nodes = new string[0];
            this.Size = new System.Drawing.Size(315, 358);
            this.Title = "USBHub8";
            ((System.ComponentModel.ISupportInitialize)(this.rowsCountNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void TitleTextBoxTextChanged(object sender, EventArgs e)
        {
            SetTreeNodeTitle();
        }

        /// <summary>
        /// Chooses the label for this page's tree node.
        /// </summary>
        private void SetTreeNodeTitle()
        {
            String title = titleTextBox.Text;
            // An empty title falls back to the instance name, so the node never shows a blank
            // label. For example, clearing "Hub A" shows InstanceName.
            TreeNode.Text = (title != String.Empty) ? title : InstanceName;
        }
        #endregion Private Methods

        private void SerialNumberComboBoxDropDown(object sender, EventArgs e)
        {
            try
            {
                // Clearing first keeps repeated openings from listing each device twice.
                serialNumberComboBox.Items.Clear();
                // Only devices whose strings match this pattern are offered.
                serialNumberComboBox.Items.AddRange(FtdiHardware.GetDeviceListAsStrings("B\\.445\\..*USB.*HUB.*8.*"));
            }
            catch (Exception ex)
            {
                // The exception is dropped, so after a failed lookup the list stays empty.
                ex.ToString();
            }
        }
    }
}
