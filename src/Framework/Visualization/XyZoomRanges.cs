/*
 * Holds the name, unit and limits of one axis for XY zooming. The view range starts at -1 to 1,
 * the scale and plain limits start at zero, and the name and unit start as empty strings.
 */
using System;

namespace LORREVEX.Framework.Visualization
{
	public class XyZoomRanges
	{
		private string name = String.Empty;
		private string unit = String.Empty;

		private double viewMinimum = -1.0;
		private double viewMaximum = 1.0;

		public string Name { get { return name; } set { name = value; } }

		public double ViewMinimum { get { return viewMinimum; } set { viewMinimum = value; } }

		public double ViewMaximum { get { return viewMaximum; } set { viewMaximum = value; } }

		public string Unit { get { return unit; } set { unit = value; } }

		public double ScaleMinimum { get; set; }

		public double ScaleMaximum { get; set; }

		public double Minimum { get; set; }

		public double Maximum { get; set; }
	}
}
