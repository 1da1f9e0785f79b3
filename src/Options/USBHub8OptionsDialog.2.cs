using System.Windows.Forms;

namespace LORREVEX.Options
{
    using Framework.Forms;
    using Framework.Options;

    public partial class USBHub8OptionsDialog : OptionsDialog
    {
        private USBHub8GlobalOptionsControlBase usbHub8GlobalOptionsControlBase;
        private USBHub8OptionsControl[] usbHub8OptionsControls;

        public USBHub8OptionsDialog(MainForm mainForm, string defaultFileName) : base(mainForm, defaultFileName)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// This function completes the initialization the dialog and creates all dependend 
        /// controls of the instrument.
        /// </summary>
        public override void InitializeDialog()
        {
            try
            {
                // 30 matches the upper limit of the device count control.
                this.usbHub8OptionsControls = new USBHub8OptionsControl[30];

                this.usbHub8GlobalOptionsControlBase = new USBHub8GlobalOptionsControlBase();
                AddOptionsControl(this.usbHub8GlobalOptionsControlBase);

                var lineOptions = ((USBHub8OptionsData)OptionsData).USBHub8GlobalOptions;
                // USBHub8LineOptions must hold at least Count entries.
                for (var i = 0; i < lineOptions.Count; i++)
                {
                    // Empty card names get a default numbered from 1: instance 0 becomes "USBHub
                    // 1".
                    if (lineOptions.USBHub8LineOptions[i].CardName == string.Empty)
                        lineOptions.USBHub8LineOptions[i].CardName = "USBHub " + (i + 1);
                    this.usbHub8OptionsControls[i] = new USBHub8OptionsControl
                    {
                        InstanceNumber = i,
                        InstanceName = "USBHub " + (i + 1)
                    };
                    AddOptionsControl(this.usbHub8OptionsControls[i]);
                }
            }
            // ReSharper disable EmptyGeneralCatchClause
            catch
            // ReSharper restore EmptyGeneralCatchClause
            {
            }
        }
    }
}
