namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options of one report view.
	/// </summary>
	public class ReportViewOptions : CardParameter
	{
	}
}
