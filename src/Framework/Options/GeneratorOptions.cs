/*
 * Holds the settings for a signal generator as plain properties, with a default for each one set
 * in the constructor.
 */
using System;

namespace LORREVEX.Framework.Options
{
	public class GeneratorOptions
	{
		public Decimal[] Phase { get; set; }
		public Decimal Frequency { get; set; }
		public Decimal FrequencyStart { get; set; }
		public Decimal FrequencyStop { get; set; }
		public Decimal FrequencyStep { get; set; }
		public int Modulation { get; set; }
		public Decimal ModulationIndex { get; set; }
		public int WaveFormIndex { get; set; }
		public Decimal Amplitude { get; set; }
		public bool AmplitudeIsRMS { get; set; }
		public int ChannelMask { get; set; }
		public Decimal DutyCycle { get; set; }

		
		public GeneratorOptions()
		{
			// Phase starts with 32 entries, and each entry is zero.
			Phase = new Decimal[32];
			AmplitudeIsRMS = false;
			Amplitude = 1M;
			WaveFormIndex = 0;
			ModulationIndex = 10M;
			Modulation = 0;
			// The sweep defaults run from 100 to 500 in steps of 100, which gives five points:
			// 100, 200, 300, 400 and 500.
			FrequencyStep = 100M;
			FrequencyStop = 500M;
			FrequencyStart = 100M;
			Frequency = 100M;
			ChannelMask = 0;
			DutyCycle = 50M;
		}
	}
}
