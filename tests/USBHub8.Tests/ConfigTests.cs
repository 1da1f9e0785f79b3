/*
 * Tests the Config view of a running program. Each test starts the program with TestProgram.Start
 * and a name (CONFIG3, CONFIG2 or REFUSE), and each name leads to a different hub outcome. Private
 * controls of the view are reached by reflection through Field. Buttons are pressed through Click
 * without showing the window. Read sends a raw command through the Communication view and returns
 * the reply, so the tests check what the hub reports, not only what the view shows. A typical test
 * follows this order: Load, change controls, Save, then query the hub or a freshly started
 * program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Forms;
using Xunit;
using TraceLevel = LORREVEX.Framework.Forms.TraceLevel;

namespace LORREVEX.Tests
{
    public class ConfigTests
    {
        static T Field<T>(Config config, string name)
        {
            // If no private field has this name, GetField returns null and GetValue throws, so a
            // renamed field fails the test right here.
            return (T)typeof(Config).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(config);
        }

        static void Click(Config config, string text)
        {
            // Single throws unless there is exactly one table panel and one button with this text,
            // so a relabelled or duplicated button stops the test.
            Button button = config.Controls.OfType<LORREVEXTablePanel>().Single().Controls.OfType<Button>().Single(control => control.Text == text);
            // PerformClick needs a shown window; OnClick raises Click as a click would.
            typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        static string Read(USBHub8MainForm mainForm, string command)
        {
            // The reply comes back as a string, so the tests compare it with the exact text the
            // hub answers.
            return TestProgram.View<Communication>(mainForm).PortWrite(TraceLevel.Normal, "", command, "test", 0, "");
        }

        [Fact]
        public void SavedSettingsAreHeldByTheHubAndLoadedByANewView()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("CONFIG3"))
            {
                Config config = TestProgram.View<Config>(mainForm);
                Click(config, "Load");
                // The first program's Load must show the values that the second program later
                // expects to be changed.
                Assert.True(Field<CheckBox[]>(config, "usbOn")[1].Checked);
                Assert.True(Field<CheckBox>(config, "normalAfterPowerOn").Checked);

                // The changed indexes differ from array to array, so a save that mixed up ports or
                // arrays would show up in the second program's Load.
                Field<CheckBox[]>(config, "usbOn")[1].Checked = false;
                Field<CheckBox[]>(config, "muxOn")[0].Checked = true;
                Field<CheckBox[]>(config, "usbException")[3].Checked = true;
                Field<CheckBox[]>(config, "muxException")[4].Checked = true;
                Field<CheckBox[]>(config, "hostAlarm")[7].Checked = true;
                Field<ComboBox[]>(config, "chargingPort")[5].SelectedIndex = 3;
                Field<ComboBox[]>(config, "currentLimit")[6].SelectedIndex = 7;
                Field<CheckBox>(config, "normalAfterPowerOn").Checked = false;
                Field<CheckBox>(config, "restorePortsAfterStandby").Checked = true;
                Field<CheckBox>(config, "lockStandbyButton").Checked = true;
                Click(config, "Save");
                // Replies are read directly after Save, before the program closes, and compared as
                // exact strings.
                Assert.Equal("FD", Read(mainForm, "DRP"));
                Assert.Equal("7", Read(mainForm, "DRL6"));
                // The port is closed before this form is disposed and a second program is started
                // for the same name.
                TestProgram.View<Communication>(mainForm).ClosePort();
            }
            // A new program and a new view hold none of the first one's control state. Anything
            // Load shows here was stored by the first Save.
            using (USBHub8MainForm mainForm = TestProgram.Start("CONFIG3"))
            {
                Config config = TestProgram.View<Config>(mainForm);
                Click(config, "Load");
                Assert.False(Field<CheckBox[]>(config, "usbOn")[1].Checked);
                Assert.True(Field<CheckBox[]>(config, "muxOn")[0].Checked);
                Assert.True(Field<CheckBox[]>(config, "usbException")[3].Checked);
                Assert.True(Field<CheckBox[]>(config, "muxException")[4].Checked);
                Assert.True(Field<CheckBox[]>(config, "hostAlarm")[7].Checked);
                Assert.Equal(3, Field<ComboBox[]>(config, "chargingPort")[5].SelectedIndex);
                Assert.Equal(7, Field<ComboBox[]>(config, "currentLimit")[6].SelectedIndex);
                Assert.False(Field<CheckBox>(config, "normalAfterPowerOn").Checked);
                Assert.True(Field<CheckBox>(config, "restorePortsAfterStandby").Checked);
                Assert.True(Field<CheckBox>(config, "lockStandbyButton").Checked);
            }
        }

        [Fact]
        public void OnAUsb2HubTheCurrentLimitsAreLockedAndThePortModesAreSaved()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("CONFIG2"))
            {
                List<string> errors = new List<string>();
                // Only Error level and above is collected, so warnings do not fail the
                // Assert.Empty after Save.
                mainForm.Logger.LogEvent += (level, message) => { if (level >= LogLevel.Error) errors.Add(message); };
                Config config = TestProgram.View<Config>(mainForm);
                Click(config, "Load");
                // After Load on this hub, every current limit box and every host alarm box must be
                // disabled.
                Assert.All(Field<ComboBox[]>(config, "currentLimit"), limit => Assert.False(limit.Enabled));
                Assert.All(Field<CheckBox[]>(config, "hostAlarm"), alarm => Assert.False(alarm.Enabled));

                Field<ComboBox[]>(config, "chargingPort")[2].SelectedIndex = 1;
                Click(config, "Save");
                Assert.Empty(errors);
                // The reply matches the index chosen in the charging port box of port 2.
                Assert.Equal("1", Read(mainForm, "DRC2"));
            }
        }

        [Fact]
        public void AReplyOtherThanOkOnSaveIsLoggedAndTheRestIsNotStored()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("REFUSE"))
            {
                List<string> errors = new List<string>();
                mainForm.Logger.LogEvent += (level, message) => { if (level >= LogLevel.Error) errors.Add(message); };
                Config config = TestProgram.View<Config>(mainForm);
                Click(config, "Load");

                Field<CheckBox[]>(config, "usbOn")[0].Checked = false;
                Field<CheckBox[]>(config, "muxException")[0].Checked = true;
                Click(config, "Save");
                // Exactly one error is expected, with this exact message, so the save must not log
                // anything further after the refused reply.
                Assert.Equal(new[] { "Invalid set port standby exceptions response: error" }, errors);
                // These reads show what the hub holds after the refused save: FE for DRP and 00
                // for DRF.
                Assert.Equal("FE", Read(mainForm, "DRP"));
                Assert.Equal("00", Read(mainForm, "DRF"));
            }
        }
    }
}
