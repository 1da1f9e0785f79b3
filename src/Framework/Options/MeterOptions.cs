/*
 * Holds two integer meter settings, Mode and Channel, which both start at zero.
 */
namespace LORREVEX.Framework.Options
{
	public class MeterOptions
	{

		public int Mode { get; set; }

		public int Channel { get; set; }
	}
}
