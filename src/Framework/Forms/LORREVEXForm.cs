using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// Base of the main form and of every window the main form manages.
	/// </summary>
	public class LORREVEXForm : Form
	{
		[DllImport("user32.dll")]
		static extern IntPtr GetParent(IntPtr hWnd);

		[DllImport("user32.dll")]
		static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
		static extern IntPtr NativeGetDesktopWindow();

		/// <summary>
		/// True once the form holds its content; Deinitialize sets it back.
		/// </summary>
		public bool IsInitialized { get; protected set; }

		/// <summary>
		/// The main menu item that shows this form.
		/// </summary>
		public ToolStripItem MainMenuItem { get; set; }

		/// <summary>
		/// The native parent window, used when the form is embedded into another program's window.
		/// </summary>
		public IntPtr ParentWindow
		{
			get { return GetParent(Handle); }
			set { SetParent(Handle, value); }
		}

		public static IntPtr GetDesktopWindow()
		{
			return NativeGetDesktopWindow();
		}

		/// <summary>
		/// Called before the main form drops the form (on every preset load and at exit): the form
		/// releases what it holds and is disposed.
		/// </summary>
		public virtual void Deinitialize()
		{
			IsInitialized = false;
			Dispose();
		}

		/// <summary>
		/// Called before the options are saved: the form writes its state (and with withLayout its
		/// layout) back into its options.
		/// </summary>
		public virtual void UpdateOptions(bool withLayout)
		{
		}
	}
}
