using System;
using System.IO;
using LORREVEX.Forms;

namespace LORREVEX.Tests
{
    /// <summary>
    /// Starts the program as Program.MainLoop does, without the message loop, in a data folder of
    /// its own so that no saved options of an earlier run are loaded.
    /// </summary>
    internal static class TestProgram
    {
        static TestProgram()
        {
            string data = Path.Combine(Path.GetTempPath(), "USBHub8.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        }

        public static USBHub8MainForm Start()
        {
            USBHub8Program program = new USBHub8Program();
            USBHub8MainForm mainForm = (USBHub8MainForm)Activator.CreateInstance(program.MainFormType, program);
            mainForm.LoadDefaultPreset();
            return mainForm;
        }
    }
}
