using System;
using System.Windows.Forms;
using LORREVEX.Framework;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Options;
using LORREVEX.Framework.Communication;
using LORREVEX.Framework.Logger;
using LORREVEX.PluginInterfaces;

namespace LORREVEX.Forms
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public class USBHub8MainForm : MainForm
    {
        private MenuStrip subMenuStrip;
        private ToolStripMenuItem windowsToolStripMenuItem;

        #region Windows Forms Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // ReSharper disable NotAccessedField.Local
                    components.Dispose();
                    // ReSharper restore NotAccessedField.Local
                }
            }

            base.Dispose(disposing);
        }

        #region InitializeComponent
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.subMenuStrip = new System.Windows.Forms.MenuStrip();
            this.windowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.subMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // subMenuStrip
            // 
            this.subMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.windowsToolStripMenuItem});
            this.subMenuStrip.Location = new System.Drawing.Point(0, 24);
            this.subMenuStrip.Name = "subMenuStrip";
            this.subMenuStrip.Size = new System.Drawing.Size(280, 24);
            this.subMenuStrip.TabIndex = 5;
            this.subMenuStrip.Text = "menuStrip1";
            // 
            // windowsToolStripMenuItem
            // 
            this.windowsToolStripMenuItem.Name = "windowsToolStripMenuItem";
            this.windowsToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.windowsToolStripMenuItem.Text = "View";
            // 
            // USBHub8MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(280, 286);
            this.Controls.Add(this.subMenuStrip);
            this.Name = "USBHub8MainForm";
            this.Controls.SetChildIndex(this.subMenuStrip, 0);
            this.subMenuStrip.ResumeLayout(false);
            this.subMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion InitializeComponent
        #endregion Windows Forms Designer generated code

        #region External Construction
        /// <summary>
        /// Initializes a new instance of <see cref="USBHub8MainForm"/>
        /// </summary>
        public USBHub8MainForm()
        {
            InitializeComponent();
            MergeMainMenus(subMenuStrip);
        }


        /// <summary>
        /// Initializes a new instance of <see cref="USBHub8MainForm"/>
        /// </summary>
        /// <param name="program">program reference</param>
        public USBHub8MainForm(Framework.Program program)
            : base(program)
        {
            InitializeComponent();
            MergeMainMenus(subMenuStrip);
        }
        #endregion External Construction

        protected override void InitializeForms()
        {
            // Throws InvalidCastException if Options is not USBHub8OptionsData.
            var usbHub8OptionsData = (LORREVEX.Options.USBHub8OptionsData)Options;
            Init(usbHub8OptionsData);
        }

        private void Init(LORREVEX.Options.USBHub8OptionsData usbHub8OptionsData)
        {
            // One Communication per configured hub; that hub's status, multiplexer and config
            // views all share it.
            int count = usbHub8OptionsData.USBHub8GlobalOptions.Count;
            var usbHub8USBStatus = new USBHub8USBStatus[count];
            var usbHub8Mux = new USBHub8Mux[count];
            var usbHub8Config = new Config[count];
            var communicators = new Communication[count];
            // Cleared so that running InitializeForms again does not duplicate the hub submenus.
            windowsToolStripMenuItem.DropDownItems.Clear();

            for (int i = 0; i < count; i++)
            {
                USBHub8LineOptions usbHub8LineOptions = usbHub8OptionsData.USBHub8GlobalOptions.USBHub8LineOptions[i];
                // Serial settings are forced on every start and overwrite whatever the stored
                // options held: 19200 baud, 500 ms timeouts, carriage return as terminator.
                usbHub8LineOptions.Baudrate = "19200";
                usbHub8LineOptions.ReadTimeout = 500;
                usbHub8LineOptions.WriteTimeout = 500;
                usbHub8LineOptions.EndOfString = "\r";

                communicators[i] = new Communication(Logger, Trace, @"USBHub", usbHub8LineOptions, i);
                usbHub8USBStatus[i] = new USBHub8USBStatus(Logger, Trace, usbHub8LineOptions.DefaultName + @"USBStatus", usbHub8LineOptions.CardName + @" usb status", communicators[i],usbHub8LineOptions);
                usbHub8Mux[i] = new USBHub8Mux(Logger, Trace, usbHub8LineOptions.DefaultName + @"Multiplexer", usbHub8LineOptions.CardName + @" multiplexer", communicators[i], usbHub8LineOptions);
                usbHub8Config[i] = new Config(Logger, Trace, usbHub8LineOptions.DefaultName + @"Config", usbHub8LineOptions.CardName + @" config", communicators[i], usbHub8LineOptions);

                // The submenu caption falls back to DefaultName when CardName is empty.
                var windowsMenuItem = (ToolStripMenuItem)windowsToolStripMenuItem.DropDownItems.Add(usbHub8LineOptions.CardName != string.Empty ? usbHub8LineOptions.CardName : usbHub8LineOptions.DefaultName);
                // The call order fixes the submenu order: status, multiplexer, communication,
                // separator, config.
                AddDockForm(usbHub8USBStatus[i], windowsMenuItem.DropDownItems.Add(string.Empty));
                AddDockForm(usbHub8Mux[i], windowsMenuItem.DropDownItems.Add(string.Empty));
                AddDockForm(communicators[i], windowsMenuItem.DropDownItems.Add(string.Empty));
                // A "-" text makes the collection add a separator instead of a menu item.
                windowsMenuItem.DropDownItems.Add(@"-");
                AddDockForm(usbHub8Config[i], windowsMenuItem.DropDownItems.Add(string.Empty));

                windowsMenuItem.DropDownItems.Add(@"-");
                var lockSbBtnCmd = (ToolStripMenuItem)windowsMenuItem.DropDownItems.Add("Lock standby button");
                lockSbBtnCmd.Click+=LockStandByButtonToolStripMenuItemOnClick;
                // Tag carries this hub's communicator, so the one shared click handler writes to
                // the right hub.
                lockSbBtnCmd.Tag=communicators[i];

                var unlockSbBtnCmd = (ToolStripMenuItem)windowsMenuItem.DropDownItems.Add("Unlock standby button");
                unlockSbBtnCmd.Click += UnlockStandByButtonToolStripMenuItemOnClick;
                unlockSbBtnCmd.Tag = communicators[i];
            }
        }

        /// <summary>
        /// Sends "STS" to the hub in the menu item's Tag; any reply but "ok" is only logged, the
        /// operator sees no message.
        /// </summary>
        private void LockStandByButtonToolStripMenuItemOnClick(object sender, EventArgs e)
        {
            try
            {
                var toolStripMenuItem = (ToolStripMenuItem)sender;
                var communicator = (Communication)toolStripMenuItem.Tag;

                string cmd = "STS";
                string reply = communicator.PortWrite(TraceLevel.Normal, String.Empty, cmd, "Lock standby button", 0, String.Empty);
                if (reply != @"ok")
                {
                    throw new Exception("Invalid set standby lock mode response: " + reply);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends "STR"; the reply is handled like the lock command.
        /// </summary>
        private void UnlockStandByButtonToolStripMenuItemOnClick(object sender, EventArgs e)
        {
            try
            {
                var toolStripMenuItem = (ToolStripMenuItem)sender;
                var communicator = (Communication)toolStripMenuItem.Tag;

                string cmd = "STR";
                string reply = communicator.PortWrite(TraceLevel.Normal, String.Empty, cmd, "Unlock standby button", 0, String.Empty);
                if (reply != @"ok")
                {
                    throw new Exception("Invalid set standby lock mode response: " + reply);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }
    }
}
