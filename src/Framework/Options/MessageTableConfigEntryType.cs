namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Whether a message table entry describes a whole message or a signal within one.
	/// </summary>
	public enum MessageTableConfigEntryType
	{
		Message,
		Signal
	}
}
