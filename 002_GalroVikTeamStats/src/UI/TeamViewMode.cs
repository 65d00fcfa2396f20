/*
 * Declares option sets for the team view (table or matches) and for which of its matches to show.
 */
using GalroVik.TeamStats.LiveUpdate;
using System.Windows.Forms;

namespace GalroVik.TeamStats.UI
{
    public enum TeamViewMode { Table, Matches }
    public enum TeamMatchesMode { All, Home, Away }
}
