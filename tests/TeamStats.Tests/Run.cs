using System.Diagnostics;
using System.IO;

namespace GalroVik.TeamStats.Tests
{
	/// <summary>
	/// Starts one of the built programs with mono, the way the README does, and returns what it
	/// printed once it and every program it started have closed their output.
	/// </summary>
	static class Run
	{
		public static string TestDirectory
		{
			get { return Path.GetDirectoryName(typeof(Run).Assembly.Location); }
		}

		public static string Mono(string exe, string args, string workingDirectory, string registry)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.WorkingDirectory = workingDirectory;
			info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		public static string NewDirectory(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "teamstats-tests", name);
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
			Directory.CreateDirectory(dir);
			return dir;
		}
	}
}
