/*
 * Declares the orders a league table can be sorted by, a delegate for filtering matches with extra
 * arguments, and the storage contract for loading and saving a league's header, team list and
 * match list, either whole or one team or match at a time.
 */
using System.Collections;

namespace GalroVik.TeamStats.Core
{
	public enum TableSortMethod
	{
		GoalDiff_GoalsFor,		// Most common
		GoalDiff_Wins,
		Wins_GoalDiff,			// English league
		Wins_GoalsFor,
		GoalsFor_GoalDiff,
		GoalsFor_Wins,
	}

	public delegate bool MatchFilter(Match match, params object[] args);

	public interface ILeagueStore
	{
		void LoadHeader(League league);
		ArrayList LoadTeams(League league);
		ArrayList LoadMatches(League league);
		ArrayList LoadMatches(League league, MatchFilter filterMethod, params object[] args);

		void SaveHeader(League league);
		void SaveTeams(League league, ArrayList listTeams);
		void SaveMatches(League league, ArrayList listMatches);
		void SaveMatch(League league, Match match);
		void SaveTeam(League league, Team team);
	}
}
