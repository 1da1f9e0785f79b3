namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Names of a card: CardName is the title the user gives it, DefaultName its fixed name. Both
	/// address the card in scripts; MainForm rejects two cards with the same non-empty DefaultName.
	/// </summary>
	public class CardParameter
	{
		public CardParameter()
		{
			CardName = string.Empty;
			DefaultName = string.Empty;
		}

		public string CardName { get; set; }

		public string DefaultName { get; set; }
	}
}
