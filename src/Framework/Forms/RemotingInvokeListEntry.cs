using System;
using System.Threading;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// One call queued by MainForm.RemotingInvoke: the delegate to run on the window's thread, its
	/// result or exception, and the event set once it has run.
	/// </summary>
	public class RemotingInvokeListEntry
	{
		public RemotingInvokeListEntry(Delegate method)
		{
			Delegate = method;
			Event = new ManualResetEvent(false);
		}

		public Delegate Delegate { get; private set; }

		public object Result { get; set; }

		public Exception Exception { get; set; }

		public ManualResetEvent Event { get; private set; }
	}
}
