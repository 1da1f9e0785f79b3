namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Title, process priority and remoting of the program.
	/// </summary>
	public class GeneralOptions
	{
		public GeneralOptions()
		{
			PriorityIndex = 2;
			ApplicationTitle = string.Empty;
			Remoting = false;
			RemotingChannel = string.Empty;
		}

		/// <summary>
		/// Process priority: 0 Idle, 1 BelowNormal, 2 Normal, 3 AboveNormal, 4 High, 5 RealTime.
		/// </summary>
		public int PriorityIndex { get; set; }

		public string ApplicationTitle { get; set; }

		public bool Remoting { get; set; }

		/// <summary>
		/// The IPC channel name, optionally preceded by "port:" for a TCP channel. Empty uses
		/// "LORREVEX." plus the assembly title (and instance).
		/// </summary>
		public string RemotingChannel { get; set; }
	}
}
