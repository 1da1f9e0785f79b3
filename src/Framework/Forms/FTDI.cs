using System;
using LORREVEX.Framework.Hardware;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// A line to a device behind an FTDI chip, opened by the serial number or description in
	/// LineOptions.Port with the line's baud rate, timeouts and end of string.
	/// </summary>
	public class FTDI : Line
	{
		private readonly FtdiHardware hardware = new FtdiHardware();

		public FTDI() : base()
		{
		}

		public FTDI(LORREVEX.Framework.Logger.Logger logger, Trace trace, string title, LineOptions lineOptions, int instance, bool showModalFromToolsMenu, bool userWrite)
			: base(logger, trace, title, lineOptions, instance, showModalFromToolsMenu, userWrite)
		{
		}

		#region open/close port

		/// <summary>
		/// Opens the device when the line is active and the port is not open yet; forceReconnect
		/// closes it first.
		/// </summary>
		public override void OpenPort(bool forceReconnect)
		{
			if (LineOptions.Active)
			{
				if (forceReconnect)
				{
					ClosePort();
				}
				if (!hardware.IsOpen)
				{
					hardware.Open(LineOptions.Port, Convert.ToUInt32(LineOptions.Baudrate), (uint) LineOptions.ReadTimeout, (uint) LineOptions.WriteTimeout);
					Logger.Log(GetType().ToString(), LogLevel.Info, "Port open: " + LineOptions.Port);
				}
			}
			base.OpenPort(forceReconnect);
		}

		public override void ClosePort()
		{
			hardware.Close();
			base.ClosePort();
		}

		public override bool IsOpen()
		{
			return LineOptions.Active && hardware.IsOpen;
		}

		#endregion

		#region write/read

		/// <summary>
		/// Opens the port if needed and writes message followed by endOfString. A writeTimeout of 0
		/// and an empty endOfString take the line's settings. Returns an empty string.
		/// </summary>
		public override string PortWrite(TraceLevel traceLevel, string name, string message, string comment, int writeTimeout, string endOfString)
		{
			if (LineOptions.Active)
			{
				try
				{
					OpenPort(false);
					Logging(traceLevel, message, false, true, comment);
					hardware.SetTimeouts((uint) LineOptions.ReadTimeout, (uint) (writeTimeout > 0 ? writeTimeout : LineOptions.WriteTimeout));
					hardware.Write(message + (endOfString != string.Empty ? endOfString : LineOptions.EndOfString));
				}
				catch (Exception ex)
				{
					if (!InvokeRequired)
					{
						AddLogLine(ex.Message);
					}
					throw;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Reads up to endOfString, which is not returned. A readTimeout of 0 and an empty
		/// endOfString take the line's settings. When the end of string does not come in time,
		/// throws FtdiHardware.EndOfLineNotReceivedException, or with throwTimeoutException false
		/// returns what came. count and messageType are not used.
		/// </summary>
		public override string PortRead(TraceLevel traceLevel, string name, string comment, int readTimeout, int count, string endOfString, bool throwTimeoutException, string messageType)
		{
			if (LineOptions.Active)
			{
				try
				{
					OpenPort(false);
					hardware.SetTimeouts((uint) (readTimeout > 0 ? readTimeout : LineOptions.ReadTimeout), (uint) LineOptions.WriteTimeout);
					string message = hardware.ReadLine(endOfString != string.Empty ? endOfString : LineOptions.EndOfString, throwTimeoutException);
					Logging(traceLevel, message, false, false, comment);
					return message;
				}
				catch (Exception ex)
				{
					if (!InvokeRequired)
					{
						AddLogLine(ex.Message);
					}
					throw;
				}
			}
			return string.Empty;
		}

		#endregion

		/// <summary>
		/// Drops what waits in the receive and transmit buffers, so the next read gets the reply to
		/// the next write.
		/// </summary>
		public override void Clear()
		{
			if (IsOpen())
			{
				hardware.Purge();
			}
		}

		public override bool DataAvailable()
		{
			return IsOpen() && hardware.BytesAvailable() > 0;
		}
	}
}
