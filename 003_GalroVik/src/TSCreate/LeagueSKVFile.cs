/*
 * Reads a semicolon-separated match list into memory and serves it through LoadTeams and
 * LoadMatches. The constructor does all the work. LoadFile reads the file line by line and
 * ParseMatch turns each line into a Match. GetTeamIndex and AddTeam build the team list as names
 * appear, so a team's index is the order in which its name is first seen. Both lists are built
 * once, and every call returns the same instances whatever league argument it gets.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;
using GalroVik.TeamStats.Core;

namespace GalroVik.TSCreate
{
	public class LeagueSKVFile : ILeagueStore
	{
		/// <summary>
		/// Teams in first-seen order; each Team's Index equals its position here, and match home
		/// and away ids refer to it.
		/// </summary>
		private ArrayList mTeamList = new ArrayList();
		private ArrayList mMatchList = new ArrayList();

        /// <summary>
        /// Parsing happens here, so a missing file or a malformed line throws from the constructor.
        /// </summary>
        public LeagueSKVFile(string filename)
		{
            LoadFile(filename);
		}

        //
		// ILeagueStore interface methods
		//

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

		//
		// Private members
		//

        private void LoadFile(string filename)
        {
            StreamReader reader = null;		  

            try
            {
                reader = new StreamReader(new FileStream(filename, FileMode.Open), new UTF7Encoding());

                int matchIndex = 0;
                string matchLine = reader.ReadLine();

                while (matchLine != null)
                {
                    ParseMatch(matchLine, matchIndex++);
                    matchLine = reader.ReadLine();
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        private void ParseMatch(string line, int matchIndex)
        {
            // Expected columns are round;date;home;away, optionally followed by
            // homeGoals;awayGoals; a line with fewer than four columns throws
            // IndexOutOfRangeException, and a blank line fails in int.Parse.
            string[] cols = line.Split(';');

            int round = int.Parse(cols[0].Trim());

            DateTimeFormatInfo formatInfo = new DateTimeFormatInfo();
            formatInfo.FullDateTimePattern = "yyyy-MM-dd";
            DateTime date = DateTime.Parse(cols[1].Trim(), formatInfo);

            int homeTeamIndex = GetTeamIndex(cols[2].Trim());
            int awayTeamIndex = GetTeamIndex(cols[3].Trim());

            // A result counts only with at least six columns and both goal cells non-empty:
            // '3;2004-08-14;Alpha;Beta;2;1' is played 2-1, while '3;2004-08-14;Alpha;Beta;2;'
            // stays unplayed with goals -1.
            bool isPlayed = cols.Length > 5 && cols[4].Trim().Length > 0 && cols[5].Trim().Length > 0;

            Match newMatch = new Match(null, round, date, homeTeamIndex, awayTeamIndex);

            if (isPlayed)
            {
                newMatch.HomeGoals = int.Parse(cols[4].Trim());
                newMatch.AwayGoals = int.Parse(cols[5].Trim());
            }

            // SaveMatches writes matches in list order, so this index stays the record position in
            // the saved file.
            newMatch.Index = mMatchList.Count;
            mMatchList.Add(newMatch);
        }

		private int GetTeamIndex(string teamName)
		{
			// Linear, case-sensitive lookup on trimmed names: ' Alpha' and 'Alpha' are one team,
			// but 'alpha' becomes a new one.
			foreach (Team team in mTeamList)
			{
				if (team.Name == teamName)
					return team.Index; 
			}

			return AddTeam(teamName);
		}

		private int AddTeam(string teamName)
		{
            int teamIndex = mTeamList.Count;

            Team newTeam = new Team(null, teamIndex, teamName);
			mTeamList.Add(newTeam);

			return teamIndex;
		}
	}
}
