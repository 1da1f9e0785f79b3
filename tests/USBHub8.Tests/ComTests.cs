/*
 * Tests COM registration and the switches that USBHub8.Main reads. The registry tests call
 * Compiler.Register and Compiler.Unregister and then read the default values of keys under
 * HKEY_CLASSES_ROOT. Each such test unregisters in a finally block, so a failed assert leaves no
 * keys behind for the next test. RunMain runs Main on the test thread and closes every window Main
 * opens, so each call returns with a list of what was shown. The tests share the registry and this
 * thread's open forms, which is why they must not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.TestManager;
using LORREVEX.USBHUB8;
using Microsoft.Win32;
using Xunit;

namespace LORREVEX.Tests
{
    public class ComTests
    {
        /// <summary>
        /// The key is built from the Guid attribute on USBHub8Interface; if the two differ, Read
        /// returns null and the asserts fail.
        /// </summary>
        const string Clsid = @"CLSID\{855C874D-2520-4958-929B-92AD37443999}";
        const string ProgId = "LORREVEX.USBHub8";
        /// <summary>
        /// This is the program's own executable, because USBHub8Interface lives in it; it is the
        /// file that gets registered.
        /// </summary>
        static readonly string path = typeof(USBHub8Interface).Assembly.Location;

        /// <summary>
        /// Returns the key's default value, or null when the key does not exist, so a missing
        /// registration shows up as an unequal value rather than an exception.
        /// </summary>
        static object Read(string key)
        {
            using (RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(key))
            {
                return registryKey == null ? null : registryKey.GetValue(string.Empty);
            }
        }

        [Fact]
        public void RegisterWritesTheLocalServerAndProgIdThatUnregisterRemoves()
        {
            try
            {
                Assert.True(Compiler.Register(path, true));
                // With the code base flag set, LocalServer32 holds the full path in double quotes.
                Assert.Equal("\"" + path + "\"", Read(Clsid + @"\LocalServer32"));
                Assert.Equal(ProgId, Read(Clsid + @"\ProgID"));
                // The ProgID key points back to the CLSID, written with braces.
                Assert.Equal("{855C874D-2520-4958-929B-92AD37443999}", Read(ProgId + @"\CLSID"));

                // Unregistering must delete both keys entirely, not just empty them.
                Assert.True(Compiler.Unregister(path));
                Assert.Null(Registry.ClassesRoot.OpenSubKey(Clsid));
                Assert.Null(Registry.ClassesRoot.OpenSubKey(ProgId));
            }
            finally
            {
                // The result is ignored here; this only makes sure nothing stays registered after
                // an early failure.
                Compiler.Unregister(path);
            }
        }

        [Fact]
        public void RegisterWithoutCodeBaseNamesTheFileAndFailsWithoutComClassesOrFile()
        {
            try
            {
                Assert.True(Compiler.Register(path, false));
                // Without the code base, only the quoted file name is written.
                Assert.Equal("\"USBHub8.exe\"", Read(Clsid + @"\LocalServer32"));
            }
            finally
            {
                Compiler.Unregister(path);
            }
            // The test assembly has no COM classes, so registering it must fail. A missing file
            // makes both register and unregister fail.
            Assert.False(Compiler.Register(typeof(ComTests).Assembly.Location, true));
            Assert.False(Compiler.Register("/nonexistent/USBHub8.exe", true));
            Assert.False(Compiler.Unregister("/nonexistent/USBHub8.exe"));
        }

        /// <summary>
        /// Runs USBHub8.Main; once its message loop idles, notes each window it shows but the
        /// views, a main window as "main", any other by its title, and closes it, so that Main
        /// returns.
        /// </summary>
        static List<string> RunMain(params string[] args)
        {
            // Makes sure TestProgram's static constructor has run before Main starts.
            RuntimeHelpers.RunClassConstructor(typeof(TestProgram).TypeHandle);
            List<string> seen = new List<string>();
            // Windows that were already open are left out, so only windows opened by Main are
            // noted.
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            EventHandler idle = delegate
            {
                // ToArray takes a copy, because closing a form changes OpenForms while the loop
                // runs.
                foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).ToArray())
                {
                    if (form is MainForm)
                    {
                        // ForceClose is used for the main window, as the COM server does; the test
                        // expects a plain Close not to be enough there.
                        seen.Add("main");
                        ((MainForm)form).ForceClose();
                    }
                    else if (!(form is LORREVEXForm))
                    {
                        seen.Add(form.Text);
                        form.Close();
                    }
                }
            };
            // A main window that an earlier test closed has left the end of a message loop on this
            // thread, which would end Main's loop at once.
            Application.DoEvents();
            Application.Idle += idle;
            try
            {
                USBHub8.Main(args);
            }
            finally
            {
                // The handler is removed even when Main throws, so it cannot close windows opened
                // by later tests.
                Application.Idle -= idle;
            }
            return seen;
        }

        [Fact]
        public void MainRegistersOnlyWithASingleSwitchAndStartsTheComServerOnlyOnExactEmbedding()
        {
            // Starting unregistered means the registry asserts reflect only what each switch did.
            Compiler.Unregister(path);
            try
            {
                // Two switches give no registration, and the main window opens normally.
                Assert.Equal(new[] { "main" }, RunMain("-r", "-x"));
                Assert.Null(Registry.ClassesRoot.OpenSubKey(Clsid));

                // A single -R registers and opens no window; -U then removes the registration.
                Assert.Empty(RunMain("-R"));
                Assert.Equal("\"" + path + "\"", Read(Clsid + @"\LocalServer32"));
                Assert.Empty(RunMain("-U"));
                Assert.Null(Registry.ClassesRoot.OpenSubKey(Clsid));

                // The lowercase switch is not the exact embedding switch, so an ordinary main
                // window opens.
                Assert.Equal(new[] { "main" }, RunMain("-embedding"));
                // On Mono, registering the class object with COM fails, which is shown; the main
                // window was made hidden as an embedded tool.
                Assert.Equal(new[] { "COM server" }, RunMain("-Embedding"));
                // Run keeps its window in the singleton's private field, which the test reads
                // through reflection.
                MainForm comServerMainForm = (MainForm)typeof(USBHub8ComServer).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(USBHub8ComServer.Instance);
                Assert.True(comServerMainForm.Program.HideOnStartup && comServerMainForm.Program.IsEmbeddedTool && comServerMainForm.IsClosed);
            }
            finally
            {
                Compiler.Unregister(path);
            }
        }
    }
}
