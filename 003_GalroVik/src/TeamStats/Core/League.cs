/*
 * League domain model and its binary storage. League holds one season's header values and reaches
 * its teams and matches through an ILeagueStore. LeagueBinaryFile implements that store over a
 * fixed-layout file with an 89-byte header, then TeamCount 42-byte team records, then MatchCount
 * 9-byte match records, and it reopens the file on every call. Match and Team refer back to their
 * League. Table builds standings by feeding played matches into one TableTeam per team and sorting
 * them. Header counts drive every file offset, so they must be saved before any records that
 * depend on them are read.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Text;

using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.Core
{
	public class League
	{
		/// <summary>
		/// Null after the parameterless constructor; every method that loads or saves through it
		/// needs it set.
		/// </summary>
		private ILeagueStore mLeagueStore;
		private string mName;
		private int mYear;
		private bool mIsSplit;
		private int mTeamCount;
		private int mRoundCount;
		private int mMatchCount;
		private int mPlayedMatchCount;
		private int mWinPoints;
		private int mDrawPoints;
		private int mLossPoints;
		/// <summary>
		/// Bit mask of table positions that get a line: bit p-1 marks position p.
		/// </summary>
		private long mTableLines;
		private TableSortMethod mTableSort;
		private ArrayList mTeamList;


		public League()
		{
			// A new league starts with one round even before it has any matches.
			mRoundCount = 1;
		}

		public League(ILeagueStore leagueStore)
		{
			mLeagueStore = leagueStore;
			// The header is read during construction, so the store's file must already exist and
			// be valid.
			mLeagueStore.LoadHeader(this);
		}


		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public int Year
		{
			get { return mYear; }
			set { mYear = value; }
		}

		public bool IsSplit
		{
			get { return mIsSplit; }
			set { mIsSplit = value; }
		}

		public string Season
		{
			get
			{
				// Split seasons show both years: Year 2004 gives '2004-05' and 1999 gives
				// '1999-00'.
				if (mIsSplit)
					return mYear.ToString() + "-" + ((mYear+1)%100).ToString("00"); 
				else
					return mYear.ToString();
			}
		}

		public string FullName
		{
			get { return Name + " " + Season; }
		}

		public int TeamCount
		{
			get { return mTeamCount; }
			set { mTeamCount = value; }
		}

		public int RoundCount
		{
			get { return mRoundCount; }
			set { mRoundCount = value; }
		}

		public int MatchCount
		{
			get { return mMatchCount; }
			set { mMatchCount = value; }
		}

		public int PlayedMatchCount
		{
			get { return mPlayedMatchCount; }
			set { mPlayedMatchCount = value; }
		}

		public int WinPoints
		{
			get { return mWinPoints; }
			set { mWinPoints = value; }
		}

		public int DrawPoints
		{
			get { return mDrawPoints; }
			set { mDrawPoints = value; }
		}

		public int LossPoints
		{
			get { return mLossPoints; }
			set { mLossPoints = value; }
		}

		public TableSortMethod TableSort
		{
			get { return mTableSort; }
			set { mTableSort = value; }
		}

		public long TableLines
		{
			get { return mTableLines; }
			set { mTableLines = value; }
		}

		public ILeagueStore LeagueStore
		{
			get { return mLeagueStore; }
			set { mLeagueStore = value; }
		}


		public Team GetTeam(int teamIndex)
		{
			if (mTeamList == null)
				GetTeams();

			// teamIndex is a list position, which equals Team.Index because LoadTeams builds the
			// list in record order.
			return (Team)mTeamList[teamIndex];
		}

		public ArrayList GetTeams()
		{
			// Teams are loaded once and cached; later changes in the store don't reach this list.
			if (mTeamList == null)
				mTeamList = mLeagueStore.LoadTeams(this);

			return mTeamList;
		}

		/// <summary>
		/// Collects positions 1..TeamCount whose bit is set; e.g. TableLines 5 with 10 teams gives
		/// {1,3}.
		/// </summary>
		public int[] GetTableLines()
		{
			ArrayList tableLines = new ArrayList();

			for (int i = 0; i < mTeamCount; i++) {
				if (IsTableLine(i+1))
					tableLines.Add(i+1);
			}

			return (int[])tableLines.ToArray(typeof(int));
		}

		/// <summary>
		/// Position p maps to bit p-1, so position 3 tests the value 4. TableLines is 64 bits wide,
		/// so only positions 1 to 64 can be marked; position 64 is the sign bit.
		/// </summary>
		public bool IsTableLine(int position)
		{
			return ((long)(Math.Pow(2, position-1)) & mTableLines) != 0;
		}

		/// <summary>
		/// Scans from the last stored match backwards and returns the round of the first played one
		/// it meets, or 1 if none is played; stored order is by date after AddMatch or SortMatches.
		/// </summary>
		public int GetLastPlayedRound()
		{
			int round = 1;

			ArrayList matches = mLeagueStore.LoadMatches(this);
			Match match;
			for (int i = matches.Count - 1; i >= 0; i--) {
				match = (Match)matches[i];

				if (match.IsPlayed) {
					round = match.Round;
					break;
				}
			}

			return round;
		}

		public ArrayList GetMatches(bool onlyPlayed)
		{
			// onlyPlayed reaches MatchFilterPlayed as args[0]; false keeps every match.
			return mLeagueStore.LoadMatches(this, new MatchFilter(MatchFilterPlayed), onlyPlayed);
		}

		public bool MatchFilterPlayed(Match match, params object[] args)
		{
			Boolean onlyPlayed = (Boolean)args[0];
			return (!onlyPlayed || match.IsPlayed);
		}

		public ArrayList GetMatchesForRound(int round)
		{
			return mLeagueStore.LoadMatches(this, new MatchFilter(MatchFilterRound), round);
		}

		public bool MatchFilterRound(Match match, params object[] args)
		{
			return (match.Round == (int)args[0]);
		}

        public ArrayList GetMatchesForTeam(int teamIndex, bool includeHome, bool includeAway)
		{
			// Arguments are passed by position and MatchFilterTeam reads them back in the same
			// order.
			return mLeagueStore.LoadMatches(this, new MatchFilter(MatchFilterTeam), teamIndex, includeHome, includeAway);
		}

		public bool MatchFilterTeam(Match match, params object[] args)
		{
			int teamIndex = (int)args[0];
			Boolean includeHome= (Boolean)args[1];
			Boolean includeAway= (Boolean)args[2];

			// With both flags false, no match passes.
			if (match.HomeTeamId == teamIndex && includeHome)
				return true;
			else if (match.AwayTeamId == teamIndex && includeAway)
				return true;
			else
				return false;
		}

		
		/// <summary>
		/// The header is written before the teams so TeamCount on disk matches them; default names
		/// are Team1, Team2 and so on.
		/// </summary>
		public void AddTeams(int teamCount)
		{
			mTeamCount = teamCount;

			ArrayList teams = new ArrayList(mTeamCount);
			for (int j = 0; j < mTeamCount; j++)
				teams.Add(new Team(this, j, "Team" + (j+1)));

			mLeagueStore.SaveHeader(this);
			mLeagueStore.SaveTeams(this, teams);
		}
		
		public void AddMatch(Match match)
		{
			ArrayList matches = mLeagueStore.LoadMatches(this);
			matches.Add(match);
			mMatchCount++;
			if (match.IsPlayed)
				mPlayedMatchCount++;
			// The header with the raised MatchCount is saved first, because later loads read
			// exactly MatchCount records after TeamCount team records.
			Save();

			// Sorted by date so file order follows the calendar; indexes come from the new record
			// positions on the next load.
			matches.Sort();
			mLeagueStore.SaveMatches(this, matches);
		}

		public void DeleteMatch(Match match)
		{
			ArrayList matches = mLeagueStore.LoadMatches(this);
			// Relies on match.Index being the match's current record position, as LoadMatch
			// assigns it; an index from an older load can point at a different match.
			matches.RemoveAt(match.Index);
			mMatchCount--;
			if (match.IsPlayed)
				mPlayedMatchCount--;
			Save();
			// File.OpenWrite doesn't truncate, so the old last record's bytes remain past the end,
			// but the reduced MatchCount keeps them from being read.
			mLeagueStore.SaveMatches(this, matches);
		}

		public void SortMatches()
		{
			ArrayList matches = mLeagueStore.LoadMatches(this);
			matches.Sort();
			mLeagueStore.SaveMatches(this, matches);
		}

		public void AddRound()
		{
			mRoundCount++;
			Save();
		}

		public void DeleteLastRound()
		{
			// Only an empty final round can be removed; any match in it throws.
			ArrayList matches = GetMatchesForRound(mRoundCount);
			if (matches.Count > 0)
				throw new Exception("Last round is not empty");

			mRoundCount--;
			Save();
		}

		public void Save()
		{
			mLeagueStore.SaveHeader(this);
		}
	}

	
	public class LeagueBinaryFile : ILeagueStore
	{
		private const int cFileVersion = 1;
		/// <summary>
		/// 4 magic + 1 version + 64 name + 2 year + 1 teams + 1 rounds + 2 matches + 2 played + 4
		/// one-byte settings + 8 table lines = 89.
		/// </summary>
		private const int cHeaderSize = 89;
		/// <summary>
		/// 40 bytes of UTF-8 name (4 per character) plus bonus and hidden points as one signed byte
		/// each.
		/// </summary>
		private const int cTeamSize = 42;
		/// <summary>
		/// Round 1 + year 2 + month 1 + day 1 + home 1 + away 1 + two signed goal bytes = 9.
		/// </summary>
		private const int cMatchSize = 9;
		private const int cTeamNameChars = 10;
		private const int cLeagueNameChars = 16;

		private string mFilename;

		public LeagueBinaryFile(string filename)
		{
			mFilename = filename;
		}

		public string Filename
		{
			get { return mFilename; }
			set { mFilename = value; }
		}


		public void LoadHeader(League league)
		{
			BinaryReader reader = new BinaryReader(File.OpenRead(mFilename));
			try {
				String sMagic = new String(reader.ReadChars(4));
				// The first four bytes must be 'mbTS'; anything else throws IOException.
				if (sMagic != "mbTS") {
					reader.Close();
					throw new IOException("Not a TeamStats file.");
				}

				// The version byte is skipped and not checked.
				reader.ReadByte();	//version

				// Reads the fixed 64-byte name field and strips its NUL padding.
				league.Name = (new UTF8Encoding()).GetString(reader.ReadBytes(4*cLeagueNameChars), 0, 4*cLeagueNameChars).TrimEnd('\0');

				short year = reader.ReadInt16();
				// A negative year marks a split season: -2004 loads as Year 2004 with IsSplit
				// true.
				league.IsSplit = (year < 0);
				league.Year = Math.Abs(year);

				league.TeamCount = reader.ReadByte();
				league.RoundCount = reader.ReadByte();
				league.MatchCount = reader.ReadInt16();
				league.PlayedMatchCount = reader.ReadInt16();
				league.WinPoints = reader.ReadByte();
				league.DrawPoints = reader.ReadByte();
				league.LossPoints = reader.ReadByte();
				league.TableSort = (TableSortMethod)reader.ReadByte();
				league.TableLines = reader.ReadInt64();
			} finally {
				if (reader != null)
					reader.Close();
			}
		}

		public ArrayList LoadTeams(League league)
		{
			ArrayList teams;
			
			BinaryReader reader = new BinaryReader(File.OpenRead(mFilename));
			try {
				// Needs league.TeamCount from LoadHeader to know how many 42-byte records follow.
				reader.ReadBytes(cHeaderSize);	//skip header

				teams = new ArrayList(league.TeamCount);
				for (int i = 0; i < league.TeamCount; i++)
					teams.Add(LoadTeam(league, i, reader));
			} finally {
				if (reader != null)
					reader.Close();
			}

			return teams;
		}

		public ArrayList LoadMatches(League league)
		{
			return LoadMatches(league, null);
		}

		public ArrayList LoadMatches(League league, MatchFilter filterMethod, params object[] args)
		{
			ArrayList matches = null;

			BinaryReader reader = new BinaryReader(File.OpenRead(mFilename));
			try {
				// With 20 teams, for example, the matches start at 89 + 20*42 = 929.
				reader.ReadBytes(cHeaderSize + league.TeamCount*cTeamSize);	//skip header and teams

				matches = new ArrayList(league.MatchCount);
				Match match;
				for (int i = 0; i < league.MatchCount; i++) {
					match = LoadMatch(league, i, reader);
					// Every record is read and keeps its file position as Index even when the
					// filter drops it, so filtered matches can still be saved in place.
					if (filterMethod == null || filterMethod(match, args))
						matches.Add(match);
				}
			} finally {
				if (reader != null)
					reader.Close();
			}

			return matches;
		}

		public void SaveHeader(League league)
		{
			// File.OpenWrite creates the file if it is missing and writes from the start without
			// truncating.
			BinaryWriter writer = new BinaryWriter(File.OpenWrite(mFilename));
			try {
				//version
				byte[] magic = {(byte)'m', (byte)'b', (byte)'T', (byte)'S'};
				writer.Write(magic);
				writer.Write(Convert.ToByte(cFileVersion));

				//header
				writer.Write(Utils.GetUtf8Bytes(league.Name, cLeagueNameChars));
				// Convert.To* throws OverflowException for values that don't fit the field, e.g.
				// more than 255 teams.
				writer.Write(Convert.ToInt16(league.IsSplit ? -league.Year : league.Year));
				writer.Write(Convert.ToByte(league.TeamCount));
				writer.Write(Convert.ToByte(league.RoundCount));
				writer.Write(Convert.ToInt16(league.MatchCount));
				writer.Write(Convert.ToInt16(league.PlayedMatchCount));
				writer.Write(Convert.ToByte(league.WinPoints));
				writer.Write(Convert.ToByte(league.DrawPoints));
				writer.Write(Convert.ToByte(league.LossPoints));
				writer.Write(Convert.ToByte((int)league.TableSort));
				writer.Write(league.TableLines);
			} finally {
				if (writer != null)
					writer.Close();
			}
		}

		public void SaveTeams(League league, ArrayList listTeams)
		{
			BinaryWriter writer = new BinaryWriter(File.OpenWrite(mFilename));
			try {
				// On a shorter file, writing after this seek extends the file.
				writer.Seek(cHeaderSize, SeekOrigin.Begin);
			
				if (listTeams != null) {
					foreach (Team team in listTeams) {
						SaveTeam(league, team, writer);
					}
				}
			} finally {
				if (writer != null)
					writer.Close();
			}
		}

		public void SaveMatches(League league, ArrayList listMatches)
		{
			BinaryWriter writer = new BinaryWriter(File.OpenWrite(mFilename));
			try {
				int offset = cHeaderSize + league.TeamCount*cTeamSize;
				writer.Seek(offset, SeekOrigin.Begin);

				if (listMatches != null) {
					foreach (Match match in listMatches) {
						SaveMatch(league, match, writer);
					}
				}
			} finally {
				if (writer != null)
					writer.Close();
			}
		}

		public void SaveMatch(League league, Match match)
		{
			// Matches made by the five-argument constructor have Index -1 until a load assigns
			// one.
			if (match.Index < 0)
				throw new InvalidOperationException("Index not set");

			BinaryWriter writer = new BinaryWriter(File.OpenWrite(mFilename));
			try {
				// With 20 teams, Index 5 goes to 89 + 840 + 45 = 974.
				int offset = cHeaderSize + league.TeamCount*cTeamSize + match.Index*cMatchSize;
				writer.Seek(offset, SeekOrigin.Begin);

				SaveMatch(league, match, writer);
			} finally {
				if (writer != null)
					writer.Close();
			}
		}

		public void SaveTeam(League league, Team team)
		{
			BinaryWriter writer = new BinaryWriter(File.OpenWrite(mFilename));
			try {
				int offset = cHeaderSize + team.Index*cTeamSize;
				writer.Seek(offset, SeekOrigin.Begin);

				SaveTeam(league, team, writer);
			} finally {
				if (writer != null)
					writer.Close();
			}
		}


		private Team LoadTeam(League league, int index, BinaryReader reader)
		{
			Team team = new Team(league, index);
			team.Name = (new UTF8Encoding()).GetString(reader.ReadBytes(4*cTeamNameChars), 0, 4*cTeamNameChars).TrimEnd('\0');

			// Signed bytes, so points from -128 to 127 round-trip.
			team.BonusPoints = reader.ReadSByte();
			team.HiddenPoints = reader.ReadSByte();

			return team;
		}

		private Match LoadMatch(League league, int index, BinaryReader reader)
		{
			Match match = new Match(league, index);

			match.Round = reader.ReadByte();
			int year = reader.ReadInt16();
			int month = reader.ReadByte();
			int day = reader.ReadByte();
			match.HomeTeamId = reader.ReadByte();
			match.AwayTeamId = reader.ReadByte();
			// Signed goals keep -1 for an unplayed match.
			match.HomeGoals = reader.ReadSByte();
			match.AwayGoals = reader.ReadSByte();
			// The date is built after all fields are read; a stored month or day out of range
			// throws ArgumentOutOfRangeException.
			match.Date = new DateTime(year, month, day);

			return match;
		}


		private void SaveTeam(League league, Team team, BinaryWriter writer)
		{
			writer.Write(Utils.GetUtf8Bytes(team.Name, cTeamNameChars));
			writer.Write(Convert.ToSByte(team.BonusPoints));
			writer.Write(Convert.ToSByte(team.HiddenPoints));
		}

		private void SaveMatch(League league, Match match, BinaryWriter writer)
		{
			writer.Write(Convert.ToByte(match.Round));
			writer.Write(Convert.ToInt16(match.Date.Year));
			writer.Write(Convert.ToByte(match.Date.Month));
			writer.Write(Convert.ToByte(match.Date.Day));
			writer.Write(Convert.ToByte(match.HomeTeamId));
			writer.Write(Convert.ToByte(match.AwayTeamId));
			writer.Write(Convert.ToSByte(match.HomeGoals));
			writer.Write(Convert.ToSByte(match.AwayGoals));
		}

		/// <summary>
		/// Moves the file only when the name changes and the target is available; later calls use
		/// the new name.
		/// </summary>
		public void Rename(string newFilename)
		{
			if (newFilename != mFilename) {
				if (!IsFilenameAvailable(newFilename))
					throw new IOException("Filename not available or invalid.");

				File.Move(mFilename, newFilename);
				mFilename = newFilename;
			}
		}

		public static string CreateFullFilename(string leaguename, int year, bool isSplit)
		{
			// Two-digit years: 'Liga' and 2004 give 'Liga04.ts', or 'Liga0405.ts' when split.
			string season = (year % 100).ToString("00");
			if (isSplit)
				season += ((year + 1) % 100).ToString("00");

			string filename = leaguename + season + ".ts";
			// Location is the plain file path, which file calls can open.
			string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			return Path.Combine(directory, filename);
		}

		/// <summary>
		/// Checks if a filename is valid and available.
		/// </summary>
		/// <param name="filename">The filename to check.</param>
		/// <returns>True, if the filename is valid and available.</returns>
		public static bool IsFilenameAvailable(string filename)
		{
			//check filename validity and availability
			bool fileExists = File.Exists(filename);
			bool filenameValid = true;
			if (!fileExists) {
				try {
					// Creating and deleting an empty file tests the name; only ArgumentException
					// marks it invalid, and other IO errors propagate.
					File.OpenWrite(filename).Close();
					File.Delete(filename);
				} catch (ArgumentException) {
					filenameValid = false;
				}
			}

			return (!fileExists && filenameValid);
		}
	}
	
	public class Match : IComparable
	{
		private League mLeague;
		private int mIndex;
		private int mHomeTeamId;
		private int mAwayTeamId;
		private int mHomeGoals;
		private int mAwayGoals;
		private int mRound;
		private DateTime mDate;


		/// <summary>
		/// Used when loading; the caller fills the fields from the file afterwards.
		/// </summary>
		public Match(League league, int index)
		{
			mLeague = league;
			mIndex = index;
		}

		public Match(League league, int round, DateTime date, int homeTeamId, int awayTeamId)
		{
			mLeague = league;
			mRound = round;
			mDate = date;
			mHomeTeamId = homeTeamId;
			mAwayTeamId = awayTeamId;
			// Goals of -1 mean not played; Index -1 means not yet stored.
			mHomeGoals = -1;
			mAwayGoals = -1;
			mIndex = -1;
		}


		public int Index
		{
			get { return mIndex; }
			set { mIndex = value; }
		}
		
		public int HomeTeamId
		{
			get { return mHomeTeamId; }
			set { mHomeTeamId = value; }
		}

		public string HomeTeamName
		{
			// Needs a league with a store; a match with a null league, as LeagueSKVFile builds,
			// throws here.
			get { return mLeague.GetTeam(mHomeTeamId).Name; }
		}

		public int AwayTeamId
		{
			get { return mAwayTeamId; }
			set { mAwayTeamId = value; }
		}

		public string AwayTeamName
		{
			get { return mLeague.GetTeam(mAwayTeamId).Name; }
		}

		public int HomeGoals
		{
			get { return mHomeGoals; }
			set { mHomeGoals = value; }
		}

		public string HomeGoalsString
		{
			get 
			{
				if (IsPlayed)
					return mHomeGoals.ToString();
				else
					return "";
			}
		}

		public int AwayGoals
		{
			get { return mAwayGoals; }
			set { mAwayGoals = value; }
		}

		public string AwayGoalsString
		{
			get 
			{
				if (IsPlayed)
					return mAwayGoals.ToString();
				else
					return "";
			}
		}

		public int Round
		{
			get { return mRound; }
			set { mRound = value; }
		}

		public DateTime Date
		{
			get { return mDate; }
			set { mDate = value; }
		}
		
		public bool IsPlayed
		{
			// Only the home goals decide; SetResult and SetNotPlayed keep both sides in step.
			get { return mHomeGoals > -1; }
		}
		
		public Team GetOpponent(Team team)
		{
			// Returns null for a team that isn't in this match, while the goal methods return -1.
			if (team.Index == mHomeTeamId)
				return mLeague.GetTeam(mAwayTeamId);
			else if (team.Index == mAwayTeamId)
				return mLeague.GetTeam(mHomeTeamId);
			else
				return null;
		}
		
		public int GetGoalsFor(Team team)
		{
			if (team.Index == mHomeTeamId)
				return mHomeGoals;
			else if (team.Index == mAwayTeamId)
				return mAwayGoals;
			else
				return -1;
		}

		public int GetGoalsAgainst(Team team)
		{
			if (team.Index == mHomeTeamId)
				return mAwayGoals;
			else if (team.Index == mAwayTeamId)
				return mHomeGoals;
			else
				return -1;
		}

		/// <summary>
		/// Sets the match result. Set both parameters to negative values to set "Not Played".
		/// </summary>
		/// <param name="homeGoals">The goals of the home team</param>
		/// <param name="awayGoals">The goals of the away team</param>
		public void SetResult(int homeGoals, int awayGoals)
		{
			// If either side is negative both become -1, so SetResult(2, -1) leaves the match
			// unplayed.
			if (homeGoals < 0 || awayGoals < 0) {
				SetNotPlayed();
				return;
			}

			mHomeGoals = homeGoals;
			mAwayGoals = awayGoals;
		}

		public void SetNotPlayed()
		{
			mHomeGoals = -1;
			mAwayGoals = -1;
		}


		public void Save()
		{
			mLeague.LeagueStore.SaveMatch(mLeague, this);
		}


		public override string ToString()
		{
			// E.g. '14/8 Alpha-Beta 2-1'; an unplayed match ends in ' -'.
			return mDate.Day + "/" + mDate.Month + " " + HomeTeamName + "-" + AwayTeamName + " " + HomeGoalsString + "-" + AwayGoalsString;
		}


		#region IComparable Members

		public int CompareTo(object obj)
		{
			Match other = (Match)obj;
			// Orders by date only; matches on the same date compare equal, and ArrayList.Sort may
			// change their relative order.
			if (Date < other.Date)
				return -1;
			else if (Date > other.Date)
				return 1;
			else
				return 0;
		}

		#endregion
	}
	
	public class Table
	{
		private League mLeague;
		private ArrayList mTeamList;

		private bool mIncludeHome;
		private bool mIncludeAway;
		private bool mIsForward;
		private int mMaxMatches;

        /// <summary>
        /// Standings over played matches: includeHome and includeAway choose which side of each
        /// match counts, maxMatches caps matches per team (-1 for no cap), and isForward picks
        /// oldest-first or newest-first, so with a cap the direction decides which matches are
        /// kept.
        /// </summary>
        public Table(League league, bool includeHome, bool includeAway, bool isForward, int maxMatches)
		{
			mLeague = league;
			mIncludeHome = includeHome;
			mIncludeAway = includeAway;
			mIsForward = isForward;
			mMaxMatches = maxMatches;

			Build();
			Sort();
		}

		public ArrayList TeamList
		{
			get { return mTeamList; }
		}

		public TableTeam GetTableTeam(Team team)
		{
			int pos = 1;
			foreach (TableTeam tableTeam in mTeamList) {
				if (tableTeam.Index == team.Index) {
					// Position is recomputed from the current sorted order on every call and
					// stored on the TableTeam.
					tableTeam.Position = pos;
					return tableTeam;
				}

				pos++;
			}

			return null;
		}


		private void Build()
		{
			ArrayList teams = mLeague.GetTeams();
			mTeamList = new ArrayList(teams.Count);

			foreach (Team team in teams) {
				mTeamList.Add(new TableTeam(team));
			}

			ArrayList matches = mLeague.GetMatches(true);

			int n, end, step;
			if (mIsForward) {
				n = 0;
				end = matches.Count;
				step = 1;
			} else {
				n = matches.Count - 1;
				end = -1;
				step = -1;
			}

			for (int i = n; i != end; i+=step) {
				Match match = (Match)matches[i];

				if (mIncludeHome)
					((TableTeam)mTeamList[match.HomeTeamId]).AddMatch(match, mMaxMatches);

				if (mIncludeAway)
					((TableTeam)mTeamList[match.AwayTeamId]).AddMatch(match, mMaxMatches);
			}
		}

		private void Sort()
		{
			// Bonus points apply only to the full table: home and away with no match cap.
			bool includeBonusPoints = (mIncludeHome && mIncludeAway && mMaxMatches == -1);

			foreach (TableTeam tableTeam in mTeamList) {
				tableTeam.SumUp(mLeague.WinPoints, mLeague.DrawPoints, mLeague.LossPoints, includeBonusPoints);
			}

			mTeamList.Sort();
		}
	}


	public class TableTeam : IComparable
	{
		private Team mTeam;
		private int mPosition;
		private int mPlayed;
		private int mWon;
		private int mDrawn;
		private int mLost;
		private int mFor;
		private int mAgainst;
		private int mGoalDiff;
		private int mPoints;


		public TableTeam(Team team) 
		{ 
			mTeam = team; 
		}


		public string Name
		{
			get { return mTeam.Name; }
		}

		public int Index
		{
			get { return mTeam.Index; }
		}

		public int Position
		{
			get { return mPosition; }
			set { mPosition = value; }
		}

		public int Played
		{
			get { return mPlayed; }
		}

		public int Won
		{
			get { return mWon; }
		}

		public float WonPercent
		{
			get { if (mPlayed <= 0) return 0; else return ((float)mWon / (float)mPlayed); }
		}

		public int Drawn
		{
			get { return mDrawn; }
		}

		public float DrawnPercent
		{
			get { if (mPlayed <= 0) return 0; else return ((float)mDrawn / (float)mPlayed); }
		}

		public int Lost
		{
			get { return mLost; }
		}

		public float LostPercent
		{
			get { if (mPlayed <= 0) return 0; else return ((float)mLost / (float)mPlayed); }
		}

		public int For
		{
			get { return mFor; }
		}

		public float ForAvg
		{
			get { if (mPlayed <= 0) return 0; else return ((float)mFor / (float)mPlayed); }
		}

		public int Against
		{
			get { return mAgainst; }
		}

		public float AgainstAvg
		{
			get { if (mPlayed <= 0) return 0; else return ((float)mAgainst / (float)mPlayed); }
		}
		
		public int GoalDiff
		{
			get { return mGoalDiff; }
		}

		public int Points
		{
			get { return mPoints; }
		}


		/// <summary>
		/// Adds one played match from this team's side and ignores further matches once maxMatches
		/// (unless -1) is reached; a team that isn't home is treated as away, so a 2-1 home result
		/// adds a win, 2 for and 1 against.
		/// </summary>
		public void AddMatch(Match match, int maxMatches)
		{
			// already all played?
			if (maxMatches > -1 && mPlayed >= maxMatches)
				return;

			//get goals
			int goalsFor, goalsAgainst;
			if (match.HomeTeamId == mTeam.Index) {
				goalsFor = match.HomeGoals;
				goalsAgainst = match.AwayGoals;
			} else {
				goalsFor = match.AwayGoals;
				goalsAgainst = match.HomeGoals;
			}

			mPlayed++;
			if (goalsFor > goalsAgainst)
				mWon++;
			else if (goalsAgainst > goalsFor)
				mLost++;
			else
				mDrawn++;

			mFor += goalsFor;
			mAgainst += goalsAgainst;
		}

		public void SumUp(int winPoints, int drawPoints, int lossPoints, bool includeBonusPoints)
		{
			// E.g. 5 wins, 2 draws and 1 loss at 3/1/0 give 17, plus any bonus.
			mPoints = mWon*winPoints + mDrawn*drawPoints + mLost*lossPoints;

			if (includeBonusPoints)
				mPoints += mTeam.BonusPoints;

			mGoalDiff = mFor - mAgainst;
		}


		#region IComparable Members

		/// <summary>
		/// Tries criteria 0 to 6 in turn until one differs; index is the last criterion, so teams
		/// with different indexes never tie.
		/// </summary>
		public int CompareTo(object obj) 
		{
			TableTeam otherTeam = (TableTeam)obj;
			int result;
			int n = 0;

			do {
				result = CompareValue(otherTeam, n++);
			} while (result == 0 && n < 7);

			return result;
		}

		#endregion

		private int CompareValue(TableTeam enemy, int n)
		{
			int value1 = 0, value2 = 0;

			switch (n)
			{
				case 0: // compare points
					value1 = mPoints;
					value2 = enemy.mPoints;
					break;

				case 1: // compare hiddenpoints
					value1 = mTeam.HiddenPoints;
					value2 = enemy.mTeam.HiddenPoints;
					break;

				case 2: // compare primary method
					value1 = GetCompareValue(2);
					value2 = enemy.GetCompareValue(2);
					break;

				case 3: // compare secondary method
					value1 = GetCompareValue(3);
					value2 = enemy.GetCompareValue(3);
					break;

				case 4: // compare tertiary method
					value1 = GetCompareValue(4);
					value2 = enemy.GetCompareValue(4);
					break;

				case 5: // compare name alphabetical
					value2 = Name.CompareTo(enemy.Name);
					break;

				case 6: // compare index to make a cut
					value1 = mTeam.Index;
					value2 = enemy.mTeam.Index;
					break;
			}

			// Higher values sort first. In case 5 value1 stays 0 and value2 holds the name
			// comparison, so names come out alphabetical; in case 6 the higher index comes first.
			if (value1 < value2) return +1;
			if (value1 > value2) return -1;
			return 0;
		}

		private int GetCompareValue(int n)
		{
			int value = 0;
			// Reads the rule from the team's League, so Team.League must be set. Each rule orders
			// three stats for steps 2-4, e.g. Wins_GoalDiff compares wins, then goal difference,
			// then goals for. An undefined rule gives 0 at every step.
			switch (mTeam.League.TableSort)
			{
				case TableSortMethod.GoalDiff_GoalsFor:
					switch (n)
					{					
						case 2:
							value = mGoalDiff;
							break;
						case 3:
							value = mFor;
							break;
						case 4:
							value = mWon;
							break;
					}
					break;

				case TableSortMethod.GoalDiff_Wins:
					switch (n)
					{					
						case 2:
							value = mGoalDiff;
							break;
						case 3:
							value = mWon;
							break;
						case 4:
							value = mFor;
							break;
					}
					break;

				case TableSortMethod.Wins_GoalDiff:
					switch (n)
					{					
						case 2:
							value = mWon;
							break;
						case 3:
							value = mGoalDiff;
							break;
						case 4:
							value = mFor;
							break;
					}
					break;

				case TableSortMethod.Wins_GoalsFor:
					switch (n)
					{					
						case 2:
							value = mWon;
							break;
						case 3:
							value = mFor;
							break;
						case 4:
							value = mGoalDiff;
							break;
					}
					break;

				case TableSortMethod.GoalsFor_GoalDiff:
					switch (n)
					{					
						case 2:
							value = mFor;
							break;
						case 3:
							value = mGoalDiff;
							break;
						case 4:
							value = mWon;
							break;
					}
					break;

				case TableSortMethod.GoalsFor_Wins:
					switch (n)
					{					
						case 2:
							value = mFor;
							break;
						case 3:
							value = mWon;
							break;
						case 4:
							value = mGoalDiff;
							break;
					}
					break;
			}

			return value;
		}
	}

	public class Team : IComparable
	{
		private League mLeague;
		private int mIndex;
		private string mName;
		private int mBonusPoints;
		private int mHiddenPoints;

		public Team(League league, int index) 
		{ 
			mLeague = league;
			mIndex = index;
		}

		public Team(League league, int index, string name) 
		{ 
			mLeague = league;
			mIndex = index;
			mName = name;
		}


		public League League
		{
			get { return mLeague; }
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public int Index
		{
			get { return mIndex; }
		}

		public int BonusPoints
		{
			get { return mBonusPoints; }
			set { mBonusPoints = value; }
		}

		public int HiddenPoints
		{
			get { return mHiddenPoints; }
			set { mHiddenPoints = value; }
		}

		public void Save()
		{
			// Writes only this team's record, at 89 + Index*42 in a binary file.
			mLeague.LeagueStore.SaveTeam(mLeague, this);
		}


		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Orders by name using the current culture's string comparison.
			return mName.CompareTo(((Team)obj).mName);
		}

		#endregion

		public override string ToString()
		{
			return Name;
		}

	}
}
