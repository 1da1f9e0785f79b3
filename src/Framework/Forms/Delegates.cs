using System;
using System.Runtime.Serialization;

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
	/// Thrown when no card and not the main form answers to a virtual interface name. Serializable,
	/// so that it reaches a remoting caller as itself.
	/// </summary>
	[Serializable]
	public class NameNotDefinedException : Exception
	{
		public NameNotDefinedException(string message)
			: base(message)
		{
		}

		protected NameNotDefinedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
