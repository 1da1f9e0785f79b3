namespace LORREVEX.Forms
{
    using System;
    using Framework.Forms;
    using Framework.Logger;
    using Framework.Options;
    using Framework.Visualization;
    using Options;
    using Properties;

    /// <summary>
    /// Multiplexer setup.
    /// </summary>
    public partial class USBHub8Mux : DockForm
    {
        private readonly Communication communication;
        private readonly USBHub8LineOptions usbHub8LineOptions;
        private readonly DigitalIoControlEx[] digitalIoControls;

        public USBHub8Mux()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Registers itself with the communication form before building its controls, and refreshes
        /// its display after every user write through that form.
        /// </summary>
        public USBHub8Mux(Logger logger, Trace trace, string persist, string title,
                          Communication communication,
                          USBHub8LineOptions usbHub8LineOptions) : base(logger, trace, persist, title)
        {
            this.communication = communication;
            this.usbHub8LineOptions = usbHub8LineOptions;

            // register to set the reference to this form
            this.communication.SetUSBHub8Mux(this);
            communication.OnUserWrite += this.CommunicationOnOnUserWrite;
            this.InitializeComponent();

            // Eight lines, matching the eight mask bits written by IOAction and read by
            // UpdateStatusAction, and the eight comments below.
            var count = 8;

            this.digitalIoControls = new DigitalIoControlEx[count];
            for (var i = 0; i < this.digitalIoControls.Length; i++)
            {
                this.digitalIoControls[i] = new DigitalIoControlEx
                {
                    Index = i,
                    Output = true,
                    OutputState = false,
                    ModeVisible = false,
                    AttributeVisible = false,
                    OutputOnImage = Resources.yellow_on_16,
                    OutputOffImage = Resources.white_on_16,
                    Tag = false                   
                };
                // Every line change is written to the device at once through IOAction.
                this.digitalIoControls[i].StateChanged += this.OnStateChanged;
                this.lorrevexTablePanel.Controls.Add(this.digitalIoControls[i]);

            }


            this.digitalIoControls[0].Comment = this.usbHub8LineOptions.Comment0;
            this.digitalIoControls[1].Comment = this.usbHub8LineOptions.Comment1;
            this.digitalIoControls[2].Comment = this.usbHub8LineOptions.Comment2;
            this.digitalIoControls[3].Comment = this.usbHub8LineOptions.Comment3;
            this.digitalIoControls[4].Comment = this.usbHub8LineOptions.Comment4;
            this.digitalIoControls[5].Comment = this.usbHub8LineOptions.Comment5;
            this.digitalIoControls[6].Comment = this.usbHub8LineOptions.Comment6;
            this.digitalIoControls[7].Comment = this.usbHub8LineOptions.Comment7;

            this.lorrevexTablePanel.Sizable = this.usbHub8LineOptions.MultiplexerCommentVisible;
            this.lorrevexTablePanel.RowsCount = this.usbHub8LineOptions.RowsCount;

            this.indexVisibleToolStripMenuItem.Checked = this.usbHub8LineOptions.MultiplexerIndexVisible;
            this.commentVisibleToolStripMenuItem.Checked = this.usbHub8LineOptions.MultiplexerCommentVisible;

        }


        /// <summary>
        /// This handler has no catch, so a failed read passes up to whoever raised OnUserWrite.
        /// </summary>
        private void CommunicationOnOnUserWrite(object sender, EventArgs e)
        {
            this.UpdateStatusAction(TraceLevel.Cyclic);
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            try
            {
                var index = ((DigitalIoControlEx) sender).Index;
                this.IOAction(index);
            }
            catch (Exception error)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, error);
                this.Logger.Log(this.GetType().ToString(), LogLevel.ErrorTrace, error.StackTrace);
            }
        }

        /// <summary>
        /// Read-modify-write of the whole mask. The timer is stopped so a cyclic read cannot run in
        /// between. The line at indexToIgnore keeps its new state while the others take the
        /// device's state. When communication is inactive nothing is sent and the control keeps the
        /// state it was given.
        /// </summary>
        private void IOAction(int indexToIgnore)
        {
            if (this.communication.IsActive())
            {
                this.timer.Stop();
                try
                {
                    this.UpdateStatusAction(TraceLevel.Normal, indexToIgnore);
                    int index = 0;
                    for(int i = 0; i < 8; i++)
                    {
                        int mask = 1 << i;
                        if (this.digitalIoControls[i].OutputState)
                        {
                            index |= mask;
                        }
                    }
                    // sent command
                    this.communication.Clear();
                    var response = this.communication.PortWrite(TraceLevel.Normal, string.Empty, "M" + index.ToString("X2"), "Set mux", 0, string.Empty);
                    if (response != "ok")
                        throw new Exception("Invalid set port response: " + response);
                }
                finally
                {
                    // Polling resumes after 2 s whether the write succeeded or threw.
                    this.timer.Interval = 2000;
                    this.timer.Start();
                }
            }
        }

        private void IndexVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (var control in digitalIoControls)
                    control.IndexVisible = this.indexVisibleToolStripMenuItem.Checked;
                this.usbHub8LineOptions.MultiplexerIndexVisible = this.indexVisibleToolStripMenuItem.Checked;
                this.lorrevexTablePanel.AdjustControls();
            }
            catch (Exception error)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, error);
                this.Logger.Log(this.GetType().ToString(), LogLevel.ErrorTrace, error.StackTrace);
            }
        }

        private void CommentVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (var control in digitalIoControls)
                    control.CommentVisible = this.commentVisibleToolStripMenuItem.Checked;
                this.usbHub8LineOptions.MultiplexerCommentVisible = this.commentVisibleToolStripMenuItem.Checked;
                this.lorrevexTablePanel.AdjustControls();
                this.lorrevexTablePanel.Sizable = this.commentVisibleToolStripMenuItem.Checked;
            }
            catch (Exception error)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, error);
                this.Logger.Log(this.GetType().ToString(), LogLevel.ErrorTrace, error.StackTrace);
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            try
            {
                this.CyclicUpdateStatusAction();
            }
            catch (Exception error)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, error);
                this.Logger.Log(this.GetType().ToString(), LogLevel.ErrorTrace, error.StackTrace);
            }
        }

        /// <summary>
        /// Polls only while active, open and visible; otherwise the timer keeps running at its
        /// current interval and the next tick checks again.
        /// </summary>
        private void CyclicUpdateStatusAction()
        {
            if (this.communication.IsActive())
            {
                if (this.communication.IsOpen())
                {
                    if (this.Visible)
                    {
                        this.timer.Stop();
                        try
                        {
                            this.UpdateStatusAction(TraceLevel.Cyclic);
                            this.timer.Interval = 1000;
                            this.timer.Start();
                        }
                        catch
                        {
                            // After a failure the next poll waits 10 s instead of 1 s; the rethrow
                            // lets TimerTick log the error.
                            this.timer.Interval = 10000;
                            this.timer.Start();
                            throw;
                        }
                        
                    }
                }
            }
        }

        private void UpdateStatusAction(TraceLevel traceLevel)
        {
            // -1 matches no line, so every line is updated.
            UpdateStatusAction(traceLevel, -1);
        }

        private void UpdateStatusAction(TraceLevel traceLevel, int indexToIgnore)
        {
            this.communication.Clear();

            // Port status asked
            string response = communication.PortWrite(traceLevel, String.Empty, "RM", "Read mux", 0, string.Empty);                        
            int index = Convert.ToInt32(response, 16);

            // set states
            for (int i = 0; i < 8; i++)
            {
                if (i != indexToIgnore)
                {
                    int mask = 1 << i;
                    this.digitalIoControls[i].OutputState = (index & mask) == mask;
                }
            }
        }

        private void USBHub8MuxVisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // Refreshes at once when the form is shown; while hidden the call does nothing.
                this.CyclicUpdateStatusAction();
            }
            catch (Exception error)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, error);
                this.Logger.Log(this.GetType().ToString(), LogLevel.ErrorTrace, error.StackTrace);
            }
        }

        /// <summary>
        /// Implementation of the SetPort function of the USBHub8 interface
        /// </summary>
        /// <param name="i">
        ///   The index of the port.
        /// </param>
        /// <param name="on">
        ///   Value containing <c>true</c> for switch on, <c>false</c> for switch off.
        /// </param>
        public void SetPort(int i, bool on)
        {
            // The state is set first and its index passed on, so the read inside IOAction cannot
            // overwrite the requested value. i must be 0 to 7.
            this.digitalIoControls[i].OutputState = on;
            this.IOAction(i);
        }

        /// <summary>
        /// Implementation of the GetPort function of the USBHub8 interface
        /// </summary>
        /// <param name="index"></param>
        /// <param name="stored">
        ///   If <c>true</c> the stored value is returned. Otherwise the stored value is refreshed and returned.
        /// </param>
        public double GetPort(int index, bool stored)
        {
            // With stored false the device is read first; otherwise the last displayed state is
            // returned.
            if (!stored)
                this.UpdateStatusAction(TraceLevel.Normal);
            return this.digitalIoControls[index].OutputState ? 1 : 0;
        }
    }
}
