namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// How a signal's start and length are counted: in bytes or in bits.
	/// </summary>
	public enum MessageTableConfigEntrySignalType
	{
		Undefined,
		Bytes,
		Bits
	}
}
