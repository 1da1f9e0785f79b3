using System.Runtime.InteropServices;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Interface;

namespace LORREVEX.USBHUB8
{
  /// <summary>
  /// The USB HUB 8 interface object (Program.InterfaceType), handed to scripts and COM clients.
  /// </summary>
  [ComVisible(true)]
  [Guid("855C874D-2520-4958-929B-92AD37443999")]
  [ProgId("LORREVEX.USBHub8")]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class USBHub8Interface : Interface
  {
    public USBHub8Interface(MainForm mainForm) : base(mainForm)
    {
    }
  }
}
