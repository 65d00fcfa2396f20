/*
 * Round-trips the shared AppState through its settings file: values saved and then overwritten in
 * memory come back on Load, and once the file is deleted, Load resets them to empty defaults.
 */
using System.IO;
using Xunit;

namespace GalroVik.TeamStats.Tests
{
	public class AppStateTests
	{
		[Fact]
		public void SettingsFileKeepsLeagueSeasonOrderAndDownloadListAndNoFileGivesEmptyDefaults()
		{
			Leagues.Clean();
			AppState state = AppState.Instance;
			// Load clears the download list before anything else, so ids left by earlier tests
			// don't join the 4 and 1 added below.
			state.Load();
			state.CurrentLeagueName = "Serie A";
			state.CurrentSeason = "2004-05";
			state.LeagueNames = new string[] { "Serie A", "Liga" };
			state.DownloadLeagueList.Add(4);
			state.DownloadLeagueList.Add(1);
			state.Save();

			state.CurrentLeagueName = "Liga";
			state.LeagueNames = new string[0];
			state.DownloadLeagueList.Clear();
			state.Load();
			Assert.Equal("Serie A", state.CurrentLeagueName);
			Assert.Equal("2004-05", state.CurrentSeason);
			Assert.Equal(new string[] { "Serie A", "Liga" }, state.LeagueNames);
			Assert.Equal(new object[] { 4, 1 }, Ui.Items(state.DownloadLeagueList));

			File.Delete(Path.Combine(Leagues.AppDir, "settings.xml"));
			state.Load();
			Assert.Null(state.CurrentLeagueName);
			Assert.Empty(state.LeagueNames);
			Assert.Empty(state.DownloadLeagueList);
		}
	}
}
