/*
 * Tests for the script window, reached through Tools → Script. A script is compiled and run,
 * switches a hub port, and writes to the output list. Compile errors and exceptions thrown by a
 * script appear in the output and in the error log. Stop ends a script that never returns. A
 * script saved with the project, with run-at-start-up checked, runs again when the project is
 * loaded. The helpers find the single editor TextBox and the single output ListBox among all
 * descendants of the script window. WaitForEnd pumps messages until mainForm.Script becomes null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LORREVEX.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Options;
using Xunit;

namespace LORREVEX.Tests
{
    public class ScriptEngineTests
    {
        /// <summary>
        /// The exact text, tabs and line feeds included, is compared later with the script stored
        /// in the setup.
        /// </summary>
        const string SwitchPort1 =
            "public class S : USBHub8Script\n" +
            "{\n" +
            "\tpublic override void Run()\n" +
            "\t{\n" +
            "\t\tUSBHub8.SetValue(\"USBPort1.USB\", \"1\");\n" +
            "\t\tThread.Sleep(100);\n" +
            "\t\tLog(\"IsOn \" + USBHub8.GetValue(\"USBPort1.USB.IsOn\"));\n" +
            "\t}\n" +
            "}\n";

        [Fact]
        public void RunCompilesTheScriptAndItSwitchesThePort()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start("SCRIPT"))
            {
                Editor(mainForm).Text = SwitchPort1;
                ScriptMenu(mainForm, "Run").PerformClick();
                WaitForEnd(mainForm);
                Assert.Contains("IsOn 1", Output(mainForm));
                // After the run, the hub's interface reports port 1 as on.
                Assert.Equal(1.0, mainForm.Interface.GetValue("USBPort1.USB.On"));
            }
        }

        [Fact]
        public void CompileErrorsAndScriptExceptionsShowInTheWindowAndTheLog()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start())
            {
                List<string> logged = new List<string>();
                mainForm.Logger.LogEvent += (level, message) => { if (level == LogLevel.Error) logged.Add(message); };

                // Line 3 lacks its value.
                Editor(mainForm).Text = "public class S : USBHub8Script\n{\n\tint i = ;\n}\n";
                ScriptMenu(mainForm, "Run").PerformClick();
                // A compile failure starts no script, and the output holds a single line that
                // begins with the error's position.
                Assert.Null(mainForm.Script);
                Assert.StartsWith("Line 3, column 9: ", Output(mainForm).Single());
                // The same message also goes to the log as an error.
                Assert.Contains(Output(mainForm).Single(), logged);

                Editor(mainForm).Text = "public class S { }\n";
                ScriptMenu(mainForm, "Run").PerformClick();
                // A class that does not derive from USBHub8Script compiles, but it is refused with
                // this fixed message.
                Assert.Equal("The script holds no class derived from USBHub8Script.", Output(mainForm).Single());

                Editor(mainForm).Text = "public class S : USBHub8Script { public override void Run() { throw new InvalidOperationException(\"no hub\"); } }\n";
                ScriptMenu(mainForm, "Run").PerformClick();
                WaitForEnd(mainForm);
                // One more pass of the message loop before the output is read. Its last line is
                // the exception's message after "Script 1: ".
                Application.DoEvents();
                Assert.Equal("Script 1: no hub", Output(mainForm).Last());
                Assert.Contains("Script 1: no hub", logged);
            }
        }

        [Fact]
        public void StopEndsALoopingScript()
        {
            using (USBHub8MainForm mainForm = TestProgram.Start())
            {
                // The loop never ends by itself. Script is non-null right after Run, so the run
                // does not block the menu click.
                Editor(mainForm).Text = "public class S : USBHub8Script { public override void Run() { while (true) Thread.Sleep(20); } }\n";
                ScriptMenu(mainForm, "Run").PerformClick();
                Assert.NotNull(mainForm.Script);
                ScriptMenu(mainForm, "Stop").PerformClick();
                WaitForEnd(mainForm);
                Assert.Equal("Script 1 stopped", Output(mainForm).Last());
            }
        }

        [Fact]
        public void TheScriptIsSavedWithTheProjectAndRunsAtLoadWhenAsked()
        {
            string file = Path.Combine(Path.GetTempPath(), "ScriptEngineTests." + Guid.NewGuid().ToString("N") + ".xml");
            using (USBHub8MainForm mainForm = TestProgram.Start("SCRIPT2"))
            {
                Editor(mainForm).Text = SwitchPort1;
                // The single CheckBox is the run-at-start-up option. The setup read back below
                // holds both it and the script text.
                mainForm.ScriptEngine.Controls.OfType<CheckBox>().Single().Checked = true;
                ScriptEngineOptions setup = ((USBHub8OptionsData)OptionsBase.LoadFromString(mainForm.GetSetup(), typeof(USBHub8OptionsData))).ScriptEngineOptions;
                Assert.Equal(SwitchPort1, setup.Script);
                Assert.True(setup.RunAtStartUp);
                mainForm.SavePreset(file, false);

                // Loading the project puts the script back in the editor and, with run-at-start-up
                // set, runs it again.
                mainForm.LoadPresetFromFile(file, false);
                Assert.Equal(SwitchPort1, Editor(mainForm).Text);
                WaitForEnd(mainForm);
                Assert.Contains("IsOn 1", Output(mainForm));
            }
            File.Delete(file);
        }

        static TextBox Editor(MainForm mainForm)
        {
            return Descendants(mainForm.ScriptEngine).OfType<TextBox>().Single();
        }

        static string[] Output(MainForm mainForm)
        {
            return Descendants(mainForm.ScriptEngine).OfType<ListBox>().Single().Items.Cast<string>().ToArray();
        }

        static IEnumerable<Control> Descendants(Control control)
        {
            // Pre-order walk: each child comes before its own descendants.
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
        }

        static ToolStripMenuItem ScriptMenu(MainForm mainForm, string text)
        {
            ToolStripMenuItem tools = mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "&Tools");
            ToolStripMenuItem script = tools.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == "Script");
            return script.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == text);
        }

        /// <summary>
        /// Runs the window's messages (the script's calls reach the hub through them) until the
        /// script has ended.
        /// </summary>
        static void WaitForEnd(MainForm mainForm)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Waits at most 20 s. If the script is still running after that, the assert below
            // fails.
            while (mainForm.Script != null && stopwatch.ElapsedMilliseconds < 20000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.Null(mainForm.Script);
        }
    }
}
