using System.Collections.Generic;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// The pairs of a text such as "Message=Status; Id=1A; Len=2", split at the separator and at
	/// the first '=' of each part. Names and values are trimmed, empty parts are skipped, and a part
	/// without '=' gives a name with an empty value.
	/// </summary>
	public class NameValueList : List<NameValue>
	{
		public NameValueList(string text, char separator)
		{
			foreach (string part in text.Split(separator))
			{
				if (part.Trim() == string.Empty)
				{
					continue;
				}
				int pos = part.IndexOf('=');
				if (pos < 0)
				{
					Add(new NameValue(part.Trim(), string.Empty));
				}
				else
				{
					Add(new NameValue(part.Substring(0, pos).Trim(), part.Substring(pos + 1).Trim()));
				}
			}
		}
	}
}
