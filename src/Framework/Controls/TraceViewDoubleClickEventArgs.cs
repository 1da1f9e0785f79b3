/*
 * Carries one TraceViewMessage as event data; the constructor sets it, and code outside the class
 * cannot reassign it.
 */
using System;

namespace LORREVEX.Framework.Controls
{
  public class TraceViewDoubleClickEventArgs: EventArgs
  {
    public TraceViewMessage TraceLine { get; private set; }
    public TraceViewDoubleClickEventArgs(TraceViewMessage traceLine)
    {
      TraceLine = traceLine;
    }
  }
}
