namespace LORREVEX
{
    /// <summary>
    /// The kind of hub, taken from its firmware version answer (Communication).
    /// </summary>
    public enum USBHubDeviceType
    {
        USB2,
        USB3
    }
}
