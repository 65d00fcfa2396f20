/*
 * Tie-break rules applied after points; each value is stored as one header byte.
 */
namespace GalroVik.TeamStats.Core
{
	public enum TableSortMethod
	{
		GoalDiff_GoalsFor = 0,
		GoalDiff_Wins = 1,
		Wins_GoalDiff = 2,
		Wins_GoalsFor = 3,
		GoalsFor_GoalDiff = 4,		
		GoalsFor_Wins = 5
	};
}
