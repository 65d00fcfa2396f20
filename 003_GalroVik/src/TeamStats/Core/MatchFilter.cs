/*
 * Predicate deciding whether each loaded match enters the LoadMatches result.
 */
namespace GalroVik.TeamStats.Core
{
	public delegate bool MatchFilter(Match match, params object[] args);
}
