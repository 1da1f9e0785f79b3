/*
 * Builds the USB hub variant of the program: it passes command-line arguments to the base Program,
 * assigns the interface, script, options dialog, options data and main form types to hub-specific
 * classes, then registers the Default, Config and Empty presets with a spacer between each.
 */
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
        /// Chains to the array constructor with null arguments.
        /// </summary>
        public USBHub8Program() : this(null) { }
        public USBHub8Program(string[] args) : base(args)
        {
            InterfaceType = typeof(USBHub8Interface);
            ScriptType = typeof(USBHub8Script);
            OptionsDialogType = typeof(USBHub8OptionsDialog);
            OptionsType = typeof(USBHub8OptionsData);
            MainFormType = typeof(USBHub8MainForm);

            // Inside a Program, bare Presets names the inherited preset list, hence the full name.
            AddPreset("Default", LORREVEX.Presets.Presets.Default);
            // Called between AddPreset calls, so the three presets are added in order with a space
            // between each pair.
            AddPresetSpace();
            AddPreset("Config", LORREVEX.Presets.Presets.Config);
            AddPresetSpace();
            AddPreset("Empty", LORREVEX.Presets.Presets.Empty);
        }
    }
}
