using System;
using System.Globalization;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Controls
{
	/// <summary>
	/// A numeric up-down whose value can also be read and set as a double (DoubleValue) or a string
	/// (StringValue), and which is enabled only for the user levels and test modes it allows.
	/// </summary>
	public class LORREVEXNumericUpDown : NumericUpDown
	{
		UserLevel allowedUserLevel;
		UserLevel userLevel;
		TestMode allowedTestMode;
		TestMode testMode;

		/// <summary>
		/// Raised with ValueChanged, so that bindings to DoubleValue follow the value.
		/// </summary>
		public event EventHandler DoubleValueChanged;

		/// <summary>
		/// Raised with ValueChanged, so that bindings to StringValue follow the value.
		/// </summary>
		public event EventHandler StringValueChanged;

		public double DoubleValue
		{
			get { return (double)Value; }
			set { Value = (decimal)value; }
		}

		public string StringValue
		{
			get { return Value.ToString(CultureInfo.InvariantCulture); }
			set { Value = decimal.Parse(value, CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Whether the value is kept with the project.
		/// </summary>
		public bool Persistent { get; set; }

		/// <summary>
		/// The names of the interface event, string and value this control sets.
		/// </summary>
		public string SetEvent { get; set; }

		public string SetString { get; set; }

		public string SetValue { get; set; }

		/// <summary>
		/// The lowest user level that may use the control.
		/// </summary>
		public UserLevel AllowedUserLevel
		{
			get { return allowedUserLevel; }
			set { allowedUserLevel = value; UpdateEnabled(); }
		}

		public UserLevel UserLevel
		{
			get { return userLevel; }
			set { userLevel = value; UpdateEnabled(); }
		}

		/// <summary>
		/// The test mode, besides None, in which the control may be used.
		/// </summary>
		public TestMode AllowedTestMode
		{
			get { return allowedTestMode; }
			set { allowedTestMode = value; UpdateEnabled(); }
		}

		public TestMode TestMode
		{
			get { return testMode; }
			set { testMode = value; UpdateEnabled(); }
		}

		protected override void OnValueChanged(EventArgs e)
		{
			base.OnValueChanged(e);
			DoubleValueChanged?.Invoke(this, EventArgs.Empty);
			StringValueChanged?.Invoke(this, EventArgs.Empty);
		}

		void UpdateEnabled()
		{
			Enabled = userLevel >= allowedUserLevel && (testMode == TestMode.None || testMode == allowedTestMode);
		}
	}
}
