/*
 * Script object visible to COM, with no generated class interface, giving scripts typed access to
 * the USBHub8 interface.
 */
using System.Runtime.InteropServices;
using LORREVEX.Framework;
using LORREVEX.Framework.Interface;
using LORREVEX.Framework.Logger;
using LORREVEX.Framework.Options;

namespace LORREVEX.USBHUB8
{
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.None)]
  public class USBHub8Script : Script
  {
    public USBHub8Interface USBHub8
    {
      // The cast throws if Interface holds another type.
      get { return (USBHub8Interface)Interface; }
    }
  }
}
