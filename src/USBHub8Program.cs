using System.Windows.Forms;

using LORREVEX;
using LORREVEX.Forms;
using LORREVEX.Framework;
using LORREVEX.Options;
using LORREVEX.USBHUB8;
using LORREVEX.Presets;

namespace LORREVEX
{
    public class USBHub8Program : Program
    {
        /// <summary>
        /// Passes null, so the base constructor receives no command-line arguments.
        /// </summary>
        public USBHub8Program() : this(null) { }
        public USBHub8Program(string[] args) : base(args)
        {
            // The base constructor runs before these assignments and cannot see these types.
            InterfaceType = typeof(USBHub8Interface);
            ScriptType = typeof(USBHub8Script);
            OptionsDialogType = typeof(USBHub8OptionsDialog);
            OptionsType = typeof(USBHub8OptionsData);
            MainFormType = typeof(USBHub8MainForm);

            // Inside LORREVEX, bare Presets names the namespace, hence Presets.Presets.
            AddPreset("Default", Presets.Presets.Default);
            AddPresetSpace();
            AddPreset("Config", Presets.Presets.Config);
            AddPresetSpace();
            AddPreset("Empty", Presets.Presets.Empty);
        }
    }
}
