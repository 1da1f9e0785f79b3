using System;
using System.Runtime.InteropServices;

namespace LORREVEX.USBHUB8
{
    using Framework.Forms;
    using Framework.Interface;
    using Framework.Options;

    /// <summary>
    /// The implementation of the USBHUB8 Script.
    /// It just provides a USBHUB8 Attribute to get the instrument instance.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class USBHub8Script : Script
    {
        /// <summary>
        /// Gets the USB HUB 8 interface pointer.
        /// </summary>
        /// <remarks>
        /// This implementation ensures a typed access to the interface.
        /// </remarks>
        public USBHub8Interface USBHub8
        {
            get
            {
                // The cast throws InvalidCastException if the interface is of another type; a null
                // interface is returned as null.
                return (USBHub8Interface) this.Interface;
            }
        }
    }
}
