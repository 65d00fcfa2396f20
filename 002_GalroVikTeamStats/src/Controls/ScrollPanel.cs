using System.Windows.Forms;

namespace GalroVik.TeamStats.Controls
{
	/// <summary>
	/// A panel whose rows of check boxes scroll when they outgrow it.
	/// </summary>
	public class ScrollPanel : Panel
	{
		public ScrollPanel()
		{
			AutoScroll = true;
		}
	}
}
