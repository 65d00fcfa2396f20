/*
 * Builds small league files through Leagues.Make and checks the figures computed from them: the
 * order of scores by frequency, per-match shares and averages that skip unplayed matches, and the
 * table order when teams are level on points.
 */
using System.Collections;
using GalroVik.TeamStats.Core;
using Xunit;

namespace GalroVik.TeamStats.Tests
{
	/// <summary>
	/// The league rules the tabs show: LeagueStats, Result and the table's sort methods.
	/// </summary>
	public class CoreTests
	{
		[Fact]
		public void ResultsSortMostFrequentFirst()
		{
			Result once = new Result(1, 0);
			Result twice = new Result(2, 2);
			twice.Count += 1;
			ArrayList list = new ArrayList();
			list.Add(once);
			list.Add(twice);
			list.Sort();
			// CompareTo compares the other result's count with this one's, so Sort puts the
			// count-2 result ahead of the count-1 one.
			Assert.Same(twice, list[0]);
			Assert.True(twice.IsResult(2, 2));
			Assert.False(twice.IsResult(2, 1));
		}

		[Fact]
		public void LeagueStatsCountOnlyPlayedMatches()
		{
			Leagues.Clean();
			League league = Leagues.Make("Stats", 2005, false, new string[] { "A", "B", "C", "D" },
				"1;2005-03-05;1;2;2;1", "1;2005-03-05;3;4;0;0",
				"2;2005-03-12;2;3;1;3", "2;2005-03-12;4;1;2;1",
				"3;2005-03-19;1;3");
			LeagueStats stats = new LeagueStats(league);
			// The fifth match has no goals and so is not played; with four played matches each
			// share is n/4, for example 2 home wins gives 0.5.
			Assert.Equal(4, stats.Played);
			Assert.Equal(2, stats.HomeWins);
			Assert.Equal(1, stats.Draws);
			Assert.Equal(1, stats.AwayWins);
			Assert.Equal(0.5f, stats.HomeWinPercent);
			Assert.Equal(0.25f, stats.DrawPercent);
			Assert.Equal(0.25f, stats.AwayWinPercent);
			Assert.Equal(10, stats.Goals);
			Assert.Equal(5, stats.HomeGoals);
			Assert.Equal(5, stats.AwayGoals);
			Assert.Equal(2.5f, stats.GoalAvg);
			Assert.Equal(1.25f, stats.HomeGoalAvg);
			Result first = stats.GetFrequentResult(0);
			// The score 2-1 came twice and every other score once, so it sorts first; three
			// distinct scores make index 3 null.
			Assert.True(first.IsResult(2, 1));
			Assert.Equal(2, first.Count);
			Assert.NotNull(stats.GetFrequentResult(2));
			Assert.Null(stats.GetFrequentResult(3));

			// Before any match is played the shares and averages are 0.
			LeagueStats none = new LeagueStats(Leagues.Make("None", 2005, false, new string[] { "A", "B" }, "1;2005-03-05;1;2"));
			Assert.Equal(0, none.Played);
			Assert.Equal(0f, none.HomeWinPercent);
			Assert.Equal(0f, none.GoalAvg);
			Assert.Null(none.GetFrequentResult(0));
		}

		[Fact]
		public void TheLeaguesSortMethodOrdersTeamsLevelOnPoints()
		{
			Leagues.Clean();
			// A and B both win once: A by 3-2 (more goals), B by 2-0 (better difference).
			League league = Leagues.Make("Sort", 2005, false, new string[] { "A", "B", "C" },
				"1;2005-03-05;1;3;3;2", "2;2005-03-12;2;3;2;0");
			Assert.Equal("B A C", Order(league, TableSortMethod.GoalDiff_GoalsFor));
			Assert.Equal("A B C", Order(league, TableSortMethod.GoalsFor_GoalDiff));
		}

		static string Order(League league, TableSortMethod method)
		{
			league.TableSort = method;
			league.Save();
			// Save writes the chosen sort method to the file, and the table is built from a fresh
			// League read back from that file.
			Table table = new Table(Leagues.Open(league.Name, league.Year, league.IsSplit), true, true, true, -1);
			string order = "";
			foreach (TableTeam team in table.TeamList)
				order += (order.Length > 0 ? " " : "") + team.Name;
			return order;
		}
	}
}
