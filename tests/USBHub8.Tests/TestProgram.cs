using System;
using System.IO;
using System.Linq;
using LORREVEX.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Options;

namespace LORREVEX.Tests
{
    /// <summary>
    /// Starts the program as Program.MainLoop does, without the message loop, in a data folder of
    /// its own so that no saved options of an earlier run are loaded. The hub stand-in reads its
    /// hubs once a process, so every test's hub is listed here; each test uses hubs of its own.
    /// </summary>
    internal static class TestProgram
    {
        static TestProgram()
        {
            string data = Path.Combine(Path.GetTempPath(), "USBHub8.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Environment.SetEnvironmentVariable("USBHUB8_SIM", string.Join(";",
                "LINE3:B.445.3 USB 3.0 HUB 8",
                "LINE2:B.445.2 USB 2.0 HUB 8",
                "LINEV2:B.445.3 USB 3.0 HUB 8:version=2.0",
                "STANDBY:B.445.3 USB 3.0 HUB 8:standby=1",
                "MUTE:B.445.3 USB 3.0 HUB 8:mute=1",
                "VIEW3:B.445.3 USB 3.0 HUB 8:devices=05:overcurrent=10:current=12.3:temperature=31",
                "MUX3:B.445.3 USB 3.0 HUB 8:devices=05:overcurrent=10",
                "CURRENT3:B.445.3 USB 3.0 HUB 8:devices=05:overcurrent=10:current=12.3",
                "VIEW2:B.445.2 USB 2.0 HUB 8:devices=03",
                "COLD:B.445.3 USB 3.0 HUB 8:temperature=-7",
                "CONFIG3:B.445.3 USB 3.0 HUB 8",
                "CONFIG2:B.445.2 USB 2.0 HUB 8",
                "LOCK:B.445.3 USB 3.0 HUB 8",
                "REFUSE:B.445.3 USB 3.0 HUB 8:refuse=DE",
                "SCRIPT:B.445.3 USB 3.0 HUB 8:devices=FF:temperature=28",
                "SCRIPT2:B.445.3 USB 3.0 HUB 8:devices=FF",
                "NAMES:B.445.3 USB 3.0 HUB 8:devices=02:temperature=27",
                "NAMESA:B.445.3 USB 3.0 HUB 8",
                "NAMESB:B.445.3 USB 3.0 HUB 8",
                "IPC:B.445.3 USB 3.0 HUB 8:temperature=22",
                "OPTS1:B.445.3 USB 3.0 HUB 8",
                "OPTS2:B.445.2 USB 2.0 HUB 8:devices=01",
                "OPTC:B.445.3 USB 3.0 HUB 8",
                "OTHER:FT232R USB UART"));
        }

        public static USBHub8MainForm Start()
        {
            USBHub8Program program = new USBHub8Program();
            USBHub8MainForm mainForm = (USBHub8MainForm)Activator.CreateInstance(program.MainFormType, program);
            mainForm.LoadDefaultPreset();
            return mainForm;
        }

        /// <summary>
        /// Starts the program with the Default preset's layout and one active hub a port, each
        /// hub's Port naming a simulated hub; the lines open when the views first use them.
        /// </summary>
        public static USBHub8MainForm Start(params string[] ports)
        {
            USBHub8MainForm mainForm = Start();
            USBHub8OptionsData options = (USBHub8OptionsData)OptionsBase.LoadFromString(mainForm.Options.SaveToString(), typeof(USBHub8OptionsData));
            options.USBHub8GlobalOptions.Count = ports.Length;
            for (int i = 0; i < ports.Length; i++)
            {
                options.USBHub8GlobalOptions.USBHub8LineOptions[i].Port = ports[i];
                options.USBHub8GlobalOptions.USBHub8LineOptions[i].Active = true;
            }
            mainForm.LoadPresetFromString(options.SaveToString(), string.Empty);
            return mainForm;
        }

        public static T View<T>(USBHub8MainForm mainForm, int hub = 0)
        {
            return mainForm.GetLORREVEXForms().OfType<T>().ElementAt(hub);
        }
    }
}
