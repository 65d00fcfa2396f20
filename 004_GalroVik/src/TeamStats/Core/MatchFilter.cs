/*
 * Predicate for matches, taking extra arguments supplied by the caller.
 */
namespace GalroVik.TeamStats.Core
{
	public delegate bool MatchFilter(Match match, params object[] args);
}
