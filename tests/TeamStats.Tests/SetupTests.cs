/*
 * Registers a copy of the application manager under a fresh temporary root with its own mono
 * registry, then runs Setup.exe from there. The output must name the Setup.ini lying beside
 * Setup.exe, the TeamStats component and its CAB file.
 */
using System.IO;
using Xunit;

namespace GalroVik.TeamStats.Tests
{
	public class SetupTests
	{
		[Fact]
		public void SetupHandsTheIniBesideItToTheRegisteredManager()
		{
			string root = Run.NewDirectory("setup");
			string managerDir = Path.Combine(root, "Application Manager");
			Directory.CreateDirectory(managerDir);
			string manager = Path.Combine(managerDir, "CEAppMgr.exe");
			File.Copy(Path.Combine(Run.TestDirectory, "CEAppMgr.exe"), manager);
			string registry = Path.Combine(root, "registry");
			Run.Mono(manager, "--register", root, registry);

			string output = Run.Mono(Path.Combine(Run.TestDirectory, "Setup.exe"), "", root, registry);

			Assert.Contains("Setup file: " + Path.Combine(Run.TestDirectory, "Setup.ini"), output);
			Assert.Contains("Component: TeamStats", output);
			Assert.Contains("CAB file: TeamStats.PPC.CAB", output);
		}
	}
}
