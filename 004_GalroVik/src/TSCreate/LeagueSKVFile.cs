/*
 * Reads a semicolon-separated match file once, in the constructor, and keeps a team list and a
 * match list in memory. The ILeagueStore load methods hand back those same lists, while the header
 * and save methods do nothing. Each line becomes one Match. Team names are turned into indexes in
 * order of first appearance, checking home before away.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;
using GalroVik.TeamStats.Core;

namespace GalroVik.TSCreate
{
	/// <summary>
	/// Loads a league from a semicolon separated text file.
	/// This format only contains Match and Team data.
	/// </summary>
	public class LeagueSKVFile : ILeagueStore
	{
		/// <summary>
		/// A team's Index always equals its position here, because AddTeam takes the current Count
		/// as the new index.
		/// </summary>
		private ArrayList mTeamList = new ArrayList();
		private ArrayList mMatchList = new ArrayList();

		public LeagueSKVFile(string filename)
		{
			LoadFile(filename);
		}

		#region ILeagueStore Members

		/// <remarks>Method is not supported for text based source file.</remarks>
		public void LoadHeader(League league)
		{
		}

		public ArrayList LoadTeams(League league)
		{
			return mTeamList;
		}

		public ArrayList LoadMatches(League league)
		{
			return mMatchList;
		}
		public ArrayList LoadMatches(League league, MatchFilter filterMethod, params object[] args)
		{
			return mMatchList;
		}
		public void SaveHeader(League league)
		{
		}
		public void SaveTeams(League league, ArrayList listTeams)
		{
		}
		public void SaveMatches(League league, ArrayList listMatches)
		{
		}
		public void SaveMatch(League league, Match match)
		{
		}
		public void SaveTeam(League league, Team team)
		{
		}
		#endregion

		#region Support methods

		/// <summary>
		/// Every line, blank ones included, is parsed. A line that fails to parse throws out of the
		/// constructor, and the finally block still closes the reader.
		/// </summary>
		private void LoadFile(string filename)
		{
			StreamReader sr = null;
			try
			{
				sr = new StreamReader(new FileStream(filename, FileMode.Open), new UTF7Encoding());

				int index = 0;
				string line = sr.ReadLine();
				while (line != null)
				{
					ParseMatch(line, index++);
					line = sr.ReadLine();
				}
			}
			finally
			{
				if (sr != null)
					sr.Close();
			}
		}

		/// <summary>
		/// Fields are id;date;home;away;homeGoals;awayGoals. Given "7;2004-08-14;Alpha;Beta;2;1" as
		/// the first line, Alpha gets index 0, Beta 1, and the score is 2-1. A line with fewer than
		/// four fields throws.
		/// </summary>
		private void ParseMatch(string line, int matchIndex)
		{
			string[] strValues = line.Split(new char[]{';'});
			int matchId = int.Parse(strValues[0].Trim());
			DateTimeFormatInfo ti = new DateTimeFormatInfo();
			ti.FullDateTimePattern = "yyyy-MM-dd";
			DateTime date = DateTime.Parse(strValues[1].Trim(), ti);
			int homeTeam = GetTeamIndex(strValues[2].Trim());
			int awayTeam = GetTeamIndex(strValues[3].Trim());
			// A score is taken only when both goal fields are present and non-empty. Otherwise the
			// goals stay -1 and the match counts as unplayed.
			bool isPlayed = ((strValues.Length > 5) && (strValues[4].Trim().Length > 0) && (strValues[5].Trim().Length > 0));
			Match match = new Match(null, matchId, date, homeTeam, awayTeam);
			if (isPlayed)
			{
				match.HomeGoals = int.Parse(strValues[4].Trim());
				match.AwayGoals = int.Parse(strValues[5].Trim());
			}
			// Index follows the match's position in the list, not the match id.
			match.Index = mMatchList.Count;
			mMatchList.Add(match);
		}

		/// <summary>
		/// Names are matched exactly after trimming, so a repeated name maps to the team already
		/// added.
		/// </summary>
		private int GetTeamIndex(string teamName)
		{
			foreach (Team t in mTeamList)
			{
				if (t.Name == teamName)
				{
					return t.Index;
				}
			}
			return AddTeam(teamName);
		}

		private int AddTeam(string teamName)
		{
			int index = mTeamList.Count;
			Team team = new Team(null, index, teamName);
			mTeamList.Add(team);

			return index;
		}
		#endregion
	}
}
