namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Whether the status light window is created.
	/// </summary>
	public class StatusLightOptions
	{
		public StatusLightOptions()
		{
			Active = false;
		}

		public bool Active { get; set; }
	}
}
