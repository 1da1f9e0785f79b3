using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace LORREVEX.Framework.Hardware
{
	/// <summary>
	/// One FTDI chip, driven through FTDI's D2XX library (ftd2xx) with 8 data bits, no parity and
	/// one stop bit. Every D2XX call that does not return FT_OK throws.
	/// </summary>
	public class FtdiHardware
	{
		#region D2XX

		private const uint FT_OK = 0;
		private const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
		private const uint FT_OPEN_BY_DESCRIPTION = 2;
		private const byte FT_BITS_8 = 8;
		private const byte FT_STOP_BITS_1 = 0;
		private const byte FT_PARITY_NONE = 0;
		private const uint FT_PURGE_RX = 1;
		private const uint FT_PURGE_TX = 2;

		[DllImport("ftd2xx")]
		private static extern uint FT_CreateDeviceInfoList(ref uint numDevs);

		[DllImport("ftd2xx")]
		private static extern uint FT_GetDeviceInfoDetail(uint index, ref uint flags, ref uint type, ref uint id, ref uint locId, byte[] serialNumber, byte[] description, ref IntPtr handle);

		[DllImport("ftd2xx")]
		private static extern uint FT_OpenEx(string arg, uint flags, ref IntPtr handle);

		[DllImport("ftd2xx")]
		private static extern uint FT_Close(IntPtr handle);

		[DllImport("ftd2xx")]
		private static extern uint FT_SetBaudRate(IntPtr handle, uint baudRate);

		[DllImport("ftd2xx")]
		private static extern uint FT_SetDataCharacteristics(IntPtr handle, byte wordLength, byte stopBits, byte parity);

		[DllImport("ftd2xx")]
		private static extern uint FT_SetTimeouts(IntPtr handle, uint readTimeout, uint writeTimeout);

		[DllImport("ftd2xx")]
		private static extern uint FT_Purge(IntPtr handle, uint mask);

		[DllImport("ftd2xx")]
		private static extern uint FT_Write(IntPtr handle, byte[] buffer, uint bytesToWrite, ref uint bytesWritten);

		[DllImport("ftd2xx")]
		private static extern uint FT_Read(IntPtr handle, byte[] buffer, uint bytesToRead, ref uint bytesReturned);

		[DllImport("ftd2xx")]
		private static extern uint FT_GetQueueStatus(IntPtr handle, ref uint amountInRxQueue);

		private static void Check(uint status, string function)
		{
			if (status != FT_OK)
			{
				throw new Exception(function + " failed with FT_STATUS " + status);
			}
		}

		#endregion

		/// <summary>
		/// No end-of-string arrived within the read timeout.
		/// </summary>
		public class EndOfLineNotReceivedException : Exception
		{
			public EndOfLineNotReceivedException(string received)
				: base("End of line not received" + (received.Length > 0 ? ", received: " + received : string.Empty))
			{
			}
		}

		private IntPtr handle = IntPtr.Zero;

		public bool IsOpen
		{
			get { return handle != IntPtr.Zero; }
		}

		/// <summary>
		/// Opens the device whose serial number, or else whose description, is port.
		/// </summary>
		public void Open(string port, uint baudRate, uint readTimeout, uint writeTimeout)
		{
			IntPtr newHandle = IntPtr.Zero;
			if (FT_OpenEx(port, FT_OPEN_BY_SERIAL_NUMBER, ref newHandle) != FT_OK)
			{
				uint status = FT_OpenEx(port, FT_OPEN_BY_DESCRIPTION, ref newHandle);
				if (status != FT_OK)
				{
					throw new Exception("No FTDI device with serial number or description \"" + port + "\" could be opened (FT_STATUS " + status + ")");
				}
			}
			handle = newHandle;
			try
			{
				Check(FT_SetBaudRate(handle, baudRate), "FT_SetBaudRate");
				Check(FT_SetDataCharacteristics(handle, FT_BITS_8, FT_STOP_BITS_1, FT_PARITY_NONE), "FT_SetDataCharacteristics");
				SetTimeouts(readTimeout, writeTimeout);
				Purge();
			}
			catch
			{
				Close();
				throw;
			}
		}

		public void Close()
		{
			if (handle != IntPtr.Zero)
			{
				IntPtr oldHandle = handle;
				handle = IntPtr.Zero;
				Check(FT_Close(oldHandle), "FT_Close");
			}
		}

		/// <summary>
		/// Read and write timeouts in milliseconds.
		/// </summary>
		public void SetTimeouts(uint readTimeout, uint writeTimeout)
		{
			Check(FT_SetTimeouts(handle, readTimeout, writeTimeout), "FT_SetTimeouts");
		}

		/// <summary>
		/// Drops whatever waits in the receive and transmit buffers.
		/// </summary>
		public void Purge()
		{
			Check(FT_Purge(handle, FT_PURGE_RX | FT_PURGE_TX), "FT_Purge");
		}

		/// <summary>
		/// The number of received bytes waiting to be read.
		/// </summary>
		public uint BytesAvailable()
		{
			uint amount = 0;
			Check(FT_GetQueueStatus(handle, ref amount), "FT_GetQueueStatus");
			return amount;
		}

		/// <summary>
		/// Throws a TimeoutException when the write timeout ends before every byte is sent.
		/// </summary>
		public void Write(string message)
		{
			byte[] buffer = Encoding.ASCII.GetBytes(message);
			uint written = 0;
			Check(FT_Write(handle, buffer, (uint) buffer.Length, ref written), "FT_Write");
			if (written != buffer.Length)
			{
				throw new TimeoutException("Write timeout: " + written + " of " + buffer.Length + " bytes written");
			}
		}

		/// <summary>
		/// Reads byte by byte until the text ends with endOfString, which is not returned. When a
		/// byte does not come within the read timeout, throws EndOfLineNotReceivedException, or
		/// with throwTimeoutException false returns what was read so far.
		/// </summary>
		public string ReadLine(string endOfString, bool throwTimeoutException)
		{
			StringBuilder text = new StringBuilder();
			byte[] buffer = new byte[1];
			while (true)
			{
				uint read = 0;
				Check(FT_Read(handle, buffer, 1, ref read), "FT_Read");
				if (read == 0)
				{
					if (throwTimeoutException)
					{
						throw new EndOfLineNotReceivedException(text.ToString());
					}
					return text.ToString();
				}
				text.Append((char) buffer[0]);
				if (text.Length >= endOfString.Length && text.ToString().EndsWith(endOfString, StringComparison.Ordinal))
				{
					return text.ToString(0, text.Length - endOfString.Length);
				}
			}
		}

		/// <summary>
		/// The serial numbers of the connected devices whose description matches regex.
		/// </summary>
		public static string[] GetDeviceListAsStrings(string regex)
		{
			List<string> list = new List<string>();
			uint count = 0;
			Check(FT_CreateDeviceInfoList(ref count), "FT_CreateDeviceInfoList");
			for (uint i = 0; i < count; i++)
			{
				uint flags = 0, type = 0, id = 0, locId = 0;
				byte[] serialNumber = new byte[16];
				byte[] description = new byte[64];
				IntPtr deviceHandle = IntPtr.Zero;
				Check(FT_GetDeviceInfoDetail(i, ref flags, ref type, ref id, ref locId, serialNumber, description, ref deviceHandle), "FT_GetDeviceInfoDetail");
				if (Regex.IsMatch(CString(description), regex))
				{
					list.Add(CString(serialNumber));
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// A zero-terminated C string.
		/// </summary>
		private static string CString(byte[] text)
		{
			int length = Array.IndexOf(text, (byte) 0);
			return Encoding.ASCII.GetString(text, 0, length < 0 ? text.Length : length);
		}
	}
}
