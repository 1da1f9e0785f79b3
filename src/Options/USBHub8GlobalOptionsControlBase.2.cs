using System.Windows.Forms;

namespace LORREVEX.Options
{
    public partial class USBHub8GlobalOptionsControlBase : Framework.Options.OptionsControl
    {
        /// <summary>
        /// Options page for the device count, which the designer limits to 1 through 30.
        /// </summary>
        public USBHub8GlobalOptionsControlBase()
        {
            InitializeComponent();
        }
    }
}
