/*
 * Turns a set of named settings and a match file into a league ready to be written as a binary
 * file. LoadData validates the settings, reads teams and matches through LeagueSKVFile, applies
 * bonus points, and fills a League with points, table options, counts and years. Save then writes
 * header, teams and matches through LeagueBinaryFile. LoadData must run first, because Save and
 * GetDefaultFilename read the league and lists it sets. Team names longer than the binary name
 * length are only noted in Warnings.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using GalroVik.TeamStats.Core;

namespace GalroVik.TSCreate
{
	/// <summary>
	/// Holds the league data in memory and provides method to save the TS binary file.
	/// </summary>
	public class TSFile
	{
		/// <summary>
		/// An over-long league name is rejected in ValidateParams, while an over-long team name
		/// only adds a warning.
		/// </summary>
		public const int cLeagueNameLength = 16;
		public const int cTeamNameLength = 10;

		private League mLeague;
		private ArrayList mArrTeams;
		private ArrayList mArrMatches;
		private string mWarningMessage = "";

		public TSFile()
		{
		}

		/// <summary>
		/// Warnings are stored as one '|'-joined string; the trailing separator is dropped before
		/// the split, so no empty last entry comes back.
		/// </summary>
		public string[] Warnings
		{
			get 
			{
				if (mWarningMessage != "")
				{
					return mWarningMessage.TrimEnd('|').Split(new char[]{'|'});
				}
				else
				{
					return new string[0];
				}
			}
		}

		/// <summary>
		/// Any failure, including null from a missing key, falls back to the default.
		/// </summary>
		private int StringToInt(string s, int defaultValue)
		{
			try
			{
				return int.Parse(s);
			}
			catch
			{
				return defaultValue;
			}
		}
		private void ValidateParams(NameValueCollection props)
		{
			// validate parameters
			if ((props["matchfile"] == null) || (props["matchfile"].Trim().Length == 0))
			{
				throw new ArgumentException("You must specify a match file.");
			}
			if ((props["leaguename"] == null) || (props["leaguename"].Trim().Length ==0))
			{
				throw new ArgumentException("You must specify a league name.");
			}
			if (props["leaguename"].Trim().Length > cLeagueNameLength)
			{
				throw new ArgumentException("The league name cannot be longer than " + cLeagueNameLength + " characters.");
			}
		}
		/// <summary>
		/// Each setting whose key starts with "points" holds "team;bonus". For example,
		/// points1="Alpha;3" yields the entry Alpha→3. A value without ';' throws.
		/// </summary>
		private NameValueCollection GetPointParams(NameValueCollection props)
		{
			// sort points configuration
			NameValueCollection points = new NameValueCollection();
			foreach (string key in props.AllKeys)
			{
				if (key.StartsWith("points"))
				{
					string[] keys = props[key].Split(new char[]{';'});
					points.Add(keys[0], keys[1]);
				}
			}
			return points;
		}
		// put data into structures
		public void LoadData(NameValueCollection props)
		{
			// validate parameters
			ValidateParams(props);
			
			// load data
			LeagueSKVFile leagueFile = new LeagueSKVFile(props["matchfile"]);
			mArrTeams = leagueFile.LoadTeams(null);
			mArrMatches = leagueFile.LoadMatches(null);
			NameValueCollection points = GetPointParams(props);

			// The team count is checked only after the file is read, since teams come from the
			// match lines.
			if ((mArrTeams.Count < 2) || (mArrTeams.Count > 32))
			{
				throw new ArgumentException("The league can contain between 2 and 32 teams. This league contains " + mArrTeams.Count + " teams.");
			}

			// warn about team names that will be truncated and apply bonus points
			foreach (Team t in mArrTeams)
			{
				if (t.Name.Length > cTeamNameLength)
				{
					mWarningMessage = mWarningMessage + t.Name + " will be truncated to " + t.Name.Substring(0, cTeamNameLength) + "|";
				}
				// Bonus keys are compared to the team name as it appears in the file. A bonus that
				// does not parse becomes 0.
				foreach (string s in points.AllKeys)
				{
					if (s == t.Name)
					{
						t.BonusPoints = StringToInt(points[s], 0);
					}
				}
			}
			// convert data into structures
			mLeague = new League();
			mLeague.Name = props["leaguename"];
			mLeague.WinPoints = StringToInt(props["winpoints"], 3);
			mLeague.DrawPoints = StringToInt(props["drawpoints"], 1);
			mLeague.LossPoints = StringToInt(props["losspoints"], 0);
			// Each lineN from 1 to 4 sets bit N-1. For example, line1=4 and line2=17 give 8 |
			// 65536 = 65544. Missing values, or values outside 1 to team count, add no bit.
			mLeague.TableLines = 0;
			{
				int i = StringToInt(props["line1"], 0);
				if ((i > 0) && (i <= mArrTeams.Count))
					mLeague.TableLines = mLeague.TableLines | (long)Math.Pow(2, (i - 1));
				i = StringToInt(props["line2"], 0);
				if ((i > 0) && (i <= mArrTeams.Count))
					mLeague.TableLines = mLeague.TableLines | (long)Math.Pow(2, (i - 1));
				i = StringToInt(props["line3"], 0);
				if ((i > 0) && (i <= mArrTeams.Count))
					mLeague.TableLines = mLeague.TableLines | (long)Math.Pow(2, (i - 1));
				i = StringToInt(props["line4"], 0);
				if ((i > 0) && (i <= mArrTeams.Count))
					mLeague.TableLines = mLeague.TableLines | (long)Math.Pow(2, (i - 1));
			}
			// Without a value, the default 0 selects GoalDiff_GoalsFor.
			mLeague.TableSort = (TableSortMethod) StringToInt(props["tablesort"], 0);
			mLeague.TeamCount = mArrTeams.Count;
			mLeague.MatchCount = mArrMatches.Count;
			mLeague.PlayedMatchCount = 0;
			mLeague.RoundCount = 1;

			// determine round count and year(s)
			{
				// The start values let the first match set both bounds. With at least two teams
				// there is at least one match. Matches in 2004 and 2005 give Year 2004 and IsSplit
				// true.
				int yearFirst = 9999;
				int yearLast = 0;
				foreach (Match m in mArrMatches) 
				{
					if (m.Round > mLeague.RoundCount)
						mLeague.RoundCount = m.Round;
					if (m.Date.Year < yearFirst)
						yearFirst = m.Date.Year;
					if (m.Date.Year > yearLast)
						yearLast = m.Date.Year;
					if (m.IsPlayed)
						mLeague.PlayedMatchCount++;
				}
				mLeague.Year = yearFirst;
				mLeague.IsSplit = (yearFirst != yearLast);
			}
		}
		/// <summary>
		/// Returns null until LoadData has run. Only the file name part of the built path is kept,
		/// without its directory.
		/// </summary>
		public string GetDefaultFilename()
		{
			string filename = null;
			if (mLeague != null)
			{
				string fullname = LeagueBinaryFile.CreateFullFilename(mLeague.Name, mLeague.Year, mLeague.IsSplit);
				filename = Path.GetFileName(fullname);
			}
			return filename;
		}
		public void Save()
		{
			Save(GetDefaultFilename());
		}
		// write binary format
		public void Save(string filename)
		{
			// The header is written first, then teams, then matches.
			LeagueBinaryFile file = new LeagueBinaryFile(filename);
			file.SaveHeader(mLeague);
			file.SaveTeams(mLeague, mArrTeams);
			file.SaveMatches(mLeague, mArrMatches);
		}
	}
}
