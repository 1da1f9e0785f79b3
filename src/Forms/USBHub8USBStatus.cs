/*
 * Shows the eight ports of a USB hub as output toggles, polls the hub for their state and sends
 * port changes back to it. The constructor builds one control per port, hooks each control's
 * StateChanged and the communication's OnUserWrite, and loads comments and visibility from the
 * line options. UpdateStatusAction sends RP, RPP, RPO (USB3 only) and RAA, reads each reply as hex
 * and sets each control's Tag and image. IOAction refreshes status, packs the controls into a
 * bitmask and sends it as "P" plus two hex digits, expecting "ok". The designer timer (3000 ms at
 * first) drives CyclicUpdateStatusAction, which reschedules at 1000 ms after a good read and 10000
 * ms after a failed one.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Logger;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;

using LORREVEX.Options;
using LORREVEX.Properties;

#endregion

namespace LORREVEX.Forms
{
	public partial class USBHub8USBStatus : DockForm
	{
        /// <summary>
        /// Bit flags for one port: On is the aimed state from RP, IsOn the current state from RPP,
        /// Connected comes from RAA and Error from RPO; their combination picks the image in
        /// UpdateStatusAction.
        /// </summary>
        [Flags]
        internal enum USBPortStatus
        {
            Off = 0,
            On = 1,
            IsOn = 2,
            Connected = 4,
            Error = 8
        }

        private readonly Communication communication;
        private readonly USBHub8LineOptions usbHub8LineOptions;
        /// <summary>
        /// One control per hub port; array index i is bit i in every port map and shows as Index i
        /// + 1.
        /// </summary>
        private readonly DigitalIoControlEx[] digitalIoControls;

        /// <summary>
        /// Builds only the designer controls; communication, options and the port controls stay
        /// null, so the port methods need the other constructor.
        /// </summary>
        public USBHub8USBStatus()
        {
            InitializeComponent();
        }

        public USBHub8USBStatus(Logger logger, Trace trace, string persist, string title, Communication communication, USBHub8LineOptions usbHub8LineOptions)
            : base(logger, trace, persist, title)
        {
            this.communication = communication;
            this.usbHub8LineOptions = usbHub8LineOptions;
            this.communication.SetUSBHub8View(this);
            communication.OnUserWrite += CommunicationOnUserWrite;
            InitializeComponent();

            // Eight controls, matching the eight bits read from and written to the hub.
            digitalIoControls = new DigitalIoControlEx[8];

            for (int i = 0; i < digitalIoControls.Length; i++)
            {
                // Each starts as an off output with Tag Off; the real image and state arrive with
                // the first status read.
                digitalIoControls[i] = new DigitalIoControlEx
                {
                    Index = i + 1,
                    Output = true,
                    OutputState = false,
                    ModeVisible = false,
                    AttributeVisible = false,
                    OutputOnImage = Resources.green_off_16,
                    OutputOffImage = Resources.white_on_16,
                    Tag = USBPortStatus.Off
                };
                // A toggle by the user goes to OnStateChanged, which writes the new port map to
                // the hub.
                digitalIoControls[i].StateChanged += OnStateChanged;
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

            // Sizable follows comment visibility here, as it does in the comment menu handler.
            lorrevexTablePanel.Sizable = usbHub8LineOptions.USBStatusCommentVisible;
            lorrevexTablePanel.RowsCount = usbHub8LineOptions.RowsCount;

            // The designer leaves both items checked, so a stored false raises CheckStateChanged
            // and the handler hides that part on all eight controls; a stored true raises nothing
            // and the controls keep their defaults.
            indexVisibleToolStripMenuItem.Checked = usbHub8LineOptions.USBStatusIndexVisible;
            commentVisibleToolStripMenuItem.Checked = usbHub8LineOptions.USBStatusCommentVisible;
        }

        /// <summary>
        /// Another writer changed the hub, so every port is re-read; exceptions are not caught here
        /// and reach the code that raised OnUserWrite.
        /// </summary>
        private void CommunicationOnUserWrite(object sender, EventArgs eventArgs)
        {
            UpdateStatusAction(TraceLevel.Cyclic);
        }

        private void OnStateChanged(object sender, EventArgs eventArgs)
        {
            try
            {
                // Index is 1-based, so subtracting 1 gives the array slot and bit position.
                int i = ((DigitalIoControlEx)sender).Index - 1;
               
                // Tag holds the user's choice until the next status read replaces it with what the
                // hub reports.
                digitalIoControls[i].Tag = digitalIoControls[i].OutputState ? USBPortStatus.On : USBPortStatus.Off;
                digitalIoControls[i].OutputOnImage = Resources.green_off_16;

                // Passing i makes the status read inside IOAction skip this port, so the state the
                // user just chose is not overwritten before it is sent.
                IOAction(i);
            }
            catch (Exception exception)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, exception);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exception.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing unless communication is active; the timer is stopped so polling cannot run
        /// between the reads and the write, and the finally block restarts it at 1000 ms even when
        /// the write throws to the caller.
        /// </summary>
        private void IOAction(int indexToIgnore)
        {
            if (communication.IsActive())
            {
                timer.Stop();

                try
                {
                    // Refreshes the other seven ports first, so the mask carries the hub's current
                    // aims for them rather than stale display state.
                    UpdateStatusAction(TraceLevel.Normal, indexToIgnore);

                    int portMap = 0;

                    // Example: with ports 0 and 3 on, portMap is 1 + 8 = 9 and the command is
                    // "P09"; all eight on gives "PFF".
                    for (int i = 0; i < 8; i++)
                    {
                        int portMask = 1 << i;

                        if (digitalIoControls[i].OutputState)
                        {
                            portMap |= portMask;
                        }
                    }

                    communication.Clear();

                    string response = communication.PortWrite(TraceLevel.Normal, string.Empty, "P" + portMap.ToString("X2"), "Set ports");

                    // Any reply other than exactly "ok" throws; the finally block still restarts
                    // the timer.
                    if (response != "ok")
                    {
                        throw new Exception("Invalid set port response: " + response);
                    }
                }
                finally
                {
                    timer.Interval = 1000;
                    timer.Start();
                }
            }
        }

        private void IndexVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs eventArgs)
        {
            try
            {
                // Applies the setting to every port, stores it in the options, then lets the panel
                // relayout.
                foreach (DigitalIoControlEx digitalIoControlEx in digitalIoControls)
                {
                    digitalIoControlEx.IndexVisible = indexVisibleToolStripMenuItem.Checked;
                }

                usbHub8LineOptions.USBStatusIndexVisible = indexVisibleToolStripMenuItem.Checked;

                lorrevexTablePanel.AdjustControls();
            }
            catch (Exception exception)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, exception);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exception.StackTrace);
            }
        }

        private void CommentVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs eventArgs)
        {
            try
            {
                foreach (DigitalIoControlEx digitalIoControlEx in digitalIoControls)
                {
                    digitalIoControlEx.CommentVisible = commentVisibleToolStripMenuItem.Checked;
                }

                usbHub8LineOptions.USBStatusCommentVisible = commentVisibleToolStripMenuItem.Checked;

                lorrevexTablePanel.AdjustControls();
                lorrevexTablePanel.Sizable = commentVisibleToolStripMenuItem.Checked;
            }
            catch (Exception exception)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, exception);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exception.StackTrace);
            }
        }

        /// <summary>
        /// -1 never equals a loop index, so all eight ports are updated.
        /// </summary>
        private void UpdateStatusAction(TraceLevel traceLevel)
        {
            UpdateStatusAction(traceLevel, -1);
        }

        private void UpdateStatusAction(TraceLevel traceLevel, int indexToIgnore)
        {
            communication.Clear();
            // Each reply is parsed as hex; a non-hex reply throws FormatException before any
            // control has changed, since all maps are read before the loop.
            string response = communication.PortWrite(traceLevel, string.Empty, "RP", "Read ports (aim state)");
            int portMapAim = Convert.ToInt32(response, 16);
            response = communication.PortWrite(traceLevel, string.Empty, "RPP", "Read ports (current state)");
            int portMapCurrent = Convert.ToInt32(response, 16);
            // Stays 0 for non-USB3 hubs, so no port gets the Error flag there.
            int portMapError = 0;

            if (communication.USBHubDeviceType == USBHubDeviceType.USB3)
            {
                response = communication.PortWrite(traceLevel, string.Empty, "RPO", "Read ports (error state)");
                portMapError = Convert.ToInt32(response, 16);
            }

            response = communication.PortWrite(traceLevel, string.Empty, "RAA", "Read status");
            int statusMap = Convert.ToInt32(response, 16);

            for (int i = 0; i < 8; i++)
            {
                if (i == indexToIgnore)
                {
                    continue;
                }

                USBPortStatus portStatus = USBPortStatus.Off;
                int portMask = 1 << i;

                // Example: aim 0x05, current 0x01, status 0x01 gives port 0 On|IsOn|Connected
                // (green_on), port 2 On only (yellow_on) and port 1 Off (default).
                if ((portMapAim & portMask) == portMask)
                {
                    portStatus |= USBPortStatus.On;
                }

                if ((portMapCurrent & portMask) == portMask)
                {
                    portStatus |= USBPortStatus.IsOn;
                }

                if ((statusMap & portMask) == portMask)
                {
                    portStatus |= USBPortStatus.Connected;
                }

                if ((portMapError & portMask) == portMask)
                {
                    portStatus |= USBPortStatus.Error;
                }

                DigitalIoControlEx digitalIoControlEx = digitalIoControls[i];
                digitalIoControlEx.Tag = portStatus;

                // Aimed on but not yet on shows yellow, on without a device green_off, on with a
                // device green_on, and On with Error red; any combination without On, such as IsOn
                // or Error alone, falls to default and shows the port off.
                switch (portStatus)
                {
                    case USBPortStatus.On:
                    case USBPortStatus.On | USBPortStatus.Connected:
                        digitalIoControlEx.OutputState = true;
                        digitalIoControlEx.OutputOnImage = Resources.yellow_on_16;
                        break;
                    case USBPortStatus.On | USBPortStatus.IsOn:
                        digitalIoControlEx.OutputState = true;
                        digitalIoControlEx.OutputOnImage = Resources.green_off_16;
                        break;
                    case USBPortStatus.On | USBPortStatus.IsOn | USBPortStatus.Connected:
                        digitalIoControlEx.OutputState = true;
                        digitalIoControlEx.OutputOnImage = Resources.green_on_16;
                        break;
                    case USBPortStatus.On | USBPortStatus.Error:
                    case USBPortStatus.On | USBPortStatus.IsOn | USBPortStatus.Error:
                    case USBPortStatus.On | USBPortStatus.Connected | USBPortStatus.Error:
                    case USBPortStatus.On | USBPortStatus.IsOn | USBPortStatus.Connected | USBPortStatus.Error:
                        digitalIoControlEx.OutputState = true;
                        digitalIoControlEx.OutputOnImage = Resources.red_on_16;
                        break;
                    default:
                        digitalIoControlEx.OutputState = false;
                        digitalIoControlEx.OutputOnImage = Resources.green_off_16;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads only while communication is active, open and the form is visible; otherwise the
        /// timer keeps running unchanged. A failed read backs the timer off to 10000 ms and
        /// rethrows for the caller to log.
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
                            timer.Interval = 10000;
                            timer.Start();
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Timer ticks and visibility changes share this path and log any failure with the type
        /// name and stack trace.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
		{
			try
			{
				CyclicUpdateStatusAction();
			}
			catch (Exception exception)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, exception);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exception.StackTrace);
			}
		}

		/// <summary>
		/// Showing the form refreshes at once instead of waiting for the next tick.
		/// </summary>
		private void USBHub8ViewVisibleChanged(object sender, EventArgs e)
		{
			try
			{
				CyclicUpdateStatusAction();
			}
			catch (Exception exception)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, exception);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exception.StackTrace);
			}
		}

	    /// <summary>
	    /// i is zero-based; the control and its Tag are set first, then IOAction sends the whole
	    /// port map while skipping the status read for this port.
	    /// </summary>
	    internal void SetUSBPort(int i, bool on)
		{
		    if (on)
		    {
                digitalIoControls[i].OutputState = true;

                if (!digitalIoControls[i].OutputState)
                {
                    digitalIoControls[i].OutputOnImage = Resources.green_off_16;
                }

                // Tag reports On before the hub confirms; a later status read replaces it.
                digitalIoControls[i].Tag = USBPortStatus.On;
            }
		    else
		    {
                digitalIoControls[i].OutputState = false;
                digitalIoControls[i].OutputOnImage = Resources.green_off_16;
                digitalIoControls[i].Tag = USBPortStatus.Off;
            }

            // When communication is not active IOAction does nothing, so only the display changes.
            IOAction(i);
		}

	    /// <summary>
	    /// index is zero-based; with stored true the last Tag is returned without hub traffic,
	    /// which may be a value set by the user or SetUSBPort rather than read from the hub; false
	    /// re-reads all eight ports first.
	    /// </summary>
	    internal USBPortStatus GetUSBPortStatus(int index, bool stored)
		{
            if (!stored)
            {
                UpdateStatusAction(TraceLevel.Normal);
            }

            return (USBPortStatus)digitalIoControls[index].Tag;
		}
	}
}
