/*
 * Lists the application's overall UI states and the views of a league.
 */
namespace GalroVik.TeamStats
{
	public enum UIMode
	{
		Normal,
		NoLeagues
	}

	public enum LeagueViewMode
	{
		Table,
		Matches,
		Teams,
		League
	}
}
