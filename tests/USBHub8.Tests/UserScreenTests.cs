/*
 * Covers user screens, the visualization designer, report views and the status light. Each test
 * starts the program with TestProgram.Start, edits a copy of its options and loads that copy back
 * as a preset. The helpers use reflection to reach private fields and protected handlers, so the
 * tests can drive the designer as the mouse and keyboard would. Every test disposes its main form.
 * The first test also writes a project file to the temp folder and deletes it at the end.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;
using LORREVEX.Options;
using Xunit;

namespace LORREVEX.Tests
{
    public class UserScreenTests
    {
        /// <summary>
        /// Saving the options to a string and loading them back gives the test a separate copy to
        /// change. Loading that copy as a preset sends the changes down the same path that a loaded
        /// file takes. HasReportData is set before the preset load.
        /// </summary>
        static USBHub8MainForm Start(Action<USBHub8OptionsData> setOptions, bool hasReportData = false)
        {
            USBHub8MainForm mainForm = TestProgram.Start();
            mainForm.HasReportData = hasReportData;
            USBHub8OptionsData options = (USBHub8OptionsData)OptionsBase.LoadFromString(mainForm.Options.SaveToString(), typeof(USBHub8OptionsData));
            setOptions(options);
            mainForm.LoadPresetFromString(options.SaveToString(), string.Empty);
            return mainForm;
        }

        /// <summary>
        /// Walks up the base types because reflection does not return private fields that a base
        /// class declares. If no type in the chain has the field, type becomes null and the next
        /// GetField call throws NullReferenceException.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// The handler is looked up by its name and by a single parameter of the event args'
        /// runtime type. So a MouseEventArgs finds OnMouseDown(MouseEventArgs) and a KeyEventArgs
        /// finds OnKeyDown(KeyEventArgs), inherited protected ones included.
        /// </summary>
        static void Raise(Control control, string handler, EventArgs e)
        {
            control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Clicks the screen's entry under Tools, Visualization, Designer. It then returns the last
        /// Designer in the main form's private list, taking that as the one the click just opened.
        /// </summary>
        static Designer OpenDesigner(USBHub8MainForm mainForm, string screen)
        {
            ToolStripMenuItem tools = mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "&Tools");
            ToolStripMenuItem visualization = tools.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == "Visualization");
            ToolStripMenuItem designerMenu = visualization.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == "Designer");
            designerMenu.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == screen).PerformClick();
            // This depends on the click appending the new designer to the end of the list.
            return Field<System.Collections.Generic.List<Designer>>(mainForm, "designers").Last();
        }

        /// <summary>
        /// Places two controls on a user screen, drags one of them, saves a project, reloads it and
        /// checks the result.
        /// </summary>
        [Fact]
        public void DesignerPlacesAndMovesControlsThatAreKeptThroughTheProject()
        {
            // A unique file name keeps tests that run in parallel from sharing a project file.
            string project = Path.Combine(Path.GetTempPath(), "UserScreenTests." + Guid.NewGuid().ToString("N") + ".xml");
            using (USBHub8MainForm mainForm = Start(options =>
            {
                options.ScriptEngineOptions.NumberUserScreens = 2;
                options.ScriptEngineOptions.ShowDesignerMenus = true;
            }))
            {
                ToolStripMenuItem tools = mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "&Tools");
                ToolStripMenuItem visualization = tools.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == "Visualization");
                string[] items = visualization.DropDownItems.Cast<ToolStripItem>().Select(item => item.Text).ToArray();
                Assert.Contains("UserScreen 1", items);
                Assert.Contains("UserScreen 2", items);

                Designer designer = OpenDesigner(mainForm, "UserScreen 1");
                ListBox types = Field<ListBox>(designer, "typesListBox");
                types.SelectedItem = "DigitalIoControlEx";
                Field<Button>(designer, "addButton").PerformClick();
                types.SelectedItem = "AnalogInputControl";
                Field<Button>(designer, "addButton").PerformClick();

                // The designer names placed controls after their type with a running number, so
                // the first switch is found as digitalIoControlEx1.
                Control placedSwitch = Field<Panel>(designer, "canvas").Controls["digitalIoControlEx1"];
                // The pointer moves 40 right and 20 down between mouse down and mouse up. The
                // expected (50,30) after the reload therefore means the switch was added at
                // (10,10).
                Raise(placedSwitch, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Raise(placedSwitch, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 45, 25, 0));
                Raise(placedSwitch, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 45, 25, 0));

                // Saving and then loading the same file shows that the placement survives the
                // project round trip, not just the live screen.
                mainForm.SavePreset(project, true);
                mainForm.LoadPresetFromFile(project, true);

                // The control is looked up both through Interface and directly on the main form.
                // Both must find controls on the reloaded screen.
                Control reloadedSwitch = mainForm.Interface.GetUserScreenControl("UserScreen 1", "digitalIoControlEx1");
                Assert.IsType<DigitalIoControlEx>(reloadedSwitch);
                Assert.Equal(new System.Drawing.Point(50, 30), reloadedSwitch.Location);
                Assert.IsType<AnalogInputControl>(mainForm.GetUserScreenControl("UserScreen 1", "analogInputControl1"));
                // UserScreen[1] is the second screen, which the designer never touched, so it must
                // stay empty.
                Assert.Empty(mainForm.UserScreen[1].GetControls());
            }
            File.Delete(project);
        }

        [Fact]
        public void DesignerDeleteRemovesTheSelectedControlAndGetControlThenThrows()
        {
            using (USBHub8MainForm mainForm = Start(options =>
            {
                options.ScriptEngineOptions.NumberUserScreens = 1;
                options.ScriptEngineOptions.ShowDesignerMenus = true;
                // The screen's CardName is what the designer menu shows, as OpenDesigner uses
                // "Panel" below. The lookup just after uses the DefaultName.
                options.ScriptEngineOptions.UserScreenOptions.Add(new UserScreenOptions { CardName = "Panel", DefaultName = "UserScreen 1" });
                options.ScriptEngineOptions.UserScreenOptions[0].UserControls.Add(new UserScreenControlOptions { TypeName = typeof(DigitalIoControlEx).FullName, Name = "pump", Size = new MainFormLayout.SizeInt(200, 25) });
                options.ScriptEngineOptions.UserScreenOptions[0].UserControls.Add(new UserScreenControlOptions { TypeName = typeof(AnalogInputControl).FullName, Name = "level", Location = new MainFormLayout.PointInt(0, 40), Size = new MainFormLayout.SizeInt(200, 25) });
            }))
            {
                Assert.IsType<DigitalIoControlEx>(mainForm.GetUserScreenControl("UserScreen 1", "pump"));

                Designer designer = OpenDesigner(mainForm, "Panel");
                // Mouse down on pump selects it, so the Delete key on the designer has a control
                // to remove.
                Raise(Field<Panel>(designer, "canvas").Controls["pump"], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Raise(designer, "OnKeyDown", new KeyEventArgs(Keys.Delete));

                // Assert.Throws matches the exact type, so the lookup must throw a plain
                // Exception, not a subclass.
                Assert.Throws<Exception>(() => mainForm.GetUserScreenControl("Panel", "pump"));
                // The deletion must reach both the live screen and the saved options, leaving only
                // level in each.
                Assert.Equal("level", mainForm.UserScreen[0].GetControls().Single().Name);
                Assert.Equal("level", mainForm.Options.ScriptEngineOptions.UserScreenOptions[0].UserControls.Single().Name);
            }
        }

        /// <summary>
        /// A report view holds one TabControl with a single DataGridView on each tab. This returns
        /// the grids in tab order.
        /// </summary>
        static DataGridView[] Grids(ReportView reportView)
        {
            return reportView.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(page => page.Controls.OfType<DataGridView>().Single()).ToArray();
        }

        [Fact]
        public void RegisteredUserDataReachesTheNamedReportView()
        {
            // The second argument sets HasReportData before the preset is loaded.
            using (USBHub8MainForm mainForm = Start(options => options.ScriptEngineOptions.NumberReportForms = 2, true))
            {
                // An empty name sends the data to ReportView[0]. Each anonymous-type property
                // becomes a column, and the null Current of the second row is still accepted.
                mainForm.RegisterUserData("", new[] { new { Port = 1, Current = (double?)12.5 }, new { Port = 2, Current = (double?)null } });
                DataGridView rows = Grids(mainForm.ReportView[0]).Single();
                Assert.Equal(2, rows.Rows.Count);
                Assert.Equal(12.5, rows.Rows[0].Cells["Current"].Value);
                Assert.Equal(2, rows.Rows[1].Cells["Port"].Value);

                DataSet dataSet = new DataSet();
                dataSet.Tables.Add("Ports").Columns.Add("Port", typeof(int));
                dataSet.Tables["Ports"].Rows.Add(7);
                dataSet.Tables.Add("Hubs").Columns.Add("Serial");
                // The name "ReportView1.Data" routes the DataSet to ReportView[1]. That view gets
                // one tab per table, titled with the table's name, in the order the tables were
                // added.
                mainForm.RegisterUserData("ReportView1.Data", dataSet);
                DataGridView[] tables = Grids(mainForm.ReportView[1]);
                Assert.Equal(new[] { "Ports", "Hubs" }, tables.Select(grid => ((TabPage)grid.Parent).Text));
                Assert.Equal(7, tables[0].Rows[0].Cells[0].Value);
                // ReportView[0] keeps its single grid, so data for one view does not add tabs to
                // another.
                Assert.Single(Grids(mainForm.ReportView[0]));

                // Plain strings have no properties to turn into columns, so they show up in a
                // single column named Value.
                mainForm.RegisterUserData("", new[] { "a", "b", "c" });
                Assert.Equal(new object[] { "a", "b", "c" }, Grids(mainForm.ReportView[0]).Single().Rows.Cast<DataGridViewRow>().Select(row => row.Cells["Value"].Value));
            }
        }

        /// <summary>
        /// The status light follows logging. Info leaves it green, a warning turns it yellow and an
        /// error turns it red. A later CriticalWarning does not bring it back down from red.
        /// </summary>
        [Fact]
        public void StatusLightTurnsYellowOnAWarningAndStaysRedAfterAnError()
        {
            using (USBHub8MainForm mainForm = Start(options => options.StatusLightOptions.Active = true))
            {
                Label light = mainForm.StatusLight.Controls.OfType<Label>().Single();
                Assert.Equal(System.Drawing.Color.LimeGreen, light.BackColor);
                mainForm.Logger.Log("test", LogLevel.Info, "info");
                Assert.Equal(System.Drawing.Color.LimeGreen, light.BackColor);
                mainForm.Logger.Log("test", LogLevel.Warning, "warning");
                Assert.Equal(System.Drawing.Color.Yellow, light.BackColor);
                mainForm.Logger.Log("test", LogLevel.Error, "error");
                Assert.Equal(System.Drawing.Color.Red, light.BackColor);
                mainForm.Logger.Log("test", LogLevel.CriticalWarning, "warning");
                Assert.Equal(System.Drawing.Color.Red, light.BackColor);
            }
        }
    }
}
