using System;
using System.Globalization;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Controls
{
	/// <summary>
	/// A text box whose text can also be read and set as a number (DoubleValue) or a string
	/// (StringValue), and which is enabled only for the user levels and test modes it allows.
	/// </summary>
	public class LORREVEXTextBox : TextBox
	{
		UserLevel allowedUserLevel;
		UserLevel userLevel;
		TestMode allowedTestMode;
		TestMode testMode;

		/// <summary>
		/// Raised with TextChanged, so that bindings to DoubleValue follow the text.
		/// </summary>
		public event EventHandler DoubleValueChanged;

		/// <summary>
		/// Raised with TextChanged, so that bindings to StringValue follow the text.
		/// </summary>
		public event EventHandler StringValueChanged;

		/// <summary>
		/// The text as a number; 0 when the text is not one.
		/// </summary>
		public double DoubleValue
		{
			get
			{
				double value;
				double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
				return value;
			}
			set { Text = value.ToString(CultureInfo.InvariantCulture); }
		}

		public string StringValue
		{
			get { return Text; }
			set { Text = value; }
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

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			DoubleValueChanged?.Invoke(this, EventArgs.Empty);
			StringValueChanged?.Invoke(this, EventArgs.Empty);
		}

		void UpdateEnabled()
		{
			Enabled = userLevel >= allowedUserLevel && (testMode == TestMode.None || testMode == allowedTestMode);
		}
	}
}
