/*
 * Tests how hub names are resolved through the main form and its interface object. Fixed port
 * names with attributes select what a name answers to. Port comments act as alias names. A
 * card-name prefix such as "USBHub2." picks one hub when a name exists on several. Unknown names
 * and bad values give their own errors, and a second instance's calls go over the IPC channel. The
 * main form throws on errors, while USBHub8Interface keeps the error text for GetLastError.
 * LineOptions edits the live options of one hub, so a comment set there is a name at once.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Options;
using LORREVEX.USBHUB8;
using Xunit;
using TraceLevel = LORREVEX.Framework.Forms.TraceLevel;

namespace LORREVEX.Tests
{
    public class ScriptNameTests
    {
        static USBHub8LineOptions LineOptions(USBHub8MainForm mainForm, int hub)
        {
            return ((USBHub8OptionsData)mainForm.Options).USBHub8GlobalOptions.USBHub8LineOptions[hub];
        }

        [Fact]
        public void InterfaceObjectSwitchesReadsAndRaisesHubNamesAndTheWindowShowsTheCalls()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("NAMES"))
            {
                USBHub8Interface hub8 = (USBHub8Interface)mainForm.Interface;
                // Comment2 names the third port, as the check of USBPort3 after the Printer event
                // shows: comments count from 0, ports from 1.
                LineOptions(mainForm, 0).Comment2 = "Printer";

                hub8.SetValue("USBPort2.USB", "0");
                Assert.Equal(0, hub8.GetValue("USBPort2.USB.IsOn"));
                hub8.SetValue("USBPort2.USB", "1");
                Assert.Equal(1, hub8.GetValue("USBPort2.USB.IsOn"));
                hub8.SetEvent("Printer.USB.Off");
                Assert.Equal(0, hub8.GetValue("USBPort3.On"));
                Assert.Equal(27, hub8.GetValue("Temperature"));
                hub8.SetEvent("LockStandbyButton");
                // After the LockStandbyButton event, the stored lock reads back as "S".
                Assert.Equal("S", TestProgram.View<Communication>(mainForm).PortWrite(TraceLevel.Normal, "", "DRST", "stored lock", 0, ""));
                // An empty string means the calls above left no error.
                Assert.Equal("", hub8.GetLastError());

                ListView calls = mainForm.VirtualInterface.Controls.OfType<ListView>().Single();
                // Column 2 lists every name in call order, as given: "Printer.USB.Off", not the
                // port it resolved to.
                Assert.Equal(new[] { "USBPort2.USB", "USBPort2.USB.IsOn", "USBPort2.USB", "USBPort2.USB.IsOn", "Printer.USB.Off", "USBPort3.On", "Temperature", "LockStandbyButton" },
                    calls.Items.Cast<ListViewItem>().Select(item => item.SubItems[2].Text));
            }
        }

        [Fact]
        public void AttributesAfterAPortNameSelectWhatItAnswersTo()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("NAMES"))
            {
                // A bare port, a hub-prefixed port with .MUX, and "USBPort 2" with a space all
                // resolve. On and Off make a name settable as an event, and On is readable too.
                // Current is read-only, and Blink answers to nothing.
                Assert.Equal(VirtualInterfaceType.SetValue | VirtualInterfaceType.GetValue, mainForm.GetInterfaceType("USBPort2"));
                Assert.Equal(VirtualInterfaceType.SetValue | VirtualInterfaceType.GetValue, mainForm.GetInterfaceType("USBHub1.USBPort2.MUX"));
                Assert.Equal(VirtualInterfaceType.SetEvent | VirtualInterfaceType.GetValue, mainForm.GetInterfaceType("USBPort 2.USB.On"));
                Assert.Equal(VirtualInterfaceType.SetEvent, mainForm.GetInterfaceType("USBPort2.MUX.Off"));
                Assert.Equal(VirtualInterfaceType.GetValue, mainForm.GetInterfaceType("USBPort2.USB.Current"));
                Assert.Equal(VirtualInterfaceType.None, mainForm.GetInterfaceType("USBPort2.Blink"));
                // The list holds entries of the form "name:type;", each with its hub prefix.
                Assert.Contains("USBHub1.USBPort2.USB.IsOn:GetValue;", mainForm.GetString("InterfaceNames", false, "Test"));
            }
        }

        [Fact]
        public void NamesDefinedTwiceAreRejectedUnlessTheCardNameTellsThemApart()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("NAMESA", "NAMESB"))
            {
                // As the lines' auto open would.
                TestProgram.View<Communication>(mainForm, 0).OpenPort(false);
                TestProgram.View<Communication>(mainForm, 1).OpenPort(false);
                // Both hubs define Temperature, so the bare name throws and is typed Invalid,
                // while "USBHub2." picks the second hub.
                Exception twice = Assert.Throws<Exception>(() => mainForm.GetValue("Temperature", false, "Test"));
                Assert.Equal("Name \"Temperature\" duplicate defined", twice.Message);
                Assert.Equal(VirtualInterfaceType.Invalid, mainForm.GetInterfaceType("Temperature"));
                Assert.Equal(25, mainForm.GetValue("USBHub2.Temperature", false, "Test"));

                // A port's comment that repeats another port's fixed name: both ports answer.
                LineOptions(mainForm, 0).Comment0 = "USBPort2";
                twice = Assert.Throws<Exception>(() => mainForm.SetValue("USBHub1.USBPort2", "0", false, "Test"));
                Assert.Equal("Name \"USBHub1.USBPort2\" duplicate defined", twice.Message);
                // Written with a space, "USBPort 2" still reaches only the fixed port, which reads
                // 1.
                Assert.Equal(1, mainForm.GetValue("USBHub1.USBPort 2.USB.IsOn", false, "Test"));
            }
        }

        [Fact]
        public void UnknownNamesAndAnEmptyDriveLetterGiveTheirErrors()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start())
            {
                Assert.Equal("Name \"Nope\" not defined", Assert.Throws<NameNotDefinedException>(() => mainForm.GetValue("Nope", false, "Test")).Message);
                // A name unknown as a value is raised as an event, and that is unknown too.
                Assert.Throws<NameNotDefinedException>(() => mainForm.SetValue("Nope", "1", false, "Test"));
                // An empty drive letter is refused with its own message, not a name error.
                Assert.Equal("Invalid drive letter", Assert.Throws<Exception>(() => mainForm.SetValue("EjectUSBDrive", "", false, "Test")).Message);

                // The interface object keeps the error as the last error instead of throwing.
                USBHub8Interface hub8 = (USBHub8Interface)mainForm.Interface;
                // Returns without throwing and keeps the message for GetLastError.
                hub8.GetValue("Nope");
                Assert.Equal("Name \"Nope\" not defined", hub8.GetLastError());
            }
        }

        [Fact]
        public void AnotherInstanceReachesNamesAndErrorsOverTheIpcChannel()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("IPC"))
            {
                // The process id makes the channel name unique to this test host.
                string channel = "USBHub8.Tests." + Process.GetCurrentProcess().Id;
                mainForm.Options.GeneralOptions.Remoting = true;
                mainForm.Options.GeneralOptions.RemotingChannel = channel;
                // Reloading the options as a preset applies the remoting settings.
                mainForm.LoadPresetFromString(mainForm.Options.SaveToString(), string.Empty);

                // "//<channel>/<name>" goes out through the channel and comes back in through
                // RemotingInterface, as a call from another instance would.
                mainForm.SetValue("//" + channel + "/USBPort2.USB", "0", false, "Test");
                Assert.Equal(0, mainForm.GetValue("//" + channel + "/USBPort2.USB.IsOn", false, "Test"));
                Assert.Equal(22, mainForm.GetValue("//" + channel + "/Temperature", false, "Test"));
                Assert.Throws<NameNotDefinedException>(() => mainForm.GetValue("//" + channel + "/Nope", false, "Test"));
                ListView calls = mainForm.VirtualInterface.Controls.OfType<ListView>().Single();
                // Column 1 marks the calls that came in through remoting.
                Assert.Contains(calls.Items.Cast<ListViewItem>(), item => item.SubItems[1].Text == "Remoting" && item.SubItems[2].Text == "Temperature");

                // A call from another instance that comes while this window idles in its message
                // loop gets its error back, and does not wait for ever.
                Task<double> call = Task.Run(() => ((RemotingInterface)Activator.GetObject(typeof(RemotingInterface), "ipc://" + channel + "/RemotingInterface")).GetValue("Nope"));
                for (int i = 0; i < 500 && !call.IsCompleted; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // The task's AggregateException wraps the remote NameNotDefinedException. If the
                // call has not finished, Exception is null and the assert fails.
                Assert.IsType<NameNotDefinedException>(call.Exception?.InnerException);
            }
        }
    }
}
