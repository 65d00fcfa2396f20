using System.Collections;

namespace GalroVik.TeamStats.Core
{
	/// <summary>
	/// Determines what method to use to sort the league table.
	/// </summary>
	public enum TableSortMethod
	{
		GoalDiff_GoalsFor,
		GoalDiff_Wins,
		Wins_GoalDiff,
		Wins_GoalsFor,
		GoalsFor_GoalDiff,
		GoalsFor_Wins
	}

	/// <summary>
	/// Represents a league.
	/// </summary>
	public class League 
	{
		private string mLeagueName;
		private int mYear;
		private int mPreviousYear;
		private ArrayList mArrTeams;
		private ArrayList mArrMatches;
		private long mTableLines = 0;
		private int mTeamCount;
		private int mMatchCount;
		private TableSortMethod mTableSort;
		private int mWinPoints;
		private int mDrawPoints;
		private int mLossPoints;
		private string mFilename;
		private int mRoundCount;
		private int mPlayedMatchCount;
		private bool mIsSplit = false;

		/// <summary>
		/// The name of the league.
		/// </summary>
		public string Name
		{
			get { return mLeagueName; }
			set { mLeagueName = value; }
		}
		/// <summary>
		/// The year the league ends if split year, or
		/// the year of the first match.
		/// </summary>
		public int Year
		{
			get { return mYear; }
			set { mYear = value; }
		}
		/// <summary>
		/// The year the league starts if split year, or
		/// the year of the last match.
		/// </summary>
		public int PreviousYear
		{
			get { return mPreviousYear; }
			set { mPreviousYear = value; }
		}
		/// <summary>
		/// List of teams in the league.
		/// </summary>
		public ArrayList TeamList
		{
			get { return mArrTeams; }
			// The old list is left as it is, since another owner may still use it.
			set 
			{
				mArrTeams = value; 
			}
		}
		/// <summary>
		/// List of matches in the league.
		/// </summary>
		public ArrayList MatchList
		{
			get { return mArrMatches; }
			set 
			{
				mArrMatches = value; 
			}
		}
		/// <summary>
		/// Determines which lines in the league table to highlight or dim.
		/// </summary>
		public long TableLines
		{
			// Bit n-1 set means table line n is marked; for example lines 1 and 3 give 0b101 = 5.
			get { return mTableLines; }
			set { mTableLines = value; }
		}
		/// <summary>
		/// Number of teams in the league.
		/// </summary>
		public int TeamCount
		{
			get { return mTeamCount; }
			set { mTeamCount = value; }
		}
		/// <summary>
		/// Number of matches in the league.
		/// </summary>
		public int MatchCount
		{
			get { return mMatchCount; }
			set { mMatchCount = value; }
		}
		/// <summary>
		/// How league tables are sorted.
		/// </summary>
		public TableSortMethod TableSort
		{
			get { return mTableSort; }
			set { mTableSort = value; }
		}
		/// <summary>
		/// Number of points awarded for a win.
		/// </summary>
		public int WinPoints
		{
			get { return mWinPoints; }
			set { mWinPoints = value; }
		}
		/// <summary>
		/// Number of points awarded for a deaw.
		/// </summary>
		public int DrawPoints
		{
			get { return mDrawPoints; }
			set { mDrawPoints = value; }
		}
		/// <summary>
		/// Number of points awarded for a loss.
		/// </summary>
		public int LossPoints
		{
			get { return mLossPoints; }
			set { mLossPoints = value; }
		}
		/// <summary>
		/// The filename of the league.
		/// </summary>
		public string Filename
		{
			get { return mFilename; }
			set { mFilename = value; }
		}
		/// <summary>
		/// Total number of rounds in league.
		/// </summary>
		public int RoundCount
		{
			get { return mRoundCount; }
			set { mRoundCount = value; }
		}
		/// <summary>
		/// Number of matches that have been played.
		/// </summary>
		public int PlayedMatchCount
		{
			get { return mPlayedMatchCount; }
			set { mPlayedMatchCount = value; }
		}
		/// <summary>
		/// Indicates whether the league spans a calendar year.
		/// </summary>
		public bool IsSplit
		{
			get { return mIsSplit; }
			set { mIsSplit = value; }
		}
	}
}
