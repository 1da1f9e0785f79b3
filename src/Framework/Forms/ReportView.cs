using System.Collections;
using System.Collections.Generic;
using System.Data;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// A report view: a card that reports the user data registered with it.
	/// </summary>
	public class ReportView : Card
	{
		public ReportView(LORREVEX.Framework.Logger.Logger logger, ReportViewOptions reportViewOptions, List<LORREVEXForm> lorrevexForms, int index, MainForm mainForm)
			: base(logger, mainForm.Trace, "ReportView" + index, "Report view " + index)
		{
			CardParameter = reportViewOptions;
		}

		/// <summary>
		/// The user data registered last: a DataSet or any enumerable source.
		/// </summary>
		object UserData { get; set; }

		public void RegisterUserData(DataSet dataSet)
		{
			UserData = dataSet;
		}

		public void RegisterUserData(IEnumerable enumerable)
		{
			UserData = enumerable;
		}
	}
}
