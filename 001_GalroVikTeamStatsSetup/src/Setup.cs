/*
 * Starts the WinCE Application Manager with the Setup.ini beside this executable, taking the
 * manager's path from its App Paths registry entry, and shows a message box if no path is found or
 * the start fails.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace GalroVik.TeamStats.Setup {

   class Setup {
      [STAThread]
      static void Main(string[] args) {
         // The ini path is built from the assembly's own folder, so the current working directory
         // does not matter.
         string cmd = Assembly.GetExecutingAssembly().Location;
         cmd = Path.GetDirectoryName(cmd);
         cmd = Path.Combine(cmd, "Setup.ini");

         string key = @"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAppMgr.exe";
         // OpenSubKey returns null when the key is absent, hence the check; the key's unnamed
         // default value holds the program path.
         RegistryKey rKey = Registry.LocalMachine.OpenSubKey(key);
         string appPath = null;
         if (rKey != null) {
            appPath = rKey.GetValue("") as string;
         }

         // A missing or empty value gets the same message as a failed launch.
         if (appPath != null && appPath.Length > 0) {
            try {
               // The program path is passed as it is, spaces included; the ini path is quoted so it
               // stays one argument.
               Process.Start(
                  appPath,
                  cmd == null ? "" : "\"" + cmd + "\""
                  );
            } catch (Exception) {
               MessageBox.Show(
                  "Could not launch the WinCE Application Manager. Make sure Microsoft ActiveSync is installed.",
                  "Setup TeamStats");
            }
         } else {
            MessageBox.Show(
               "Could not launch the WinCE Application Manager. Make sure Microsoft ActiveSync is installed.",
               "Setup TeamStats");
         }
      }
   }
}
