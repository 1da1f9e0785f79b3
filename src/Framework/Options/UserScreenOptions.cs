namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options of one user screen.
	/// </summary>
	public class UserScreenOptions : CardParameter
	{
	}
}
