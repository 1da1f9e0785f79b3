namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// The virtual interface window's part of the options; it holds no settings yet.
	/// </summary>
	public class VirtualInterfaceOptions
	{
	}
}
