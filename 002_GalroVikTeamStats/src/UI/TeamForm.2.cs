using GalroVik.TeamStats.DataModel;
using GalroVik.TeamStats.LiveUpdate;
using GalroVik.TeamStats.StandardCode;
using System.Windows.Forms;

namespace GalroVik.TeamStats.UI
{
    /// <summary>
    /// Team view shows either the table or the match list.
    /// </summary>
    public enum TeamViewMode { Table, Matches }
    public enum TeamMatchesMode { All, Home, Away }
}
