using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;

namespace LORREVEX.USBHUB8
{
  /// <summary>
  /// The COM server the program becomes when COM starts it with -Embedding: the program runs
  /// hidden as an embedded tool and hands each COM client a USBHub8Interface of its main window
  /// until the last client and the window are gone. Registering the class object with COM
  /// (CoRegisterClassObject in ole32) needs Windows; where it fails, the failure is logged and
  /// shown and the program ends.
  /// </summary>
  public class USBHub8ComServer
  {
    const uint CLSCTX_LOCAL_SERVER = 4;
    const uint REGCLS_MULTIPLEUSE = 1;
    const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);

    static readonly USBHub8ComServer instance = new USBHub8ComServer();

    /// <summary>
    /// The interface objects handed out; COM keeps each alive while a client holds it.
    /// </summary>
    readonly List<WeakReference> clients = new List<WeakReference>();
    int locks;
    MainForm mainForm;

    public static USBHub8ComServer Instance
    {
      get { return instance; }
    }

    /// <summary>
    /// Starts the program hidden, registers the class object with COM and runs the message loop
    /// until no client holds an interface object or locks the server and the window is hidden or
    /// closed (checked every 5 s, so that the client that started the server has time to come).
    /// </summary>
    public void Run()
    {
      USBHub8Program program = new USBHub8Program();
      program.HideOnStartup = true;
      program.IsEmbeddedTool = true;
      program.CanClose = false;
      Application.EnableVisualStyles();
      mainForm = (MainForm)Activator.CreateInstance(program.MainFormType, program);
      mainForm.LoadDefaultPreset();

      uint cookie;
      try
      {
        Guid clsid = typeof(USBHub8Interface).GUID;
        Marshal.ThrowExceptionForHR(CoRegisterClassObject(ref clsid, new ClassFactory(this), CLSCTX_LOCAL_SERVER, REGCLS_MULTIPLEUSE, out cookie));
      }
      catch (Exception ex)
      {
        mainForm.Logger.Log(GetType().ToString(), LogLevel.Error, ex);
        MessageBox.Show("Can't start the COM server!" + Environment.NewLine + Environment.NewLine + ex.GetType() + ": " + ex.Message, "COM server", MessageBoxButtons.OK, MessageBoxIcon.Error);
        mainForm.ForceClose();
        return;
      }

      using (Timer timer = new Timer())
      {
        timer.Interval = 5000;
        timer.Tick += delegate { ExitWhenUnused(); };
        timer.Start();
        Application.Run();
      }
      CoRevokeClassObject(cookie);
    }

    void ExitWhenUnused()
    {
      GC.Collect();
      GC.WaitForPendingFinalizers();
      clients.RemoveAll(client => !client.IsAlive);
      if (clients.Count == 0 && locks == 0 && (mainForm.IsDisposed || !mainForm.Visible))
      {
        if (!mainForm.IsDisposed)
        {
          mainForm.ForceClose();
        }
        Application.ExitThread();
      }
    }

    [DllImport("ole32.dll")]
    static extern int CoRegisterClassObject(ref Guid clsid, [MarshalAs(UnmanagedType.IUnknown)] object classFactory, uint context, uint flags, out uint cookie);

    [DllImport("ole32.dll")]
    static extern int CoRevokeClassObject(uint cookie);

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000001-0000-0000-C000-000000000046")]
    interface IClassFactory
    {
      [PreserveSig]
      int CreateInstance(IntPtr outer, ref Guid iid, out IntPtr instance);

      [PreserveSig]
      int LockServer(bool doLock);
    }

    /// <summary>
    /// Called by COM on the program's thread (through its message loop).
    /// </summary>
    class ClassFactory : IClassFactory
    {
      readonly USBHub8ComServer server;

      public ClassFactory(USBHub8ComServer server)
      {
        this.server = server;
      }

      public int CreateInstance(IntPtr outer, ref Guid iid, out IntPtr instance)
      {
        instance = IntPtr.Zero;
        if (outer != IntPtr.Zero)
        {
          return CLASS_E_NOAGGREGATION;
        }
        USBHub8Interface usbHub8Interface = new USBHub8Interface(server.mainForm);
        server.clients.Add(new WeakReference(usbHub8Interface));
        IntPtr unknown = Marshal.GetIUnknownForObject(usbHub8Interface);
        try
        {
          return Marshal.QueryInterface(unknown, ref iid, out instance);
        }
        finally
        {
          Marshal.Release(unknown);
        }
      }

      public int LockServer(bool doLock)
      {
        server.locks += doLock ? 1 : -1;
        return 0;
      }
    }
  }
}
