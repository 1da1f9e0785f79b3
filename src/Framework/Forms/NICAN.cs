/*
 * Drives a CAN channel through NICANDriver calls as a Line control. OpenPort configures the
 * channel named "CAN" plus the configured channel number, opens it and stores the handle in
 * portHandle; the methods that check the handle treat zero as closed. PortWrite and PortRead open
 * the port on demand, so callers need not open it first, and Clear forces a close and reopen. When
 * LineOptions.Active is false no driver call is made. Apart from the wait timeout in
 * DataAvailable, a nonzero driver status becomes a NICANException.
 */
using System;
using System.Windows.Forms;
using LORREVEX.Framework.Hardware;
using LORREVEX.Framework.Options;
using System.ComponentModel;

namespace LORREVEX.Framework.Forms
{
    /// <summary>
    /// This is the CAN board control.
    /// </summary>
    public class NICAN : Line
    {
		#region delcarations

		/// <summary>
		/// Zero means no open channel; ncOpenObject fills it through a ref argument and ClosePort
		/// sets it back to zero after a successful close.
		/// </summary>
		private uint portHandle = 0;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
        
        /// <summary>
        /// Created by InitializeComponent and released by Dispose when disposing is true.
        /// </summary>
        private IContainer components = null;
		
		#endregion
		
		#region Constructor/Destructor

        /// <summary>
        /// Create the control object
        /// </summary>
        public NICAN() : base() 
        {
            InitializeComponent();
        }
        #endregion
     
        #region open/close port
        /// <summary>
        /// Open the NiCAN port and set up all parameters.
        /// </summary>
        public override void OpenPort(bool forceReconnect)
        {
            // With the line inactive no driver call is made and only the base class is told to
            // open.
            if (LineOptions.Active)
            {
                // Forcing a reconnect closes first, so the handle is zero and the open below runs
                // again; Clear relies on this.
                if (forceReconnect)
                {
                    this.ClosePort();
                }

                // Already open: return at once, which also skips the log entry and base.OpenPort.
                if (this.portHandle != 0)
                {
                    return;
                }

                try
                {
                    // For example, Channel 1 and BitRate 500000 configure and open "CAN1" at
                    // 500000.
                    string port = "CAN" + LineOptions.Channel;
                    uint baudRate = Convert.ToUInt32(LineOptions.BitRate);
                    // Configuration must come before ncOpenObject; ConfigureNICANPort throws on a
                    // nonzero status, so the open is never tried after a failed configuration.
                    ConfigureNICANPort(baudRate, port);

                    uint result = NICANDriver.ncOpenObject(port, ref this.portHandle);
                    if (result != 0)
                    {
                        throw new NICANException(result);
                    }
                }
                catch
                {
                    // A failure in configure or open closes again, resetting the handle if the
                    // driver set one, then rethrows to the caller.
                    this.ClosePort();
                    throw;
                }

                Logger.Log(GetType().ToString(), LORREVEX.Framework.Options.LogLevel.Info, "Port open");
            }
            base.OpenPort(forceReconnect);
        }
        /// <summary>
        /// Passes eight attribute/value pairs in a single ncConfig call. The first pair carries the
        /// caller's baud rate and the rest are fixed values. The two arrays are matched by index,
        /// and the count argument must equal their length.
        /// </summary>
        private static void ConfigureNICANPort(uint baudRate, string channelName)
        {
            uint[] attributes = new uint[8];
            uint[] values = new uint[8];
            attributes[0] = 0x80000007;
            values[0] = baudRate;
            attributes[1] = 0x80000006;
            values[1] = 1;
            attributes[2] = 0x80000013;
            values[2] = 1024;
            attributes[3] = 0x80000014;
            values[3] = 1024;
            attributes[4] = 0x80010001;
            values[4] = 0x0;
            attributes[5] = 0x80010002;
            values[5] = 0x0;
            attributes[6] = 0x80010003;
            values[6] = 0x0;
            attributes[7] = 0x80010004;
            values[7] = 0x0;
            uint result = NICANDriver.ncConfig(channelName, 8, attributes, values);
            if (result != 0)
            {
                throw new NICANException(result);
            }
        }
        /// <summary>
        /// Close the NiCAN port
        /// </summary>
        public override void ClosePort()
        {
            // The base class is closed first, even when the line is inactive.
            base.ClosePort();
            if (LineOptions.Active) 
            {
                // Closing a port that is already closed only refreshes the buttons.
                if (this.portHandle != 0) 
                {
                    // Close port
                    uint result = NICANDriver.ncCloseObject(this.portHandle);
                    if (result != 0)
                    {
                        // A failing close throws before the reset, so the handle stays nonzero and
                        // IsOpen keeps reporting open.
                        throw new NICANException(result);
                    }
                    this.portHandle = 0;
                }
                EnableButtons();
            }
        }
        #endregion
	
		#region write
        /// <summary>
        /// Write a remote or data frame on CAN
        /// </summary>
        /// <param name="traceLevel">level of tracing</param>
        /// <param name="name">not used</param>
        /// <param name="message">message data bytes</param>
        /// <param name="comment">comment for the trace</param>
        /// <param name="writeTimeout">not used</param>
        /// <param name="endOfString">not used</param>
        /// <returns>allways an empty string</returns>
        public override string PortWrite (LORREVEX.Framework.Options.TraceLevel traceLevel, 
			                            string name, 
			                            string message, 
			                            string comment, 
			                            int writeTimeout,
			                            string endOfString)
		{
			if (LineOptions.Active)
			{
                try
                {
                    // The request is logged before the port is opened and the message parsed, so a
                    // message that is later ignored or fails still appears in the trace.
                    Logging(traceLevel, message, false, true, comment);
                    this.OpenPort(false);
                    // Splits on spaces and the listed punctuation and drops empty entries; for
                    // example "Data 1A3 01 02FF" gives Data, 1A3, 01 and 02FF.
                    string[] splittedMessage = message.Replace("  ", " ").Replace("  ", " ").Split(new char[] { ' ', ',', ';', ':', '/', '|', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    // Fewer than two tokens, or a first token other than exactly Remote or Data
                    // (case-sensitive), sends nothing and still returns an empty string.
                    if (splittedMessage.Length >= 2)
                    {
                        switch (splittedMessage[0])
                        {
                            case "Remote":
                                PortWrite(splittedMessage, true);
                                break;
                            case "Data":
                                PortWrite(splittedMessage, false);
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!InvokeRequired)	// do not interrupt an other message dialog		
                    {
                        AddLogLine(ex.Message);
                    }
                    // Rethrown after logging, so callers still see the exception.
                    throw;
                }
            }
            return string.Empty;
        }

		#endregion
        
        /// <summary>
        /// Builds one frame from the tokens split by the public PortWrite. Token 1 is the hex
        /// arbitration ID, and each later token is hex data read two digits at a time. Continuing
        /// the example, the ID is 0x1A3 and the data is 01 02 FF with length 3. A token with an odd
        /// number of digits ends in a one-digit byte, so "ABC" gives AB and 0C.
        /// </summary>
        private void PortWrite(string[] splittedMessage, bool isRemote)
        {
            NICANDriver.FrameTx frameOut = new NICANDriver.FrameTx();

            frameOut.ArbitrationId = Convert.ToUInt32(splittedMessage[1], 16);

            frameOut.Data = new byte[8];
            // The remote flag is set independently of the data, so a remote frame still carries
            // any data tokens given.
            frameOut.IsRemote = isRemote ? (byte)1 : (byte)0;
			
            UInt16 dlc = 0;
            for (byte i = 0; i < splittedMessage.Length - 2; i++)
            {
                int msgLen = splittedMessage[i+2].Length;
                for (int j = 0; j < msgLen; j += 2)
                {
                    // Only eight bytes fit in Data; a ninth byte throws IndexOutOfRangeException
                    // before ncWrite is called.
                    frameOut.Data[dlc++] = Convert.ToByte(splittedMessage[i + 2].Substring(j, j + 1 == msgLen? 1 : 2), 16);
                }
            }
            // The number of parsed bytes becomes the data length, so a message with no data tokens
            // has length zero.
            frameOut.DataLength = (byte)dlc;

            uint result = NICANDriver.ncWrite(portHandle, 16, ref frameOut);
            if (result != 0)
            {
                throw new NICANException(result);
            }
        }
		
		#region read
		/// <summary>
        /// Read a frame from CAN
		/// </summary>
        /// <param name="traceLevel">level of tracing</param>
		/// <param name="name">not used</param>
		/// <param name="comment">comment for the trace</param>
		/// <param name="readTimeout">max. wait time</param>
		/// <param name="endOfString">not used</param>
		/// <param name="throwTimeoutException">true: throw exception when timeout</param>
		/// <returns>The collected data</returns>
		public override string PortRead (LORREVEX.Framework.Options.TraceLevel traceLevel, 
								   string name,
			                       string comment, 
			                       int readTimeout, 
								   int count,
			                       string endOfString,
			                       bool throwTimeoutException, 
			                       string messageType)
		{
			if (LineOptions.Active)
			{
                try
                {
                    // Opens on demand so that a read works on a closed port; a failed open goes to
                    // the catch below.
                    OpenPort(false);

                    // With count positive, a timeout throws TimeoutException only when
                    // throwTimeoutException is set; with count zero or less, a timeout returns an
                    // empty string.
                    if (count > 0)
                    {
                        if (!DataAvailable(readTimeout))
                        {
                            if (throwTimeoutException)
                            {
                                throw new System.TimeoutException();
                            }
                            return string.Empty;
                        }
                    }
                    else
                    {
                        if (!DataAvailable(readTimeout))
                        {
                            return string.Empty;
                        }
                    }

                    NICANDriver.FrameRx frameIn = new NICANDriver.FrameRx();
                    // Reads a single frame after the wait has reported one pending.
                    uint result = NICANDriver.ncRead(this.portHandle, 24, ref frameIn);
                    if (result != 0)
                    {
                        throw new NICANException(result);
                    }
                    string actualMessage = String.Empty;
                    // For example, ID 0x1A3 with bytes 01 and FF gives "Id=1A3, Len=2, Data=01 FF
                    // ", with a trailing space after the last byte.
                    actualMessage = actualMessage + "Id=" + frameIn.ArbitrationId.ToString("X");
                    actualMessage = actualMessage + ", Len=" + frameIn.DataLength;
                    actualMessage = actualMessage + ", Data=";
                    for (int i = 0; i < frameIn.DataLength; ++i)
                    {
                        actualMessage = actualMessage + frameIn.Data[i].ToString("X2") + " ";
                    }

                    Logging(traceLevel, actualMessage, false, false, comment);
                    return actualMessage;
                }
                catch (Exception ex)
                {
                    if (!InvokeRequired)	// do not interrupt an other message dialog		
                    {
                        AddLogLine(ex.Message);
                    }
                    throw;
                }
            }
            // An inactive line reads nothing and returns an empty string without waiting.
            return string.Empty;
		}
		#endregion
		
        #region control functions
		/// <summary>
        /// Check if a date frame is available on CAN
        /// </summary>
        /// <param name="timeout">maximum wait time</param>
        /// <returns>True: data is available</returns>
        public bool DataAvailable(int timeout)
        {
            bool success = false;
            // With no open handle this returns false at once, whatever the timeout.
            if (this.portHandle != 0)
            {
                uint listenResult = 0;
                // Status 0 means the wait succeeded within timeout milliseconds.
                uint result = NICANDriver.ncWaitForState(this.portHandle, 1, (uint)timeout, ref listenResult);
                if (result == 0)
                {
                    success = true;
                }
                else if (result != 0xBFF62001)	// timeout
                {
                    // Any other nonzero status throws; the status compared above returns false
                    // instead.
                    throw new NICANException(result);
                }
            }
            return success;
        }

        /// <summary>
        /// Check, if the port is open
        /// </summary>
        /// <returns>true: port is open</returns>
        public override bool IsOpen()
        {
            if (LineOptions.Active)
            {
                // An active line with a nonzero handle is open; an inactive line always reports
                // closed, whatever the handle holds.
                return ((portHandle != 0) ? true : false);
            }
            return false;
        }
        protected override void UpdateStatus()
        {
            // An open handle takes precedence; otherwise IsActive chooses between the other two
            // texts.
            infoTextBox.Text = (portHandle != 0) ? "Port open" : (IsActive() ? "Port closed" : "Port not active");
        }
        #endregion
        

        /// <summary>
        /// Clear the device, e.g. flush it's buffers
        /// </summary>
        public override void Clear()
        {
            // Inactive lines are left untouched.
            if (LineOptions.Active)
			{	
                OpenPort(true);		// reopen to flush buffers
			}
        }
        /// <summary>
        /// Check if the port has data pending.
        /// </summary>
        /// <returns>True: data is available</returns>
        public override bool DataAvailable()
        {
            // Passes a zero timeout, so the wait is a poll rather than a blocking wait.
            return DataAvailable(0);
        }

    }
}
