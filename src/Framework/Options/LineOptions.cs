namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options of a communication line (a serial or FTDI port).
	/// </summary>
	public class LineOptions : CardParameter
	{
		public LineOptions()
		{
			Active = true;
			Port = string.Empty;
			Baudrate = "9600";
			ReadTimeout = 500;
			WriteTimeout = 500;
			EndOfString = "\r";
			AutoOpen = false;
		}

		/// <summary>
		/// An inactive line is never opened.
		/// </summary>
		public bool Active { get; set; }

		/// <summary>
		/// The port name, for an FTDI device its serial number and / or description.
		/// </summary>
		public string Port { get; set; }

		public string Baudrate { get; set; }

		/// <summary>
		/// Read timeout in milliseconds.
		/// </summary>
		public int ReadTimeout { get; set; }

		/// <summary>
		/// Write timeout in milliseconds.
		/// </summary>
		public int WriteTimeout { get; set; }

		/// <summary>
		/// Appended to each message written and ends each answer read.
		/// </summary>
		public string EndOfString { get; set; }

		/// <summary>
		/// Opens the port when the line is created.
		/// </summary>
		public bool AutoOpen { get; set; }
	}
}
