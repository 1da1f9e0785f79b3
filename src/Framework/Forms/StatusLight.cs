using System;
using System.Drawing;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The status light: green until the logger it is handed logs a warning (yellow) or an error
	/// (red). A warning never replaces the red of an error.
	/// </summary>
	public class StatusLight : DockForm
	{
		readonly Label light;

		public StatusLight(LORREVEX.Framework.Logger.Logger logger, Trace trace, StatusLightOptions statusLightOptions)
			: base(logger, trace, "StatusLight", "Status light")
		{
			light = new Label();
			light.Dock = DockStyle.Fill;
			light.TextAlign = ContentAlignment.MiddleCenter;
			light.Font = new Font(Font, FontStyle.Bold);
			light.BackColor = Color.LimeGreen;
			light.Text = "OK";
			Controls.Add(light);
			logger.LogEvent += OnLog;
		}

		void OnLog(LogLevel logLevel, string message)
		{
			if (logLevel >= LogLevel.Error)
			{
				light.BackColor = Color.Red;
				light.Text = "Error";
			}
			else if (logLevel >= LogLevel.Warning && light.BackColor != Color.Red)
			{
				light.BackColor = Color.Yellow;
				light.Text = "Warning";
			}
		}
	}
}
