using System;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// Severity of a log line. The order counts: Warning and above are warnings, Error and above
	/// errors. ErrorTrace carries the stack trace of the error logged just before it.
	/// </summary>
	public enum LogLevel
	{
		Debug,
		Info,
		Warning,
		CriticalWarning,
		Error,
		ErrorTrace
	}

	/// <summary>
	/// How an exchange is traced. Logger.TraceLevel says which exchanges reach the Trace window:
	/// None none, Normal the single ones, Cyclic the polled ones too.
	/// </summary>
	public enum TraceLevel
	{
		None,
		Normal,
		Cyclic
	}

	/// <summary>
	/// How strictly the main form marshals calls from other threads to its own thread.
	/// </summary>
	public enum InvokeLevel
	{
		Low,
		Medium,
		High,
		Critical
	}

	/// <summary>
	/// The operations a virtual interface name answers to.
	/// </summary>
	[Flags]
	public enum VirtualInterfaceType
	{
		None = 0,
		SetEvent = 1,
		SetValue = 2,
		SetStream = 4,
		SetStringStream = 8,
		GetValue = 16,
		GetString = 32,
		GetStream = 64,
		GetStringStream = 128,
		Invalid = 256
	}
}

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Who works with the program; controls and windows allow themselves from a level on.
	/// </summary>
	public enum UserLevel
	{
		Operator,
		Developer
	}

	/// <summary>
	/// None when the program is used locally, Remote while another program tests through it.
	/// </summary>
	public enum TestMode
	{
		None,
		Remote
	}
}
