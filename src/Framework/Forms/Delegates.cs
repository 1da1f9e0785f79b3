using System;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// Parameterless methods handed to Invoke and to the remoting invoke list, one per result type.
	/// </summary>
	public delegate void VoidDelegate();

	public delegate double DoubleDelegate();

	public delegate string StringDelegate();

	public delegate double[] DoubleArrayDelegate();

	public delegate string[] StringArrayDelegate();

	public delegate int IntDelegate();

	/// <summary>
	/// Thrown when no card and not the main form answers to a virtual interface name.
	/// </summary>
	public class NameNotDefinedException : Exception
	{
		public NameNotDefinedException(string message)
			: base(message)
		{
		}
	}
}
