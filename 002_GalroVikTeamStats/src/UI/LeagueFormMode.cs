/*
 * Declares option sets for the league form (new or edit) and for table display: goals or result,
 * which rounds, and which matches.
 */
using System.Windows.Forms;
using GalroVik.TeamStats.LiveUpdate;

namespace GalroVik.TeamStats.UI
{
    public enum LeagueFormMode
    {
        New,
        Edit
    }
    public enum TableViewMode 
    { 
        Goals,
        Result
    }
    public enum TableRoundsMode
    {
        All,
        First,
        Last
    }
    public enum TableMatchesMode
    {
        All,
        Home,
        Away
    }
}
