/*
 * Storage contract for a league: load and save its header, teams and matches, with optional
 * filtered loading of matches.
 */
using System.Collections;

namespace GalroVik.TeamStats.Core
{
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
