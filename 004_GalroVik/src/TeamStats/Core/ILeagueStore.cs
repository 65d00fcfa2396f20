/*
 * Contract for loading and saving a league's header, teams and matches. The target league is
 * passed to each call, and teams and matches travel as untyped ArrayLists.
 */
using System.Collections;

namespace GalroVik.TeamStats.Core
{
	/// <summary>
	/// Required interface for loading and saving league data.
	/// </summary>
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
