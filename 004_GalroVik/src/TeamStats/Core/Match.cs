using System;

namespace GalroVik.TeamStats.Core
{
	/// <summary>
	/// Represents a single match in the leage.
	/// </summary>
	public class Match : IComparable
	{
		private League mLeague;
		private int mMatchId;
		private DateTime mDate;
		private int mHomeTeamIndex;
		private int mAwayTeamIndex;
		/// <summary>
		/// Goals start at -1 so an unplayed match can be told apart from a 0-0 draw; IsPlayed
		/// checks only the home side.
		/// </summary>
		private int mHomeGoals = -1;
		private int mAwayGoals = -1;
		private int mRound;
		private int mIndex;

		public Match(League league, int matchId, DateTime date, int homeTeamIndex, int awayTeamIndex)
		{
			mLeague = league;
			mMatchId = matchId;
			mDate = date;
			mHomeTeamIndex = homeTeamIndex;
			mAwayTeamIndex = awayTeamIndex;
		}

		/// <summary>
		/// The league that contains this match.
		/// </summary>
		public League League
		{
			get { return mLeague; }
		}
		/// <summary>
		/// Unique identifier for the match.
		/// </summary>
		public int MatchId
		{
			get { return mMatchId; }
			set { mMatchId = value; }
		}
		/// <summary>
		/// The date the match will be played.
		/// </summary>
		public DateTime Date
		{
			get { return mDate; }
		}
		/// <summary>
		/// The index of the home team.
		/// </summary>
		public int HomeTeamIndex
		{
			get { return mHomeTeamIndex; }
		}
		/// <summary>
		/// The index of the away team.
		/// </summary>
		public int AwayTeamIndex
		{
			get { return mAwayTeamIndex; }
		}
		/// <summary>
		/// The number of goals scored by the home team.
		/// </summary>
		public int HomeGoals
		{
			get { return mHomeGoals; }
			set { mHomeGoals = value; }
		}
		/// <summary>
		/// The number of goals scored by the away team.
		/// </summary>
		public int AwayGoals
		{
			get { return mAwayGoals; }
			set { mAwayGoals = value; }
		}
		/// <summary>
		/// The week of the season the match will be played.
		/// </summary>
		public int Round
		{
			get { return mRound; }
			set { mRound = value;}
		}
		/// <summary>
		/// The order of the match in the league.
		/// </summary>
		public int Index
		{
			get { return mIndex; }
			set { mIndex = value; }
		}
		/// <summary>
		/// Indicates whether the match has been played.
		/// </summary>
		public bool IsPlayed
		{
			// Only HomeGoals is tested, so a match with home goals set and away goals still -1
			// counts as played.
			get { return (mHomeGoals > -1); }
		}

		/// <summary>
		/// Orders matches by date alone; equal dates and non-Match arguments both compare as 0, so
		/// sorting keeps no fixed order among same-day matches.
		/// </summary>
		public int CompareTo(object x)
		{
			Match match = x as Match;
			if (match != null)
			{
				if (mDate < match.mDate)
				{ return -1; }
				else if (mDate > match.mDate)
				{ return 1; }
				else
				{ return 0; }
			}
			return 0;
		}
	}
}
