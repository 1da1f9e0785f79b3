/*
 * Runs the hub views against simulated hubs. Each test opens the hub's line through the
 * Communication view, shows a view and calls its timer handler once, then checks the view's
 * controls. It also checks the hub's raw replies to commands sent through Communication.PortWrite.
 * Private fields and protected handlers are reached by reflection. Images are checked pixel by
 * pixel against the program's own bitmap resources.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Visualization;
using LORREVEX.Options;
using Xunit;

namespace LORREVEX.Tests
{
    /// <summary>
    /// The four hub views against simulated hubs of their own (TestProgram): USB3 hubs with
    /// devices on ports 1 and 3 and overcurrent on port 5 (VIEW3, MUX3; CURRENT3 draws 12.3 mA a
    /// port), COLD at -7 degrees and the USB2 hub VIEW2. A hub starts with all ports on and the
    /// multiplexer off; a line stays open once opened, so no two tests share a hub.
    /// </summary>
    public class ViewTests
    {
        [Fact]
        public void UsbStatusClicksSwitchTheHubsPortsAndEachPortShowsItsFlagsImage()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("VIEW3"))
            {
                USBHub8USBStatus view = Poll<USBHub8USBStatus>(mainForm);
                DigitalIoControlEx[] ports = Field<DigitalIoControlEx[]>(view, "digitalIoControls");
                // Without comments each port is a fixed column: the last ones are scrolled to.
                Field<ToolStripMenuItem>(view, "commentVisibleToolStripMenuItem").PerformClick();
                LORREVEXTablePanel panel = Field<LORREVEXTablePanel>(view, "lorrevexTablePanel");
                // With the comment column hidden, port 8 lies outside the panel's client area
                // until it is scrolled into view.
                Assert.False(panel.ClientRectangle.Contains(ports[7].Bounds));
                panel.ScrollControlIntoView(ports[7]);
                Assert.True(panel.ClientRectangle.Contains(ports[7].Bounds));

                // All ports start on, so each click switches that port off. That leaves 4, 6, 7
                // and 8 off, as the state assertion below expects.
                foreach (int port in new[] { 4, 6, 7, 8 })
                {
                    Click(ports[port - 1]);
                }

                // RP asks the hub for its port state after the clicks. The reply has to agree with
                // the OutputState values checked next.
                Assert.Equal("17", Hub(mainForm, "RP"));
                Assert.Equal(new[] { true, true, true, false, true, false, false, false }, ports.Select(port => port.OutputState));
                // switched on, powered and with a device / powered / in overcurrent
                Assert.True(SameImage("green_on_16", ports[0].OutputOnImage));
                Assert.True(SameImage("green_off_16", ports[1].OutputOnImage));
                Assert.True(SameImage("green_on_16", ports[2].OutputOnImage));
                Assert.True(SameImage("red_on_16", ports[4].OutputOnImage));
            }
        }

        [Fact]
        public void MultiplexerClicksSwitchTheHubsMultiplexerAndOverloadShowsRedOverOn()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("MUX3"))
            {
                // Per the simulated hub, a device is on port 1 and port 5 is in overcurrent.
                USBHub8Mux view = Poll<USBHub8Mux>(mainForm);
                DigitalIoControlEx[] ports = Field<DigitalIoControlEx[]>(view, "digitalIoControls");

                Click(ports[0]);
                Click(ports[4]);
                // A second tick after the clicks refreshes the images, so they reflect the
                // switched multiplexer and not the state polled before it.
                Tick(view);

                // RM reads the hub's multiplexer state after ports 1 and 5 were switched on.
                Assert.Equal("11", Hub(mainForm, "RM"));
                Assert.True(ports[0].OutputState);
                Assert.True(SameImage("yellow_on_16", ports[0].OutputOnImage));
                Assert.True(ports[4].OutputState);
                // Port 5 is both on and overloaded. Red wins over the yellow that port 1 shows
                // when it is merely on.
                Assert.True(SameImage("red_on_16", ports[4].OutputOnImage));
            }
        }

        [Fact]
        public void CurrentShowsEachPortsMilliampsWithItsTenth()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("CURRENT3"))
            {
                AnalogInputControl[] ports = Field<AnalogInputControl[]>(Poll<USBHub8Current>(mainForm), "analogInputControls");

                // The third argument rounds both values to six decimal places, so 12.3 compares
                // equal despite floating-point error.
                Assert.Equal(12.3, ports[0].Value, 6);
                Assert.Equal(0.0, ports[1].Value, 6);
                Assert.All(ports, port => Assert.True(port.Enabled));
            }
        }

        [Fact]
        public void TemperatureShowsTheHubsDegreesBelowZero()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("COLD"))
            {
                AnalogInputControl temperature = Field<AnalogInputControl[]>(Poll<USBHub8Temperature>(mainForm), "analogInputControls")[0];

                Assert.Equal(-7.0, temperature.Value);
                Assert.True(temperature.Enabled);
            }
        }

        /// <summary>
        /// A USB 2.0 hub still reports devices and takes multiplexer commands. Its current and
        /// temperature controls stay at zero and disabled.
        /// </summary>
        [Fact]
        public void Usb2HubShowsPortsAndMultiplexerWhileCurrentAndTemperatureStayDisabledAtZero()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("VIEW2"))
            {
                DigitalIoControlEx[] ports = Field<DigitalIoControlEx[]>(Poll<USBHub8USBStatus>(mainForm), "digitalIoControls");
                Assert.True(SameImage("green_on_16", ports[1].OutputOnImage));
                Assert.True(SameImage("green_off_16", ports[2].OutputOnImage));

                DigitalIoControlEx[] mux = Field<DigitalIoControlEx[]>(Poll<USBHub8Mux>(mainForm), "digitalIoControls");
                // The third multiplexer control is port 3. RM then reads back the state with only
                // that port on.
                Click(mux[2]);
                Assert.Equal("04", Hub(mainForm, "RM"));

                AnalogInputControl[] currents = Field<AnalogInputControl[]>(Poll<USBHub8Current>(mainForm), "analogInputControls");
                AnalogInputControl[] temperature = Field<AnalogInputControl[]>(Poll<USBHub8Temperature>(mainForm), "analogInputControls");
                Assert.All(currents.Concat(temperature), control =>
                {
                    Assert.Equal(0.0, control.Value);
                    Assert.False(control.Enabled);
                });
            }
        }

        [Fact]
        public void VisibilityMenusApplyToTheirViewAndAreRestoredFromTheOptions()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start())
            {
                string[] names = { "USBStatus", "Multiplexer", "Current", "Temperature" };
                Type[] views = { typeof(USBHub8USBStatus), typeof(USBHub8Mux), typeof(USBHub8Current), typeof(USBHub8Temperature) };
                USBHub8LineOptions options = ((USBHub8OptionsData)mainForm.Options).USBHub8GlobalOptions.USBHub8LineOptions[0];

                // USB status and current hide the index, multiplexer and temperature the comment;
                // only the option of the view's own name follows.
                for (int i = 0; i < views.Length; i++)
                {
                    Form view = mainForm.GetLORREVEXForms().Single(form => form.GetType() == views[i]);
                    // Even views, USB status and current, hide the index. Odd views, multiplexer
                    // and temperature, hide the comment.
                    string hidden = i % 2 == 0 ? "IndexVisible" : "CommentVisible";
                    string shown = i % 2 == 0 ? "CommentVisible" : "IndexVisible";
                    // The menu field name is the option name with a lowercase first letter. For
                    // example, "IndexVisible" gives indexVisibleToolStripMenuItem.
                    Field<ToolStripMenuItem>(view, char.ToLower(hidden[0]) + hidden.Substring(1) + "ToolStripMenuItem").PerformClick();

                    // The table's first control has a property of the same name, and that property
                    // must have turned false.
                    Control control = Field<LORREVEXTablePanel>(view, "lorrevexTablePanel").Controls[0];
                    Assert.False((bool)control.GetType().GetProperty(hidden).GetValue(control));
                    // The line option takes the view's name as a prefix, such as
                    // USBStatusIndexVisible. Only that option changes, while
                    // USBStatusCommentVisible stays true.
                    Assert.False(Option(options, names[i] + hidden));
                    Assert.True(Option(options, names[i] + shown));
                }

                // Reloading the saved options checks that the menus and the panel are rebuilt from
                // the options, not left as they were.
                mainForm.LoadPresetFromString(mainForm.Options.SaveToString(), string.Empty);

                for (int i = 0; i < views.Length; i++)
                {
                    Form view = mainForm.GetLORREVEXForms().Single(form => form.GetType() == views[i]);
                    bool indexHidden = i % 2 == 0;
                    // Sizable follows the view's own comment option.
                    Assert.Equal(!indexHidden, Field<ToolStripMenuItem>(view, "indexVisibleToolStripMenuItem").Checked);
                    Assert.Equal(indexHidden, Field<ToolStripMenuItem>(view, "commentVisibleToolStripMenuItem").Checked);
                    Assert.Equal(indexHidden, Field<LORREVEXTablePanel>(view, "lorrevexTablePanel").Sizable);
                }
            }
        }

        /// <summary>
        /// Opens the hub's line, brings the view to the front as a user does and lets its timer
        /// tick once.
        /// </summary>
        static T Poll<T>(USBHub8MainForm mainForm) where T : DockForm
        {
            // The line has to be open before the timer polls, or the tick has no hub to read.
            TestProgram.View<Communication>(mainForm).OpenPort(false);
            mainForm.Show();
            T view = TestProgram.View<T>(mainForm);
            // The view is shown into the USB status view's DockPanel, and Visible is asserted
            // before the tick runs.
            view.Show(TestProgram.View<USBHub8USBStatus>(mainForm).DockPanel);
            Assert.True(view.Visible);
            Tick(view);
            return view;
        }

        static void Tick(DockForm view)
        {
            // Calls the private TimerTick directly, with a null sender, so a poll happens at once
            // instead of waiting for the timer.
            view.GetType().GetMethod("TimerTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { null, EventArgs.Empty });
        }

        static string Hub(USBHub8MainForm mainForm, string command)
        {
            // Sends a raw command through the Communication view and returns the hub's reply text.
            // The other two arguments are passed empty.
            return TestProgram.View<Communication>(mainForm).PortWrite(TraceLevel.Normal, string.Empty, command, string.Empty);
        }

        /// <summary>
        /// A left click on the control, as the mouse gives it.
        /// </summary>
        static void Click(Control control)
        {
            // The method is looked up on Control, but Invoke dispatches virtually, so an
            // OnMouseClick override on the control runs.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
        }

        static T Field<T>(object target, string name)
        {
            // Only fields reachable from the runtime type are found, so a private field declared
            // in a base class is not. A missing field ends in a NullReferenceException.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        static bool Option(USBHub8LineOptions options, string name)
        {
            // Reads a bool line option by its property name, for example MultiplexerIndexVisible.
            return (bool)typeof(USBHub8LineOptions).GetProperty(name).GetValue(options);
        }

        /// <summary>
        /// Whether image has every pixel of the program's bitmap resource of that name.
        /// </summary>
        static bool SameImage(string name, Image image)
        {
            // The expected image comes from the program assembly's resources under the given name.
            Bitmap expected = (Bitmap)new ResourceManager("LORREVEX.Properties.Resources", typeof(USBHub8MainForm).Assembly).GetObject(name);
            Bitmap actual = (Bitmap)image;
            // Sizes are compared first. Then each index i is walked as the pixel (i % width, i /
            // width): with a width of 16, i = 17 is pixel (1,1).
            return actual.Size == expected.Size && Enumerable.Range(0, expected.Width * expected.Height)
                .All(i => actual.GetPixel(i % expected.Width, i / expected.Width) == expected.GetPixel(i % expected.Width, i / expected.Width));
        }
    }
}
