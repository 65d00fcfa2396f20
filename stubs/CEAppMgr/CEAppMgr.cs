// Stand-in for the WinCE Application Manager (CEAppMgr.exe), ActiveSync's program that installs
// CAB files on a connected device. It installs nothing: it shows the setup file it was given and
// the component and CAB file that file names. "CEAppMgr.exe --register" enters its own path under
// App Paths\CEAppMgr.exe, where Setup.exe looks for the manager.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace GalroVik.TeamStats.Stubs
{
	class CEAppMgr
	{
		static int Main(string[] args)
		{
			if (args.Length == 1 && args[0] == "--register")
			{
				string path = Assembly.GetExecutingAssembly().Location;
				Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAppMgr.exe").SetValue("", path);
				Console.WriteLine("Registered " + path);
				return 0;
			}
			if (args.Length != 1)
			{
				Console.WriteLine("usage: CEAppMgr.exe SETUP.INI | --register");
				return 1;
			}

			string component = ReadValue(args[0], "CEAppManager", "Component");
			Console.WriteLine("Application Manager stand-in");
			Console.WriteLine("Setup file: " + args[0]);
			Console.WriteLine("Component: " + component);
			Console.WriteLine("CAB file: " + ReadValue(args[0], component, "CabFiles"));
			return 0;
		}

		/// <summary>
		/// The value of key in [section] of an ini file, or null when it has none.
		/// </summary>
		static string ReadValue(string iniFile, string section, string key)
		{
			string current = null;
			foreach (string raw in File.ReadAllLines(iniFile))
			{
				string line = raw.Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					current = line.Substring(1, line.Length - 2).Trim();
				}
				else if (current == section && line.IndexOf('=') > 0)
				{
					string[] pair = line.Split(new char[] {'='}, 2);
					if (pair[0].Trim() == key)
					{
						return pair[1].Trim();
					}
				}
			}
			return null;
		}
	}
}
