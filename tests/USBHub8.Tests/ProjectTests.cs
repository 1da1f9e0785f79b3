/*
 * Each test starts its own main form and drives it through menu items, context-menu items and
 * private handlers. Project files get unique temporary names and are deleted in finally blocks.
 * Hub returns the first line's options from the live options object, so asserts see what a preset
 * load, a click or a restart left there. Raise calls a private MainForm handler by name with a
 * null sender. The auto-save test also empties the shared auto-save folder of files matching
 * USBHub8*.xml before and after it runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Options;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace LORREVEX.Tests
{
    /// <summary>
    /// Projects (options XML with the window layout), the title's change markers, auto-save, the
    /// presets and the tray. The file dialogs are modal, so the tests hand the file name to what
    /// File → Save as / Load do with the chosen name; the timers don't fire without a message
    /// loop, so their handlers are called.
    /// </summary>
    public class ProjectTests
    {
        [Fact]
        public void SavedProjectLoadsBackHubNamesAndLayoutAfterTheEmptyPreset()
        {
            string file = ProjectFile();
            try
            {
                using (USBHub8MainForm mainForm = TestProgram.Start())
                {
                    // Works on a copy made by saving and reloading the current options, then
                    // applies the copy as a preset with an empty name.
                    USBHub8OptionsData options = (USBHub8OptionsData)OptionsBase.LoadFromString(mainForm.Options.SaveToString(), typeof(USBHub8OptionsData));
                    options.USBHub8GlobalOptions.USBHub8LineOptions[0].CardName = "Bench hub";
                    mainForm.LoadPresetFromString(options.SaveToString(), string.Empty);
                    // Docks the Communication view on the right, so the saved layout has a state
                    // to restore.
                    TestProgram.View<Communication>(mainForm).Show(mainForm.DockPanel, DockState.DockRight);
                    mainForm.SavePreset(file, true);
                    mainForm.AdjustLastLoadedOptions();

                    // The Empty preset resets the name to its default and removes the
                    // Communication view from the dock panel.
                    Preset(mainForm, "Empty").PerformClick();
                    Assert.Equal("USBHub1", Hub(mainForm).CardName);
                    Assert.Null(TestProgram.View<Communication>(mainForm).DockPanel);

                    // Loading the file brings back both the options and the layout, and the title
                    // ends with the file name in parentheses.
                    mainForm.LoadPresetFromFile(file, true);
                    Assert.Equal("Bench hub", Hub(mainForm).CardName);
                    Assert.Equal(DockState.DockRight, TestProgram.View<Communication>(mainForm).DockHandler.DockState);
                    Assert.Equal(DockState.Document, TestProgram.View<USBHub8USBStatus>(mainForm).DockHandler.DockState);
                    Assert.EndsWith("(" + Path.GetFileName(file) + ")", mainForm.Text);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ClosingWritesTheDefaultOptionsThatTheNextStartLoads()
        {
            string defaultFile = null;
            try
            {
                using (USBHub8MainForm mainForm = TestProgram.Start())
                {
                    // The default options file sits in the program's data path.
                    defaultFile = Path.Combine(mainForm.Program.DataPath, "USBHub8Options.xml");
                    // Turns the index off. The next start must read false, so the change can only
                    // have come from the file written when the form closed.
                    ViewMenuItem(TestProgram.View<USBHub8USBStatus>(mainForm), "Index visible").PerformClick();
                    // Close writes the default file, and the using block then disposes the form.
                    mainForm.Close();
                }
                Assert.True(File.Exists(defaultFile));
                using (USBHub8MainForm mainForm = TestProgram.Start())
                {
                    Assert.False(Hub(mainForm).USBStatusIndexVisible);
                }
            }
            finally
            {
                // Every other test starts from the Default preset.
                File.Delete(defaultFile);
            }
        }

        [Fact]
        public void TitleMarksALayoutChangeWithPlusAnOptionsChangeWithStarAndSaveClearsThem()
        {
            string file = ProjectFile();
            try
            {
                using (USBHub8MainForm mainForm = TestProgram.Start())
                {
                    mainForm.SavePreset(file, true);
                    mainForm.AdjustLastLoadedOptions();
                    string title = mainForm.Text;
                    // The title is updated on the timer's tick. With nothing changed since the
                    // save, the title stays the same.
                    Raise(mainForm, "TimerTick");
                    Assert.Equal(title, mainForm.Text);

                    // Showing the main menu changes only the layout, which the title marks with
                    // "+".
                    mainForm.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "Show main menu").PerformClick();
                    Raise(mainForm, "TimerTick");
                    Assert.Equal(title + "+", mainForm.Text);

                    // An options change is marked with "*", which replaces the "+".
                    ViewMenuItem(TestProgram.View<USBHub8USBStatus>(mainForm), "Index visible").PerformClick();
                    Raise(mainForm, "TimerTick");
                    Assert.Equal(title + "*", mainForm.Text);

                    // Save writes to the file saved last, clears the marker, and the file now
                    // holds the changed value.
                    mainForm.GetSaveMenu().PerformClick();
                    Raise(mainForm, "TimerTick");
                    Assert.Equal(title, mainForm.Text);
                    Assert.Contains("<USBStatusIndexVisible>false</USBStatusIndexVisible>", File.ReadAllText(file));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AutoSaveWritesOnlyAChangedSetupAndKeepsTheLastTenFiles()
        {
            // The folder of the test host's auto-saves, emptied of this program's files first.
            string folder = Path.Combine(Application.CommonAppDataPath, "AutoSave");
            // The folder is created if it is missing and emptied of this program's files.
            Directory.CreateDirectory(folder);
            DeleteAutoSaves(folder);
            string[] old = new string[10];
            try
            {
                for (int i = 0; i < old.Length; i++)
                {
                    old[i] = Path.Combine(folder, "USBHub8_old" + i + ".xml");
                    // Ten empty files stand in for earlier saves. The 20 ms pauses give them
                    // distinct times, so old[0] is the oldest.
                    File.WriteAllText(old[i], string.Empty);
                    Thread.Sleep(20);
                }

                using (USBHub8MainForm mainForm = TestProgram.Start())
                {
                    // Two ticks with an unchanged setup must write nothing. The half-second wait
                    // lets any write appear before the check, because the polling below shows that
                    // a save can finish after the tick returns.
                    Raise(mainForm, "AutoSaveTimerTick");
                    Raise(mainForm, "AutoSaveTimerTick");
                    Thread.Sleep(500);
                    Assert.Equal(old.OrderBy(name => name), Directory.GetFiles(folder, "USBHub8*.xml").OrderBy(name => name));

                    ViewMenuItem(TestProgram.View<USBHub8USBStatus>(mainForm), "Index visible").PerformClick();
                    Raise(mainForm, "AutoSaveTimerTick");
                    string[] files = Directory.GetFiles(folder, "USBHub8*.xml");
                    // Polls for up to 100 × 100 ms = 10 s until a file appears that is not one of
                    // the ten old ones.
                    for (int wait = 0; wait < 100 && files.All(file => old.Contains(file)); wait++)
                    {
                        Thread.Sleep(100);
                        files = Directory.GetFiles(folder, "USBHub8*.xml");
                    }

                    // 10 files: the nine newest old ones plus the new save. The oldest, old[0],
                    // was deleted to keep the count at ten.
                    Assert.Equal(10, files.Length);
                    Assert.DoesNotContain(old[0], files);
                    string saved = files.Single(file => !old.Contains(file));
                    // Polls for up to 5 s until the closing root tag shows that the file has been
                    // fully written.
                    for (int wait = 0; wait < 50 && !File.ReadAllText(saved).Contains("</USBHub8OptionsData>"); wait++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Contains("<USBStatusIndexVisible>false</USBStatusIndexVisible>", File.ReadAllText(saved));
                }
            }
            finally
            {
                DeleteAutoSaves(folder);
            }
        }

        [Fact]
        public void ConfigPresetDocksTheConfigViewInsteadOfTheStatusViews()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start())
            {
                Preset(mainForm, "Config").PerformClick();

                Assert.Equal(DockState.Document, TestProgram.View<Config>(mainForm).DockHandler.DockState);
                Assert.Equal(DockState.DockBottom, TestProgram.View<Communication>(mainForm).DockHandler.DockState);
                Assert.Null(TestProgram.View<USBHub8USBStatus>(mainForm).DockPanel);
            }
        }

        [Fact]
        public void HideGoesToTheTrayAndAClickOnTheTrayIconShowsTheWindowAgain()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start())
            {
                // Shown first, so that Hide has a visible window to take to the tray.
                mainForm.Show();
                ToolStripMenuItem file = (ToolStripMenuItem)mainForm.MainMenuStrip.Items[0];
                file.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "&Hide").PerformClick();
                // The tray icon is a private field of MainForm.
                NotifyIcon tray = (NotifyIcon)typeof(MainForm).GetField("notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
                Assert.False(mainForm.Visible);
                Assert.True(tray.Visible);

                Raise(mainForm, "NotifyIconClick");
                Assert.True(mainForm.Visible);
                Assert.False(tray.Visible);
            }
        }

        static string ProjectFile()
        {
            // Format "N" gives 32 hex digits without hyphens, so each call gives a new file name.
            return Path.Combine(Path.GetTempPath(), "USBHub8.Tests.Project." + Guid.NewGuid().ToString("N") + ".xml");
        }

        static void DeleteAutoSaves(string folder)
        {
            // Only files matching USBHub8*.xml are removed, so other programs' auto-saves are
            // kept.
            foreach (string file in Directory.GetFiles(folder, "USBHub8*.xml"))
            {
                File.Delete(file);
            }
        }

        static USBHub8LineOptions Hub(MainForm mainForm)
        {
            return ((USBHub8OptionsData)mainForm.Options).USBHub8GlobalOptions.USBHub8LineOptions[0];
        }

        static ToolStripItem Preset(MainForm mainForm, string name)
        {
            return mainForm.GetPresetsMenu().DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == name);
        }

        /// <summary>
        /// An item of the view's own context menu (right click on the view).
        /// </summary>
        static ToolStripItem ViewMenuItem(Control view, string text)
        {
            // The first direct child of the view that has a context menu.
            Control owner = view.Controls.Cast<Control>().First(control => control.ContextMenuStrip != null);
            return owner.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == text);
        }

        /// <summary>
        /// Calls one of the main window's private event handlers (a timer's Tick, the tray icon's
        /// Click), as the message loop would.
        /// </summary>
        static void Raise(MainForm mainForm, string handler)
        {
            // The handler gets a null sender and empty event arguments.
            typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mainForm, new object[] { null, EventArgs.Empty });
        }
    }
}
