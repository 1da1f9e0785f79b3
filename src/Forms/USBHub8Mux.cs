/*
 * Shows and drives an eight-port USB multiplexer as eight output toggles, one per port, in a
 * resizable table. A user toggle or a SetUSBPort call records the port's new state in the
 * control's Tag. It then refreshes the other seven ports from the hardware and writes all eight
 * states as one bitmask command. A timer, the form becoming visible and every user write on the
 * shared Communication object reread the port states; the reader depends on the hub's device type,
 * and only the USB3 reader reports overload. The context menu toggles the index and comment
 * columns and stores the choice back into the line options.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Logger;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;
using LORREVEX.Options;
using LORREVEX.Properties;

namespace LORREVEX.Forms
{
    public class USBHub8Mux : DockForm
    {
        LORREVEXTablePanel lorrevexTablePanel;
        ContextMenuStrip contextMenuStrip;
        ToolStripMenuItem indexVisibleToolStripMenuItem;
        ToolStripMenuItem commentVisibleToolStripMenuItem;
        /// <summary>
        /// Polling timer: the designer starts it at 3000 ms, and later intervals depend on the
        /// outcome: 1000 ms after a good cyclic read, 10000 ms after a failed one and 2000 ms after
        /// a port write.
        /// </summary>
        Timer timer;

        readonly Communication communication;
        readonly USBHub8LineOptions usbHub8LineOptions;

        /// <summary>
        /// Eight toggles, element i for port i+1; each Tag caches that port's USBMuxStatus, which
        /// GetUSBPort returns when asked for the stored value.
        /// </summary>
        readonly DigitalIoControlEx[] digitalIoControls;

        /// <summary>
        /// Disposing the container also disposes the context menu and the timer created with it, so
        /// no tick arrives after the form is gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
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
            // USBHub8Mux
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(540, 421);
            this.Controls.Add(this.lorrevexTablePanel);
            this.Name = "USBHub8Mux";
            this.VisibleChanged += new System.EventHandler(this.USBHub8MuxVisibleChanged);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        IContainer components = null;

        /// <summary>
        /// Builds only the layout; communication, options and the control array stay unassigned.
        /// </summary>
        public USBHub8Mux()
        {
            InitializeComponent();
        }

        public USBHub8Mux(Logger logger, Trace trace, string persist, string title,
           Communication communication, USBHub8LineOptions usbHub8LineOptions) :
           base(logger, trace, persist, title)
        {
            this.communication = communication;
            this.usbHub8LineOptions = usbHub8LineOptions;
            // Registers this form with the shared Communication and refreshes the port states
            // after every user write it reports.
            this.communication.SetUSBHub8Mux(this);
            communication.OnUserWrite += CommunicationOnOnUserWrite;

            // inicialization of components
            InitializeComponent();

            // Built after InitializeComponent because the table panel and menu items exist only
            // from then on. Every toggle starts as an output switched off, with Off in its Tag and
            // the mode and attribute columns hidden.
            digitalIoControls = new DigitalIoControlEx[8];

            for (int i = 0; i < digitalIoControls.Length; i++)
            {
                DigitalIoControlEx digitalIoControl = new DigitalIoControlEx();
                // Index is 1-based and OnStateChanged subtracts one to find the array slot, so the
                // two must stay in step.
                digitalIoControl.Index = i + 1;
                digitalIoControl.Output = true;
                digitalIoControl.OutputState = false;
                digitalIoControl.ModeVisible = false;
                digitalIoControl.AttributeVisible = false;
                digitalIoControl.OutputOnImage = Resources.yellow_on_16;
                digitalIoControl.OutputOffImage = Resources.white_on_16;
                digitalIoControl.Tag = USBMuxStatus.Off;
                digitalIoControl.StateChanged += OnStateChanged;

                digitalIoControls[i] = digitalIoControl;

                lorrevexTablePanel.Controls.Add(digitalIoControls[i]);
            }

            digitalIoControls[0].Comment = usbHub8LineOptions.Comment0;
            digitalIoControls[1].Comment = usbHub8LineOptions.Comment1;
            digitalIoControls[2].Comment = usbHub8LineOptions.Comment2;
            digitalIoControls[3].Comment = usbHub8LineOptions.Comment3;
            digitalIoControls[4].Comment = usbHub8LineOptions.Comment4;
            digitalIoControls[5].Comment = usbHub8LineOptions.Comment5;
            digitalIoControls[6].Comment = usbHub8LineOptions.Comment6;
            digitalIoControls[7].Comment = usbHub8LineOptions.Comment7;

            // Sizable follows the comment-visible option here and in the comment menu handler. The
            // designer checks both menu items, so assigning false below raises their
            // CheckStateChanged handlers, which apply the hidden column to every toggle; assigning
            // true changes nothing.
            lorrevexTablePanel.Sizable = usbHub8LineOptions.MultiplexerCommentVisible;
            lorrevexTablePanel.RowsCount = usbHub8LineOptions.RowsCount;
            indexVisibleToolStripMenuItem.Checked = usbHub8LineOptions.MultiplexerIndexVisible;
            commentVisibleToolStripMenuItem.Checked = usbHub8LineOptions.MultiplexerCommentVisible;
        }

        /// <summary>
        /// Refreshes all eight ports at cyclic trace level, so the toggles match the hardware after
        /// each write Communication reports.
        /// </summary>
        void CommunicationOnOnUserWrite(object sender, EventArgs e)
        {
            UpdateStatusAction(TraceLevel.Cyclic);
        }

        void OnStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Converts the 1-based Index to the array slot; for example, the toggle labelled 3
                // is slot 2 and bit 2 of the mask.
                int i = ((DigitalIoControlEx)sender).Index - 1;
                digitalIoControls[i].Tag = digitalIoControls[i].OutputState ? USBMuxStatus.On : USBMuxStatus.Off;
                // Errors from the hardware exchange are logged here and not rethrown, so after a
                // failed write the toggle and Tag still show the requested state.
                IOAction(i);
            }
            catch (Exception exc)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, exc);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing unless communication is active. The refresh skips indexToIgnore, so the
        /// port just changed keeps its new state while the other seven take the hardware's. The
        /// mask then sets bit i for each switched-on toggle: ports 1 and 3 on give 0x05, sent as
        /// "M05".
        /// </summary>
        void IOAction(int indexToIgnore)
        {
            if (communication.IsActive())
            {
                // The timer is stopped for the exchange and restarted at 2000 ms in the finally
                // block, whether or not the write succeeded.
                timer.Stop();
                try
                {
                    UpdateStatusAction(TraceLevel.Normal, indexToIgnore);

                    int muxPorts = 0;
                    // set port
                    for (int i = 0; i < 8; i++)
                    {
                        int mask = 1 << i;
                        if (digitalIoControls[i].OutputState)
                        {
                            muxPorts |= mask;
                        }
                    }

                    communication.Clear();
                    string response = communication.PortWrite(
                        TraceLevel.Normal, "", "M" + muxPorts.ToString("X2"),
                        "Set mux", 0, "");
                    // Any reply other than exactly "ok" is thrown to the caller, after the finally
                    // block has restarted the timer.
                    if (response != "ok")
                    {
                        throw new Exception("Invalid set port response: " + response);
                    }
                }
                finally
                {
                    timer.Interval = 2000;
                    timer.Start();
                }
            }
        }

        /// <summary>
        /// Applies the checked state to every toggle's index column, stores it in the line options
        /// and lets the panel lay out the controls again.
        /// </summary>
        void IndexVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (DigitalIoControlEx control in digitalIoControls)
                {
                    control.IndexVisible = indexVisibleToolStripMenuItem.Checked;
                }

                usbHub8LineOptions.MultiplexerIndexVisible =
                    indexVisibleToolStripMenuItem.Checked;
                lorrevexTablePanel.AdjustControls();
            }
            catch (Exception exc)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, exc);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
            }
        }

        void CommentVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (DigitalIoControlEx control in digitalIoControls)
               {
                    control.CommentVisible = commentVisibleToolStripMenuItem.Checked;
                }

                usbHub8LineOptions.MultiplexerCommentVisible =
                    commentVisibleToolStripMenuItem.Checked;
                lorrevexTablePanel.AdjustControls();
                // Panel resizing is allowed only while comments are shown.
                lorrevexTablePanel.Sizable = commentVisibleToolStripMenuItem.Checked;
            }
            catch (Exception exc)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, exc);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
            }
        }

        void TimerTick(object sender, EventArgs e)
        {
            try
            {
                CyclicUpdateStatusAction();
            }
            catch (Exception exc)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, exc);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
            }
        }

        /// <summary>
        /// Polls only when communication is active and open and the form is visible; otherwise the
        /// timer keeps its current interval and the next tick checks again. A good read sets 1000
        /// ms; a failure sets 10000 ms before rethrowing to the caller, which logs it.
        /// </summary>
        void CyclicUpdateStatusAction()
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
                            timer.Interval = 10000;
                            timer.Start();
                            throw;
                        }
                    }
                }
            }
        }

        void UpdateStatusAction(TraceLevel traceLevel)
        {
            // -1 matches no slot, so all eight ports are refreshed.
            UpdateStatusAction(traceLevel, -1);
        }

        void UpdateStatusAction(TraceLevel traceLevel, int indexToIgnore)
        {
            // Chooses the reader by device type; for any other type no case matches and the
            // toggles are left unchanged.
            switch (communication.USBHubDeviceType)
            {
                case USBHubDeviceType.USB2:
                    UpdateStatusAction2(traceLevel, indexToIgnore);
                    break;
                case USBHubDeviceType.USB3:
                    UpdateStatusAction3(traceLevel, indexToIgnore);
                    break;
            }
        }

        void UpdateStatusAction2(TraceLevel traceLevel, int indexToIgnore)
        {
            communication.Clear();

            // read mux port
            string response = communication.PortWrite(
                traceLevel, "", "RM", "Read mux", 0, "");

            // The reply is parsed as hexadecimal, with bit i for port i+1, and a reply that is not
            // hex throws. For example, "05" sets ports 1 and 3 on and the rest off.
            int muxPorts = Convert.ToInt32(response, 16);

            for (int i = 0; i < 8; i++)
            {
                if (i == indexToIgnore)
                    continue;
                int mask = 1 << i;

                // read port status
                bool status = (muxPorts & mask) == mask;

                // write values
                DigitalIoControlEx control = digitalIoControls[i];
                control.OutputState = status;
                control.Tag = status ? USBMuxStatus.On : USBMuxStatus.Off;
            }
        }

        /// <summary>
        /// Reads both bitmasks, port states and then overload flags, before touching any toggle, so
        /// a failed second read leaves every toggle as it was.
        /// </summary>
        void UpdateStatusAction3(TraceLevel traceLevel, int indexToIgnore)
        {
            communication.Clear();

            // read mux (aim) port
            string response = communication.PortWrite(
                traceLevel, "", "RM", "Read mux (aim state)", 0, "");

            int muxPorts = Convert.ToInt32(response, 16);

            // read mux overload port
            response = communication.PortWrite(
                traceLevel, "", "RMO", "Read mux (overload state)", 0, "");

            int overload = Convert.ToInt32(response, 16);

            for (int i = 0; i < 8; i++)
            {
                if (i == indexToIgnore)
                    continue;

                USBMuxStatus muxStatus = USBMuxStatus.Off;

                int mask = 1 << i;

                // read port status
                if ((muxPorts & mask) == mask)
                    muxStatus = USBMuxStatus.On;

                // Overload is tested after On, so it wins: with states 0x03 and overload 0x02,
                // port 1 is On and port 2 is Overload.
                if ((overload & mask) == mask)
                    muxStatus = USBMuxStatus.Overload;

                // write values
                DigitalIoControlEx control = digitalIoControls[i];
                control.Tag = muxStatus;
                // On and Overload both show the toggle as on, told apart by the yellow or red
                // on-image; Off restores the yellow image so a cleared overload stops showing red.
                switch (muxStatus)
                {
                    case USBMuxStatus.On:
                        control.OutputState = true;
                        control.OutputOnImage = Resources.yellow_on_16;
                        break;
                    case USBMuxStatus.Overload:
                        control.OutputState = true;
                        control.OutputOnImage = Resources.red_on_16;
                        break;
                    default:
                        control.OutputState = false;
                        control.OutputOnImage = Resources.yellow_on_16;
                        break;
                }
            }
        }

        /// <summary>
        /// Polls at once when visibility changes, so a form just shown is filled without waiting
        /// for a tick; when it is hidden the Visible check makes this do nothing.
        /// </summary>
        void USBHub8MuxVisibleChanged(object sender, EventArgs e)
        {
            try
            {
                CyclicUpdateStatusAction();
            }
            catch (Exception exc)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, exc);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
            }
        }

        /// <summary>
        /// Switches slot i (0-based, unlike the 1-based Index) and sends the whole mask. Errors
        /// from IOAction reach the caller because nothing catches them here.
        /// </summary>
        internal void SetUSBPort(int i, bool on)
        {
            digitalIoControls[i].OutputState = on;
            digitalIoControls[i].Tag = on ? USBMuxStatus.On : USBMuxStatus.Off;
            IOAction(i);
        }

        /// <summary>
        /// With stored false the ports are read from the hardware first and any read error reaches
        /// the caller; with stored true the cached Tag is returned without any exchange.
        /// </summary>
        internal USBMuxStatus GetUSBPort(int index, bool stored)
        {
            if (!stored)
            {
                UpdateStatusAction(TraceLevel.Normal);
            }
            return (USBMuxStatus)digitalIoControls[index].Tag;
        }

        /// <summary>
        /// Off is the default; only the USB3 reader sets Overload.
        /// </summary>
        internal enum USBMuxStatus
        {
            Off,
            On,
            Overload
        }
    }
}
