/*
 * Starts the program with its Default preset and checks the result. The preset should give one hub
 * and exactly one of each of its six views, with the USB status view docked. The View menu should
 * open with that hub's own submenu, which holds the standby lock and unlock items and the hub's
 * config entry.
 */
using System.Linq;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Options;
using Xunit;

namespace LORREVEX.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsDefaultPresetWithEachHubsViewsAndViewMenu()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start())
            {
                // The hub count is read from the program's options, so the options must be cast to
                // USBHub8OptionsData to reach the global hub settings.
                int hubs = ((USBHub8OptionsData)mainForm.Options).USBHub8GlobalOptions.Count;
                Assert.Equal(1, hubs);
                var forms = mainForm.GetLORREVEXForms();
                Assert.Single(forms.OfType<USBHub8USBStatus>());
                Assert.Single(forms.OfType<USBHub8Mux>());
                Assert.Single(forms.OfType<USBHub8Current>());
                Assert.Single(forms.OfType<USBHub8Temperature>());
                Assert.Single(forms.OfType<Communication>());
                Assert.Single(forms.OfType<Config>());
                Assert.True(forms.OfType<USBHub8USBStatus>().Single().DockPanel != null, "the Default preset docks the usb status view");

                ToolStripMenuItem view = mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "View");
                // This cast assumes the first View entry is the hub's submenu. Any item placed
                // ahead of it would fail the cast or the name check.
                ToolStripMenuItem hub = (ToolStripMenuItem)view.DropDownItems[0];
                Assert.Equal("USBHub1", hub.Text);
                string[] items = hub.DropDownItems.Cast<ToolStripItem>().Select(item => item.Text).ToArray();
                Assert.Contains("Lock standby button", items);
                Assert.Contains("Unlock standby button", items);
                Assert.Contains("USBHub1 config", items);
            }
        }
    }
}
