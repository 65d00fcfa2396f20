using System;

namespace GalroVik.TeamStats.Core
{
	/// <summary>
	/// A score and how often it came. Results sort most frequent first.
	/// </summary>
	public class Result : IComparable
	{
		private int mHomeGoals;
		private int mAwayGoals;
		private int mCount;

		/// <summary>
		/// A result is created when its score first comes, so it starts at a count of 1.
		/// </summary>
		public Result(int homeGoals, int awayGoals)
		{
			mHomeGoals = homeGoals;
			mAwayGoals = awayGoals;
			mCount = 1;
		}

		public int HomeGoals
		{
			get { return mHomeGoals; }
		}

		public int AwayGoals
		{
			get { return mAwayGoals; }
		}

		public int Count
		{
			get { return mCount; }
			set { mCount = value; }
		}

		public bool IsResult(int homeGoals, int awayGoals)
		{
			return mHomeGoals == homeGoals && mAwayGoals == awayGoals;
		}

		public int CompareTo(object obj)
		{
			return ((Result)obj).mCount.CompareTo(mCount);
		}
	}
}
