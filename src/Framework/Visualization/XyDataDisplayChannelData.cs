/*
 * Holds the XY points for one channel, starting with an empty array instead of null.
 */
namespace LORREVEX.Framework.Visualization
{
    public class XyDataDisplayChannelData
    {
        public XyDataDisplayChannelData()
        {
            XyPoint = new XyPoint[0];
        }

        public XyPoint[] XyPoint { get; set; }
    }
}
