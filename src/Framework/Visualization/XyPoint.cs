namespace LORREVEX.Framework.Visualization
{
	/// <summary>
	/// One point of an XY channel.
	/// </summary>
	public class XyPoint
	{
		public double X { get; set; }

		public double Y { get; set; }
	}
}
