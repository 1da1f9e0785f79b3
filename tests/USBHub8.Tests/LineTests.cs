/*
 * Tests that open hub lines through their Communication windows and check the device type each hub
 * reports, the exchange written to the window's info box, the errors the logger receives, and the
 * standby lock set from the View menu. Controls are found by walking the form's control tree.
 * Buttons are clicked by calling the protected OnClick through reflection. The info box is read
 * from a private field of Line. Open attaches the error collector before any button is clicked, so
 * messages logged while the lines open are not lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Forms;
using Xunit;
using TraceLevel = LORREVEX.Framework.Forms.TraceLevel;

namespace LORREVEX.Tests
{
    public class LineTests
    {
        /// <summary>
        /// Depth-first search: each child is tested before its own descendants. FirstOrDefault
        /// stops at the first non-null result, so the first Button in tree order whose Text equals
        /// text exactly is returned. The result is null when no control matches.
        /// </summary>
        static Button Button(Control control, string text)
        {
            return control.Controls.Cast<Control>()
                .Select(child => child is Button && child.Text == text ? (Button)child : Button(child, text))
                .FirstOrDefault(button => button != null);
        }

        /// <summary>
        /// PerformClick needs a shown window; OnClick raises Click as a click would.
        /// </summary>
        static void Click(Button button)
        {
            typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Clicks the Open button of each hub's communication window and returns the errors logged.
        /// </summary>
        static List<string> Open(USBHub8MainForm mainForm, int hubs)
        {
            List<string> errors = new List<string>();
            // Only Error and higher levels are kept. The handler stays attached to the logger
            // after Open returns.
            mainForm.Logger.LogEvent += (level, message) => { if (level >= LogLevel.Error) errors.Add(message); };
            for (int i = 0; i < hubs; i++)
            {
                // Hub i is the i-th Communication view of the main form, so the errors arrive in
                // hub order.
                Click(Button(TestProgram.View<Communication>(mainForm, i), "Open"));
            }
            return errors;
        }

        static string Log(Communication communication)
        {
            // The field is looked up on Line and read from the Communication instance, so GetValue
            // needs that instance to be a Line.
            return ((TextBox)typeof(Line).GetField("infoTextBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(communication)).Text;
        }

        [Fact]
        public void OpeningTheLineReadsRvForTheDeviceTypeAndLogsTheExchange()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("LINE3", "LINE2", "LINEV2"))
            {
                // Three hubs are opened, one for each name given to Start, and their errors are
                // collected in that order.
                List<string> errors = Open(mainForm, 3);

                Communication usb3 = TestProgram.View<Communication>(mainForm, 0);
                Assert.True(usb3.IsOpen());
                Assert.Equal(USBHubDeviceType.USB3, usb3.USBHubDeviceType);
                Assert.Contains("Write RV", Log(usb3));
                Assert.Contains("Read  V1.0 USB 3.0 HUB 8", Log(usb3));
                Assert.Equal(USBHubDeviceType.USB2, TestProgram.View<Communication>(mainForm, 1).USBHubDeviceType);
                // Of the three hubs, only the third one's answer is logged as an error, and it is
                // the only error.
                Assert.Equal(new[] { "Invalid device type: V2.0 USB 3.0 HUB 8" }, errors);
            }
        }

        [Fact]
        public void AHubInStandbyOrNotAnsweringIsLogged()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("STANDBY", "MUTE"))
            {
                // The order of the messages follows the order of the hubs in Start, because Open
                // clicks hub 0 before hub 1.
                Assert.Equal(new[] { "USB HUB 8 in standby", "USB HUB 8 not available" }, Open(mainForm, 2));
            }
        }

        [Fact]
        public void LockAndUnlockStandbyButtonFromTheViewMenuSetTheHubsLock()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("LOCK"))
            {
                ToolStripMenuItem view = mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "View");
                // The first entry of the View menu is the hub's submenu, and it holds the lock and
                // unlock items.
                ToolStripItemCollection hub = ((ToolStripMenuItem)view.DropDownItems[0]).DropDownItems;
                Communication communication = TestProgram.View<Communication>(mainForm);

                hub.Cast<ToolStripItem>().Single(item => item.Text == "Lock standby button").PerformClick();
                Assert.Contains("Write STS", Log(communication));
                // The lock state is read back through PortWrite: "S" after locking here, and "R"
                // after unlocking below.
                Assert.Equal("S", communication.PortWrite(TraceLevel.Normal, "", "DRST", "lock", 0, ""));

                hub.Cast<ToolStripItem>().Single(item => item.Text == "Unlock standby button").PerformClick();
                Assert.Equal("R", communication.PortWrite(TraceLevel.Normal, "", "DRST", "lock", 0, ""));
            }
        }
    }
}
