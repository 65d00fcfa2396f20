using System;
using System.IO;
using GalroVik.TeamStats.Core;

namespace GalroVik.TeamStats.Tests
{
	/// <summary>
	/// League files in the program folder (the test folder, where TeamStats.exe runs from), made
	/// the way the league and fixture forms make them.
	/// </summary>
	static class Leagues
	{
		public static string AppDir
		{
			get { return Run.TestDirectory; }
		}

		/// <summary>
		/// Removes the league files and the files the program keeps beside them.
		/// </summary>
		public static void Clean()
		{
			foreach (string file in Directory.GetFiles(AppDir, "*.ts"))
				File.Delete(file);
			foreach (string name in new string[] { "settings.xml", "activeleagues.xml", "archiveleagues.xml", "lastsyncactiveleagues.xml" })
				File.Delete(Path.Combine(AppDir, name));
		}

		/// <summary>
		/// A league with the given teams; each match is "round;yyyy-mm-dd;home;away;h;a" with team
		/// numbers from 1, the goals left out when unplayed.
		/// </summary>
		public static League Make(string name, int year, bool isSplit, string[] teams, params string[] matches)
		{
			League league = new League();
			league.Name = name;
			league.Year = year;
			league.IsSplit = isSplit;
			league.WinPoints = 3;
			league.DrawPoints = 1;
			league.LossPoints = 0;
			league.LeagueStore = new LeagueBinaryFile(LeagueBinaryFile.CreateFullFilename(name, year, isSplit));
			league.Save();
			league.AddTeams(teams.Length);
			foreach (Team team in league.GetTeams())
			{
				team.Name = teams[team.Index];
				team.Save();
			}
			foreach (string line in matches)
			{
				string[] cols = line.Split(';');
				Match match = new Match(league, int.Parse(cols[0]), DateTime.Parse(cols[1]), int.Parse(cols[2]) - 1, int.Parse(cols[3]) - 1);
				if (cols.Length > 4)
					match.SetResult(int.Parse(cols[4]), int.Parse(cols[5]));
				if (match.Round > league.RoundCount)
				{
					league.RoundCount = match.Round;
					league.Save();
				}
				league.AddMatch(match);
			}
			return new League(league.LeagueStore);
		}

		public static League Open(string name, int year, bool isSplit)
		{
			return new League(new LeagueBinaryFile(LeagueBinaryFile.CreateFullFilename(name, year, isSplit)));
		}
	}
}
