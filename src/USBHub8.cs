/*
 * Dispatches on the command line: a lone switch runs the COM server, or registers or unregisters
 * this assembly's file; anything else starts the program loop.
 */
using System;
using System.Reflection;
using LORREVEX.Framework.TestManager;

namespace LORREVEX
{
    /// <summary>
    /// Summary description for USBHub8.
    /// </summary>
    public static class USBHub8
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Switches count only as the sole argument; zero or several arguments go straight to
            // the program loop.
            if (args.Length == 1)
            {
                // Case-sensitive, unlike -r and -u.
                if (args[0] == "-Embedding")
                {
                    USBHUB8.USBHub8ComServer.Instance.Run();
                    return;
                }

                if (args[0].ToLower() == "-r")
                {
                    Compiler.Register(Assembly.GetExecutingAssembly().Location, true);
                    return;
                }

                if (args[0].ToLower() == "-u")
                {
                    Compiler.Unregister(Assembly.GetExecutingAssembly().Location);
                    return;
                }
            }

            // Also reached for an unrecognized single argument, which is passed on.
            USBHub8Program program = new USBHub8Program(args);
            program.MainLoop();
        }
    }
}
