using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace LORREVEX.Framework.Tools
{
	/// <summary>
	/// USB drive helpers (Windows volume calls).
	/// </summary>
	public static class USBTools
	{
		private const uint GenericRead = 0x80000000;
		private const uint GenericWrite = 0x40000000;
		private const uint FileShareReadWrite = 0x3;
		private const uint OpenExisting = 3;
		private const uint FsctlLockVolume = 0x00090018;
		private const uint FsctlDismountVolume = 0x00090020;
		private const uint IoctlStorageMediaRemoval = 0x002D4804;
		private const uint IoctlStorageEjectMedia = 0x002D4808;

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern IntPtr CreateFile(string fileName, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool DeviceIoControl(IntPtr device, uint code, byte[] inBuffer, int inSize, IntPtr outBuffer, int outSize, out int returned, IntPtr overlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr handle);

		/// <summary>
		/// Ejects the drive with the given letter as Windows' "Safely remove" does: the volume is
		/// locked, dismounted, its removal allowed and the medium ejected. Throws Win32Exception
		/// when a step fails.
		/// </summary>
		public static void EjectDrive(char driveLetter)
		{
			IntPtr volume = CreateFile(@"\\.\" + driveLetter + ":", GenericRead | GenericWrite, FileShareReadWrite, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero);
			if (volume == new IntPtr(-1))
				throw new Win32Exception(Marshal.GetLastWin32Error());
			try
			{
				Control(volume, FsctlLockVolume, null);
				Control(volume, FsctlDismountVolume, null);
				Control(volume, IoctlStorageMediaRemoval, new byte[] { 0 });
				Control(volume, IoctlStorageEjectMedia, null);
			}
			finally
			{
				CloseHandle(volume);
			}
		}

		private static void Control(IntPtr volume, uint code, byte[] input)
		{
			int returned;
			if (!DeviceIoControl(volume, code, input, input == null ? 0 : input.Length, IntPtr.Zero, 0, out returned, IntPtr.Zero))
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}
	}
}
