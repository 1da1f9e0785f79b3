using System;
using System.ComponentModel;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Logger;
using LORREVEX.Options;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;
using LORREVEX.Properties;
using EventHandler=System.EventHandler;
using Trace=LORREVEX.Framework.Forms.Trace;

namespace LORREVEX.Forms
{
    /// <summary>
    /// Dock view of one hub's eight ports: shows target, actual power and connection per port and
    /// lets the operator switch them.
    /// </summary>
    public class USBHub8USBStatus : DockForm
    {
        /// <summary>
        /// Flags built from three hub reads: On is the requested target, IsOn the actual power,
        /// Connected a device present.
        /// </summary>
        [Flags]
        public enum PortStatus
        {
            // ReSharper disable UnusedMember.Global
            Off = 0x00,
            On = 0x01,
            IsOn = 0x02,
            Connected = 0x04
            // ReSharper restore UnusedMember.Global
        }

        #region Private member attributes

        private LORREVEXTablePanel lorrevexTablePanel;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem indexVisibleToolStripMenuItem;
        private ToolStripMenuItem commentVisibleToolStripMenuItem;
        private Timer timer;

        private readonly Communication communication;
        private readonly USBHub8LineOptions usbHub8LineOptions;
        private readonly DigitalIoControlEx[] digitalIoControls;

        #endregion Private member attributes

        #region Windows Forms Designer generated code

        private IContainer components=null;

        // ReSharper disable UnusedMember.Global
        public USBHub8USBStatus()
            // ReSharper restore UnusedMember.Global
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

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
            // USBHub8USBStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(540, 421);
            this.Controls.Add(this.lorrevexTablePanel);
            this.Name = "USBHub8USBStatus";
            this.VisibleChanged += new System.EventHandler(this.USBHub8ViewVisibleChanged);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Windows Forms Designer generated code

        #region External Construction
        /// <summary>
        /// Initializes a new instance of <see cref="USBHub8USBStatus"/>
        /// </summary>
        public USBHub8USBStatus(Framework.Logger.Logger logger, Trace trace, string persist, string title,Communication communication,USBHub8LineOptions usbHub8LineOptions)
            : base(logger, trace, persist, title)
        {
            this.communication = communication;
            this.usbHub8LineOptions = usbHub8LineOptions;

            this.communication.SetUSBHub8View(this);

            communication.OnUserWrite += CommunicationOnUserWrite;

            InitializeComponent();

            // One control per hub port; the array index equals the bit position in every port
            // mask.
            digitalIoControls=new DigitalIoControlEx[8];
            for (int i=0;i<digitalIoControls.Length;i++)
            {
                // Tag must always hold a PortStatus, because GetPortStatus casts it back
                // unchecked.
                digitalIoControls[i]=new DigitalIoControlEx
                                         {
                                             Index=i,
                                             Output=true,
                                             OutputState=false,
                                             ModeVisible=false,
                                             AttributeVisible=false,
                                             OutputOnImage=Resources.green_off_16,
                                             OutputOffImage=Resources.white_on_16,
                                             Tag = PortStatus.Off
                                         };
                digitalIoControls[i].StateChanged+=OnStateChanged;
                lorrevexTablePanel.Controls.Add(digitalIoControls[i]);
            }

            digitalIoControls[0].Comment=usbHub8LineOptions.Comment0;
            digitalIoControls[1].Comment=usbHub8LineOptions.Comment1;
            digitalIoControls[2].Comment=usbHub8LineOptions.Comment2;
            digitalIoControls[3].Comment=usbHub8LineOptions.Comment3;
            digitalIoControls[4].Comment=usbHub8LineOptions.Comment4;
            digitalIoControls[5].Comment=usbHub8LineOptions.Comment5;
            digitalIoControls[6].Comment=usbHub8LineOptions.Comment6;
            digitalIoControls[7].Comment=usbHub8LineOptions.Comment7;

            lorrevexTablePanel.Sizable = usbHub8LineOptions.MultiplexerCommentVisible;
            lorrevexTablePanel.RowsCount = usbHub8LineOptions.RowsCount;

            // Checked starts true from the designer, so CheckStateChanged fires here only for a
            // false option, and only then do the handlers apply visibility.
            indexVisibleToolStripMenuItem.Checked=usbHub8LineOptions.USBStatusIndexVisible;
            commentVisibleToolStripMenuItem.Checked = usbHub8LineOptions.USBStatusCommentVisible;
        }
        #endregion External Construction


        #region Events
        private void CommunicationOnUserWrite(object sender, EventArgs e)
        {
            UpdateStatusAction(TraceLevel.Cyclic);
        }

        /// <summary>
        /// Operator toggled a port. Tag and image show only the request until the next hub read
        /// confirms the real state.
        /// </summary>
        private void OnStateChanged(object sender, EventArgs e)
        {
            try
            {
                int index = ((DigitalIoControlEx) sender).Index;
                digitalIoControls[index].Tag=(digitalIoControls[index].OutputState?PortStatus.On:PortStatus.Off);
                digitalIoControls[index].OutputOnImage=Resources.green_off_16;
                // The index is passed so the refresh inside IOAction does not overwrite the
                // control the operator just changed.
                IOAction(index);
            }
            catch(Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends the full 8-bit target mask. Restarting the timer puts the next cyclic poll one
        /// second after this write. Does nothing while communication is inactive.
        /// </summary>
        private void IOAction(int indexToIgnore)
        {
            if (communication.IsActive())
            {
                timer.Stop();

                try
                {
                    // The other seven ports are refreshed from the hub first, so the mask carries
                    // the hub's current targets for them rather than older screen state.
                    UpdateStatusAction(TraceLevel.Normal,indexToIgnore);
                    int port = 0;
                    //Determine aim port state
                    for (int i = 0; i < 8; i++)
                    {
                        // Example: ports 0 and 3 on gives 1 + 8 = 9, sent as "P09"; all ports on
                        // gives 255, "PFF".
                        int portMask = 1 << i;
                        if (digitalIoControls[i].OutputState)
                        {
                            port += portMask;
                        }
                    }

                    communication.Clear();
                    string reply = communication.PortWrite(TraceLevel.Normal, String.Empty, "P" + port.ToString("X2"), "Set ports", 0, String.Empty);
                    // The exception reaches the caller; OnStateChanged logs it, SetPort and
                    // SetPort's caller do not catch it.
                    if (reply != "ok")
                    {
                        throw new Exception("Invalid set port response: " + reply);
                    }
                }
                finally
                {
                    // The timer is restarted even after a failed write, so polling resumes.
                    timer.Interval = 1000;
                    timer.Start();
                }
            }
        }

        private void IndexVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (DigitalIoControlEx digitalIoControl in digitalIoControls)
                {
                    digitalIoControl.IndexVisible = indexVisibleToolStripMenuItem.Checked;
                }
                usbHub8LineOptions.USBStatusIndexVisible = indexVisibleToolStripMenuItem.Checked;
                lorrevexTablePanel.AdjustControls();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }
        
        private void CommentVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (DigitalIoControlEx digitalIoControl in digitalIoControls)
                {
                    digitalIoControl.CommentVisible = commentVisibleToolStripMenuItem.Checked;
                }
                usbHub8LineOptions.USBStatusCommentVisible = commentVisibleToolStripMenuItem.Checked;
                lorrevexTablePanel.AdjustControls();
                lorrevexTablePanel.Sizable = commentVisibleToolStripMenuItem.Checked;
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        #endregion Events

        #region Methods
        private void UpdateStatusAction(LORREVEX.Framework.Options.TraceLevel traceLevel)
        {
            // -1 matches no port, so all eight controls are updated.
            UpdateStatusAction(traceLevel,-1);
        }

        /// <summary>
        /// Reads three hex bit masks: target (RP), actual power (RPP) and connection (RAA). A reply
        /// that is not hex makes Convert throw before any control is changed.
        /// </summary>
        private void UpdateStatusAction(LORREVEX.Framework.Options.TraceLevel traceLevel,int indexToIgnore)
        {
            communication.Clear();
            string reply = communication.PortWrite(traceLevel, String.Empty, "RP", "Read ports (aim state)", 0, String.Empty);
            int portAimState = Convert.ToInt32(reply, 16);

            reply = communication.PortWrite(traceLevel, String.Empty, "RPP", "Read ports (current state)", 0, String.Empty);
            int portState = Convert.ToInt32(reply, 16);

            reply = communication.PortWrite(traceLevel, String.Empty, "RAA", "Read status", 0, String.Empty);
            int status = Convert.ToInt32(reply, 16);
            
            for (int i = 0; i < 8; i++)
            {
                if (i != indexToIgnore)
                {
                    PortStatus portStatus = PortStatus.Off;

                    int portMask = 1 << i;
                    if ((portAimState & portMask) == portMask)
                    {
                        portStatus|=PortStatus.On;
                    }
                    if ((portState & portMask) == portMask)
                    {
                        portStatus|=PortStatus.IsOn;
                    }
                    if ((status & portMask) == portMask)
                    {
                        portStatus|= PortStatus.Connected;
                    }

                    DigitalIoControlEx digitalIoControl = digitalIoControls[i];
                    digitalIoControl.Tag = portStatus;
                    // Target on, not powered: yellow. Powered and connected: green on. Powered, no
                    // device: green off. Any state without On, including IsOn or Connected alone,
                    // falls to default and shows as off.
                    switch (portStatus)
                    {
                        case PortStatus.On:
                            digitalIoControl.OutputState = true;
                            digitalIoControl.OutputOnImage = Resources.yellow_on_16;
                            break;
                        case PortStatus.On | PortStatus.Connected:
                            digitalIoControl.OutputState = true;
                            digitalIoControl.OutputOnImage = Resources.yellow_on_16;
                            break;
                        case PortStatus.On | PortStatus.IsOn:
                            digitalIoControl.OutputState = true;
                            digitalIoControl.OutputOnImage = Resources.green_off_16;
                            break;
                        case PortStatus.On | PortStatus.IsOn | PortStatus.Connected:
                            digitalIoControl.OutputState = true;
                            digitalIoControl.OutputOnImage = Resources.green_on_16;
                            break;
                        default:
                            digitalIoControl.OutputState = false;
                            digitalIoControl.OutputOnImage = Resources.green_off_16;
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Polls only when communication is active, the port is open and the view is visible;
        /// otherwise the timer keeps ticking and nothing is read.
        /// </summary>
        private void CyclicUpdateStatusAction()
        {
            if (communication.IsActive())
            {
                if (communication.IsOpen())
                {
                    if (Visible)
                    {
                        timer.Stop();
                        try
                        {
                            UpdateStatusAction(TraceLevel.Cyclic);
                            timer.Interval = 1000;
                            timer.Start();
                        }
                        catch
                        {
                            // After a failed poll the hub is retried and logged every 10 s instead
                            // of every second; the rethrow lets the caller log it.
                            timer.Interval = 10000;
                            timer.Start();
                            throw;
                        }
                    }
                }
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            try
            {
                CyclicUpdateStatusAction();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        /// <summary>
        /// Becoming visible triggers an immediate poll; becoming hidden reads nothing, because
        /// Visible is false then.
        /// </summary>
        private void USBHub8ViewVisibleChanged(object sender, EventArgs e)
        {
            try
            {
                CyclicUpdateStatusAction();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        /// <summary>
        /// i must be 0 to 7, otherwise the array access throws. The write to the hub happens in
        /// IOAction and may throw to the caller.
        /// </summary>
        public void SetPort(int i, bool on)
        {
            if (on)
            {
                digitalIoControls[i].OutputState=true;
                if (!digitalIoControls[i].OutputState)
                {
                    digitalIoControls[i].OutputOnImage=Resources.green_off_16;
                }
                digitalIoControls[i].Tag=PortStatus.On;
            }
            else
            {
                digitalIoControls[i].OutputState=false;
                digitalIoControls[i].OutputOnImage=Resources.green_off_16;
                digitalIoControls[i].Tag=PortStatus.Off;
            }

            IOAction(i);
        }

        /// <summary>
        /// stored true returns the last known state without touching the hub; false reads the hub
        /// first and may throw on a bad reply.
        /// </summary>
        public PortStatus GetPortStatus(int index,bool stored)
        {
            if (!stored)
            {
                UpdateStatusAction(TraceLevel.Normal);
            }
            return (PortStatus) digitalIoControls[index].Tag;
        }

        #endregion Methods
    }
}
