using System;
using System.Windows.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Controls
{
	/// <summary>
	/// A check box whose state can also be read and set as a number (DoubleValue, 1 or 0) or a
	/// string (StringValue, "True" or "False"), and which is enabled only for the user levels and
	/// test modes it allows.
	/// </summary>
	public class LORREVEXCheckBox : CheckBox
	{
		UserLevel allowedUserLevel;
		UserLevel userLevel;
		TestMode allowedTestMode;
		TestMode testMode;

		/// <summary>
		/// Raised with CheckedChanged, so that bindings to DoubleValue follow the check box.
		/// </summary>
		public event EventHandler DoubleValueChanged;

		/// <summary>
		/// Raised with CheckedChanged, so that bindings to StringValue follow the check box.
		/// </summary>
		public event EventHandler StringValueChanged;

		public double DoubleValue
		{
			get { return Checked ? 1 : 0; }
			set { Checked = value != 0; }
		}

		public string StringValue
		{
			get { return Checked.ToString(); }
			set { Checked = string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase); }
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

		protected override void OnCheckedChanged(EventArgs e)
		{
			base.OnCheckedChanged(e);
			DoubleValueChanged?.Invoke(this, EventArgs.Empty);
			StringValueChanged?.Invoke(this, EventArgs.Empty);
		}

		void UpdateEnabled()
		{
			Enabled = userLevel >= allowedUserLevel && (testMode == TestMode.None || testMode == allowedTestMode);
		}
	}
}
