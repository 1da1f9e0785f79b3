using System.Collections.Generic;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// The framework's part of a program's options (a project or preset file). A program derives
	/// its own class from it (Program.OptionsType) and adds its settings.
	/// </summary>
	public class OptionsData : OptionsBase
	{
		public OptionsData()
		{
			MainFormLayout = new MainFormLayout();
			GeneralOptions = new GeneralOptions();
			ScriptEngineOptions = new ScriptEngineOptions();
			// Starts empty: XmlSerializer adds the loaded entries to the list it finds here.
			ReportOptions = new List<ReportViewOptions>();
			LoggerOptions = new LoggerOptions();
			TraceOptions = new TraceOptions();
			VirtualInterfaceOptions = new VirtualInterfaceOptions();
			StatusLightOptions = new StatusLightOptions();
		}

		public MainFormLayout MainFormLayout { get; set; }

		public GeneralOptions GeneralOptions { get; set; }

		public ScriptEngineOptions ScriptEngineOptions { get; set; }

		/// <summary>
		/// One entry per report view; MainForm keeps the count equal to
		/// ScriptEngineOptions.NumberReportForms.
		/// </summary>
		public List<ReportViewOptions> ReportOptions { get; set; }

		public LoggerOptions LoggerOptions { get; set; }

		public TraceOptions TraceOptions { get; set; }

		public VirtualInterfaceOptions VirtualInterfaceOptions { get; set; }

		public StatusLightOptions StatusLightOptions { get; set; }
	}
}
