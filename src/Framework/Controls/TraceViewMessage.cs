namespace LORREVEX.Framework.Controls
{
	/// <summary>
	/// A line of a trace view, handed on when the line is double-clicked.
	/// </summary>
	public class TraceViewMessage
	{
		public string Message { get; set; }
	}
}
