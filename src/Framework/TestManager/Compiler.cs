using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace LORREVEX.Framework.TestManager
{
	/// <summary>
	/// Registers the program as a COM local server (USBHub8 -r / -u, Setup menu): each public,
	/// COM-visible class of the assembly with a Guid gets HKEY_CLASSES_ROOT\CLSID\{guid} with its
	/// LocalServer32 (the program COM starts with -Embedding) and ProgID, and HKEY_CLASSES_ROOT\
	/// ProgId\CLSID. Mono keeps this registry in its own files (/etc/mono/registry/ClassesRoot).
	/// </summary>
	public static class Compiler
	{
		/// <summary>
		/// Returns whether the assembly at path has COM classes and they were registered. With
		/// codeBase the server is registered by its full path, else by its file name, which
		/// Windows looks up on the search path.
		/// </summary>
		public static bool Register(string path, bool codeBase)
		{
			try
			{
				string server = "\"" + (codeBase ? Path.GetFullPath(path) : Path.GetFileName(path)) + "\"";
				List<Type> types = GetComClasses(path);
				foreach (Type type in types)
				{
					string clsid = type.GUID.ToString("B").ToUpperInvariant();
					string progId = Marshal.GenerateProgIdForType(type);
					using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
					{
						key.SetValue(string.Empty, type.FullName);
						using (RegistryKey localServer = key.CreateSubKey("LocalServer32"))
						{
							localServer.SetValue(string.Empty, server);
						}
						using (RegistryKey progIdKey = key.CreateSubKey("ProgID"))
						{
							progIdKey.SetValue(string.Empty, progId);
						}
					}
					using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
					{
						key.SetValue(string.Empty, type.FullName);
						using (RegistryKey clsidKey = key.CreateSubKey("CLSID"))
						{
							clsidKey.SetValue(string.Empty, clsid);
						}
					}
				}
				return types.Count > 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns whether the assembly at path has COM classes and their registration was
		/// removed (also when it was not there).
		/// </summary>
		public static bool Unregister(string path)
		{
			try
			{
				List<Type> types = GetComClasses(path);
				foreach (Type type in types)
				{
					Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + type.GUID.ToString("B").ToUpperInvariant(), false);
					Registry.ClassesRoot.DeleteSubKeyTree(Marshal.GenerateProgIdForType(type), false);
				}
				return types.Count > 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The public classes of the assembly at path that are visible to COM and have a Guid.
		/// </summary>
		static List<Type> GetComClasses(string path)
		{
			Assembly assembly = Assembly.LoadFrom(path);
			ComVisibleAttribute assemblyVisible = (ComVisibleAttribute)Attribute.GetCustomAttribute(assembly, typeof(ComVisibleAttribute));
			List<Type> types = new List<Type>();
			foreach (Type type in assembly.GetExportedTypes())
			{
				ComVisibleAttribute visible = (ComVisibleAttribute)Attribute.GetCustomAttribute(type, typeof(ComVisibleAttribute), false) ?? assemblyVisible;
				if (type.IsClass && !type.IsAbstract && (visible == null || visible.Value) && Attribute.IsDefined(type, typeof(GuidAttribute), false))
				{
					types.Add(type);
				}
			}
			return types;
		}
	}
}
