using System.Collections.Generic;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Options of one user screen: its names and the controls the designer placed on it.
	/// </summary>
	public class UserScreenOptions : CardParameter
	{
		public UserScreenOptions()
		{
			// Starts empty: XmlSerializer adds the loaded entries to the list it finds here.
			UserControls = new List<UserScreenControlOptions>();
		}

		public List<UserScreenControlOptions> UserControls { get; set; }
	}

	/// <summary>
	/// One control of a user screen: its type (full name), its name (scripts find it by that) and
	/// its bounds.
	/// </summary>
	public class UserScreenControlOptions
	{
		public UserScreenControlOptions()
		{
			TypeName = string.Empty;
			Name = string.Empty;
		}

		public string TypeName { get; set; }

		public string Name { get; set; }

		public MainFormLayout.PointInt Location { get; set; }

		public MainFormLayout.SizeInt Size { get; set; }
	}
}
