namespace LORREVEX.Framework.Visualization
{
	/// <summary>
	/// A measuring range of an analog input: its name, limits and the unit its values are shown in.
	/// </summary>
	public class Range
	{
		public Range(int code, string name, int minimum, int maximum, int resolution, string unit)
		{
			Code = code;
			Name = name;
			Minimum = minimum;
			Maximum = maximum;
			Resolution = resolution;
			Unit = unit;
		}

		/// <summary>
		/// The number that selects this range on the device.
		/// </summary>
		public int Code { get; private set; }

		public string Name { get; private set; }

		public int Minimum { get; private set; }

		public int Maximum { get; private set; }

		public int Resolution { get; private set; }

		public string Unit { get; private set; }
	}
}
