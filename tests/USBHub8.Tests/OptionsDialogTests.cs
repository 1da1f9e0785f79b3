/*
 * Tests for the Setup → Options dialog: OK applies a new hub count, names, port comments and a
 * chosen port; Cancel leaves the setup and the view instances as they were; and each hub page
 * writes to its own line options and renames its tree node at once. ShowOptions opens the modal
 * dialog from the menu. It performs the edit from the dialog's own message loop when that loop
 * first goes idle, then presses OK or Cancel. Any exception from the edit is rethrown after the
 * dialog has closed. Page and Hub select a page's tree node before returning a named control, as a
 * user would.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Options;
using Xunit;

namespace LORREVEX.Tests
{
    public class OptionsDialogTests
    {
        [Fact]
        public void SetupOptionsOkAddsHubThenNamesCommentsAndConnectsItFromThePortList()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("OPTS1"))
            {
                // Global page 0 holds the hub count. After OK, the View menu lists one entry per
                // hub under its default name.
                ShowOptions(mainForm, true, dialog => ((NumericUpDown)Page<USBHub8GlobalOptionsControlBase>(dialog, 0, "countNumericUpDown")).Value = 2);
                Assert.Equal(new[] { "USBHub1", "USBHub2" }, ViewMenu(mainForm));

                ShowOptions(mainForm, true, dialog =>
                {
                    Hub(dialog, 1, "titleTextBox").Text = "Bench hub";
                    Hub(dialog, 1, "port0TextBox").Text = "Camera";
                    ComboBox port = (ComboBox)Hub(dialog, 1, "serialNumberComboBox");
                    // Invokes the combo box's private drop-down handler, which fills the port list
                    // as opening the list would.
                    port.Parent.GetType().GetMethod("SerialNumberComboBoxDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(port.Parent, new object[] { port, EventArgs.Empty });
                    string[] listed = port.Items.Cast<string>().ToArray();
                    Assert.Contains("OPTS1", listed);
                    Assert.DoesNotContain("OTHER", listed);
                    port.SelectedItem = "OPTS2";
                });

                // The title replaces the default name in the View menu, and the hub's status view
                // is captioned with the title followed by " usb status".
                Assert.Equal(new[] { "USBHub1", "Bench hub" }, ViewMenu(mainForm));
                Assert.Equal("Bench hub usb status", TestProgram.View<USBHub8USBStatus>(mainForm, 1).Text);
                double connected;
                // The port's comment "Camera" now works as a name on the second hub. The call
                // returns 1 and also gives 1 through connected.
                Assert.Equal(1, TestProgram.View<Communication>(mainForm, 1).GetValue("Camera.IsConnected", out connected, false, false));
                Assert.Equal(1, connected);
            }
        }

        [Fact]
        public void SetupOptionsCancelKeepsOptionsAndViews()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("OPTC"))
            {
                // A string snapshot of the whole setup, compared after Cancel.
                string before = mainForm.GetSetup();
                USBHub8USBStatus view = TestProgram.View<USBHub8USBStatus>(mainForm);

                ShowOptions(mainForm, false, dialog =>
                {
                    ((NumericUpDown)Page<USBHub8GlobalOptionsControlBase>(dialog, 0, "countNumericUpDown")).Value = 3;
                    Hub(dialog, 0, "titleTextBox").Text = "Renamed";
                });

                Assert.Equal(before, mainForm.GetSetup());
                // Same instance: Cancel did not rebuild the views.
                Assert.Same(view, TestProgram.View<USBHub8USBStatus>(mainForm));
            }
        }

        [Fact]
        public void HubPageBindsToItsOwnLineThroughPercentAndNamesItsNode()
        {
            // Options are built in code and handed to the dialog as a saved string, without going
            // through the menu.
            USBHub8OptionsData options = new USBHub8OptionsData();
            options.USBHub8GlobalOptions.Count = 2;
            options.USBHub8GlobalOptions.USBHub8LineOptions[0].CardName = "Left";
            using (USBHub8MainForm mainForm = TestProgram.Start())
            using (USBHub8OptionsDialog dialog = new USBHub8OptionsDialog(mainForm, options.SaveToString()))
            {
                // Called before the pages are looked up through GetOptionBaseControl.
                dialog.SetupOptionsDialog(typeof(USBHub8OptionsData));
                USBHub8LineOptions[] lines = ((USBHub8OptionsData)dialog.OptionsData).USBHub8GlobalOptions.USBHub8LineOptions;
                USBHub8OptionsControl second = dialog.GetOptionBaseControl().OfType<USBHub8OptionsControl>().ElementAt(1);

                Assert.Equal("Left", Hub(dialog, 0, "titleTextBox").Text);
                // A hub without a CardName shows "USBHub 2", with a space.
                Assert.Equal("USBHub 2", Hub(dialog, 1, "titleTextBox").Text);
                Hub(dialog, 1, "port0TextBox").Text = "Camera";
                // Typing into the second page writes lines[1] at once, without OK, and leaves
                // lines[0] untouched.
                Assert.Equal("Camera", lines[1].Comment0);
                Assert.NotEqual("Camera", lines[0].Comment0);

                Hub(dialog, 1, "titleTextBox").Text = "Right";
                Assert.Equal("Right", second.TreeNode.Text);
                // An empty title puts the node back to the default "USBHub 2".
                Hub(dialog, 1, "titleTextBox").Text = string.Empty;
                Assert.Equal("USBHub 2", second.TreeNode.Text);
            }
        }

        /// <summary>
        /// Setup → Options... as a user clicks it: the modal dialog runs its own message loop, so
        /// the edit and the OK or Cancel click are made from that loop's first idle time.
        /// </summary>
        private static void ShowOptions(USBHub8MainForm mainForm, bool ok, Action<OptionsDialog> edit)
        {
            // An exception thrown inside the idle handler would surface in the dialog's loop, not
            // in the test, so it is kept here and rethrown later.
            Exception failure = null;
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                OptionsDialog dialog = Application.OpenForms.OfType<OptionsDialog>().FirstOrDefault();
                // Idle can fire before the dialog is shown. The handler then does nothing and
                // waits for a later idle.
                if (dialog != null && dialog.Visible)
                {
                    // Removed first, so the edit and the button click happen only once.
                    Application.Idle -= idle;
                    try
                    {
                        edit(dialog);
                    }
                    catch (Exception exception)
                    {
                        // A failed assert must still close the dialog, or the test never ends.
                        failure = exception;
                        ok = false;
                    }
                    (ok ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
                }
            };
            // A main window that an earlier test closed has left the end of a message loop on this
            // thread, which would end the dialog's loop at once.
            Application.DoEvents();
            // Subscribed before the click, because PerformClick does not return until the modal
            // dialog has closed.
            Application.Idle += idle;
            ToolStripMenuItem setup = mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "&Setup");
            setup.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == "&Options...").PerformClick();
            // Removed again in case the handler never found a visible dialog.
            Application.Idle -= idle;
            if (failure != null)
            {
                // Rethrows with the original stack trace of the failed assert.
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>
        /// The control of that name on the n-th hub page.
        /// </summary>
        private static Control Hub(OptionsDialog dialog, int n, string name)
        {
            return Page<USBHub8OptionsControl>(dialog, n, name);
        }

        /// <summary>
        /// The control of that name on the dialog's n-th page of type T, which is shown first, as
        /// when a user selects its node.
        /// </summary>
        private static Control Page<T>(OptionsDialog dialog, int n, string name)
        {
            // n counts only pages of type T, in the order GetOptionBaseControl yields them.
            // ElementAt throws when there are fewer.
            OptionsControl page = dialog.GetOptionBaseControl().OfType<T>().Cast<OptionsControl>().ElementAt(n);
            page.TreeNode.TreeView.SelectedNode = page.TreeNode;
            // The string indexer searches only the page's direct children and returns null when no
            // child has that name.
            return page.Controls[name];
        }

        private static string[] ViewMenu(USBHub8MainForm mainForm)
        {
            ToolStripMenuItem view = mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "View");
            return view.DropDownItems.Cast<ToolStripItem>().Select(item => item.Text).ToArray();
        }
    }
}
