using System;
using System.Collections;

namespace GalroVik.TeamStats.Core
{
	/// <summary>
	/// Figures over a league's played matches, counted once in the constructor. The shares are
	/// fractions of the matches played and the averages are per match; both are 0 before any
	/// match is played.
	/// </summary>
	public class LeagueStats
	{
		private int mPlayed;
		private int mHomeWins;
		private int mDraws;
		private int mAwayWins;
		private int mHomeGoals;
		private int mAwayGoals;
		private ArrayList mResultList = new ArrayList();

		public LeagueStats(League league)
		{
			foreach (Match match in league.GetMatches(true)) {
				mPlayed++;
				if (match.HomeGoals > match.AwayGoals)
					mHomeWins++;
				else if (match.HomeGoals < match.AwayGoals)
					mAwayWins++;
				else
					mDraws++;

				mHomeGoals += match.HomeGoals;
				mAwayGoals += match.AwayGoals;
				AddResult(match.HomeGoals, match.AwayGoals);
			}
			mResultList.Sort();
		}

		public int Played
		{
			get { return mPlayed; }
		}

		public int HomeWins
		{
			get { return mHomeWins; }
		}

		public int Draws
		{
			get { return mDraws; }
		}

		public int AwayWins
		{
			get { return mAwayWins; }
		}

		public float HomeWinPercent
		{
			get { return Share(mHomeWins); }
		}

		public float DrawPercent
		{
			get { return Share(mDraws); }
		}

		public float AwayWinPercent
		{
			get { return Share(mAwayWins); }
		}

		public int Goals
		{
			get { return mHomeGoals + mAwayGoals; }
		}

		public int HomeGoals
		{
			get { return mHomeGoals; }
		}

		public int AwayGoals
		{
			get { return mAwayGoals; }
		}

		public float GoalAvg
		{
			get { return Share(Goals); }
		}

		public float HomeGoalAvg
		{
			get { return Share(mHomeGoals); }
		}

		public float AwayGoalAvg
		{
			get { return Share(mAwayGoals); }
		}

		/// <summary>
		/// The i-th most frequent score, from 0; null past the last one.
		/// </summary>
		public Result GetFrequentResult(int i)
		{
			if (i < mResultList.Count)
				return (Result)mResultList[i];
			else
				return null;
		}

		private float Share(int value)
		{
			if (mPlayed <= 0)
				return 0;
			else
				return (float)value / (float)mPlayed;
		}

		private void AddResult(int homeGoals, int awayGoals)
		{
			foreach (Result result in mResultList) {
				if (result.IsResult(homeGoals, awayGoals)) {
					result.Count += 1;
					return;
				}
			}
			mResultList.Add(new Result(homeGoals, awayGoals));
		}
	}
}
