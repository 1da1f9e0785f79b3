namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// One "name=value" pair of a NameValueList.
	/// </summary>
	public class NameValue
	{
		public NameValue(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; set; }

		public string Value { get; set; }
	}
}
