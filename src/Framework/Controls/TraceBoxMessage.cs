using System.Drawing;

namespace LORREVEX.Framework.Controls
{
	/// <summary>
	/// A line for the trace window together with the colour it is shown in.
	/// </summary>
	public class TraceBoxMessage
	{
		public TraceBoxMessage(string message, Color color)
		{
			Message = message;
			Color = color;
		}

		public string Message { get; private set; }

		public Color Color { get; private set; }

		public override string ToString()
		{
			return Message;
		}
	}
}
