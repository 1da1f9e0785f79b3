namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// The direction a message table entry applies to (parsed by name, ignoring case).
	/// </summary>
	public enum MessageTableDirectionType
	{
		Undefined,
		All,
		Rx,
		Tx
	}
}
