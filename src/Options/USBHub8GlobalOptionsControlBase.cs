/*
 * Options page with one box for the number of devices, from 1 to 30.
 */
using LORREVEX.Framework.Options;

namespace LORREVEX.Options
{
  public partial class USBHub8GlobalOptionsControlBase : OptionsControl
  {
    #region Construction and Initializing
    public USBHub8GlobalOptionsControlBase()
    {
      InitializeComponent();
    }
    #endregion Construction and Initializing
  }
}
