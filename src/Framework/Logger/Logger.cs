using System;
using System.IO;
using System.Reflection;
using System.Threading;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Logger
{
	/// <summary>
	/// The program's log. A line whose level reaches LoggerOptions.LogLevel is appended to the file
	/// FileName.log in LogPath (when LogPath is set), shown in the LogMonitor window and handed to
	/// LogEvent.
	/// </summary>
	public class Logger
	{
		public delegate void LogEventHandler(LogLevel logLevel, string message);

		/// <summary>
		/// Called with every line logged, except ErrorTrace lines, which only carry the stack trace
		/// of the error logged just before.
		/// </summary>
		public LogEventHandler LogEvent;

		readonly LoggerOptions loggerOptions;
		readonly object fileLock = new object();
		readonly Thread uiThread;
		readonly SynchronizationContext uiContext;

		/// <summary>
		/// name is written in every line, so the lines of several instances can be told apart.
		/// </summary>
		public Logger(LoggerOptions loggerOptions, string name)
		{
			this.loggerOptions = loggerOptions;
			Name = name;
			LogPath = string.Empty;
			FileName = name;
			LogMonitor = new LogMonitor(this);
			// Made on the main form's thread: lines logged elsewhere are shown from there.
			uiThread = Thread.CurrentThread;
			uiContext = SynchronizationContext.Current;
		}

		public string Name { get; private set; }

		public string LogPath { get; set; }

		public string FileName { get; set; }

		public LogMonitor LogMonitor { get; private set; }

		/// <summary>
		/// Lines below this level are dropped.
		/// </summary>
		public LogLevel LogLevel
		{
			get { return loggerOptions.LogLevel; }
			set { loggerOptions.LogLevel = value; }
		}

		/// <summary>
		/// Which exchanges reach the Trace window (see TraceLevel).
		/// </summary>
		public TraceLevel TraceLevel
		{
			get { return loggerOptions.TraceLevel; }
			set { loggerOptions.TraceLevel = value; }
		}

		/// <summary>
		/// True when virtual interface calls are traced, i.e. whenever tracing is on.
		/// </summary>
		public bool TraceVirtualInterface()
		{
			return TraceLevel != TraceLevel.None;
		}

		/// <summary>
		/// Strips the TargetInvocationExceptions that reflection wraps around a handler's own
		/// exception.
		/// </summary>
		public Exception RemoveTargetInvocationException(Exception exception)
		{
			while (exception is TargetInvocationException && exception.InnerException != null)
			{
				exception = exception.InnerException;
			}
			return exception;
		}

		public void Log(string source, LogLevel logLevel, Exception exception)
		{
			Log(source, logLevel, exception.Message);
		}

		public void Log(string source, LogLevel logLevel, string message)
		{
			if (logLevel < LogLevel)
			{
				return;
			}
			DateTime time = DateTime.Now;
			string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}: {4}", time, Name, logLevel, source, message);
			if (!string.IsNullOrEmpty(LogPath))
			{
				lock (fileLock)
				{
					File.AppendAllText(Path.Combine(LogPath, FileName + ".log"), line + Environment.NewLine);
				}
			}
			if (Thread.CurrentThread == uiThread || uiContext == null)
			{
				Show(time, logLevel, source, message);
			}
			else
			{
				uiContext.Post(state => Show(time, logLevel, source, message), null);
			}
		}

		void Show(DateTime time, LogLevel logLevel, string source, string message)
		{
			LogMonitor.AddLogLine(time, logLevel, source, message);
			if (logLevel != LogLevel.ErrorTrace && LogEvent != null)
			{
				LogEvent(logLevel, message);
			}
		}
	}
}
