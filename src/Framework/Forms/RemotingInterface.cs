using System;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The object other programs reach over remoting (registered by MainForm as the singleton
	/// "RemotingInterface"). Each call runs on the main form's thread through
	/// MainForm.RemotingInvoke, and an exception thrown there is thrown again to the caller.
	/// </summary>
	public class RemotingInterface : MarshalByRefObject
	{
		/// <summary>
		/// The main form that remote calls reach.
		/// </summary>
		public static MainForm MainForm { get; set; }

		public void SetValue(string name, double value)
		{
			Invoke(() => MainForm.SetValue(name, value.ToString(), false, "Remoting"));
		}

		public void SetValue(string name, string value)
		{
			Invoke(() => MainForm.SetValue(name, value, false, "Remoting"));
		}

		public void SetEvent(string name)
		{
			Invoke(() => MainForm.SetEvent(name, false, "Remoting"));
		}

		public void SetStream(string name, double[] value)
		{
			Invoke(() => MainForm.SetStream(name, value, false, "Remoting"));
		}

		public void SetStringStream(string name, string[] value)
		{
			Invoke(() => MainForm.SetStream(name, value, false, "Remoting"));
		}

		public double GetValue(string name)
		{
			double result = 0;
			Invoke(() => result = MainForm.GetValue(name, false, "Remoting"));
			return result;
		}

		public string GetString(string name)
		{
			string result = null;
			Invoke(() => result = MainForm.GetString(name, false, "Remoting"));
			return result;
		}

		public double[] GetStream(string name)
		{
			double[] result = null;
			Invoke(() => result = MainForm.GetStream(name, false, "Remoting"));
			return result;
		}

		public string[] GetStringStream(string name)
		{
			string[] result = null;
			Invoke(() => result = MainForm.GetStringStream(name, false, "Remoting"));
			return result;
		}

		public int GetInterfaceType(string name)
		{
			int result = 0;
			Invoke(() => result = (int)MainForm.GetInterfaceType(name));
			return result;
		}

		/// <summary>
		/// Runs the call on the main form's thread.
		/// </summary>
		static void Invoke(Action call)
		{
			MainForm.RemotingInvoke(new VoidDelegate(call));
		}
	}
}
