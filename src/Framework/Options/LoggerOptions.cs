using LORREVEX.Framework.Forms;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// The levels from which the logger writes messages and trace entries.
	/// </summary>
	public class LoggerOptions
	{
		public LoggerOptions()
		{
			LogLevel = LogLevel.Info;
			TraceLevel = TraceLevel.Normal;
		}

		public LogLevel LogLevel { get; set; }

		public TraceLevel TraceLevel { get; set; }
	}
}
