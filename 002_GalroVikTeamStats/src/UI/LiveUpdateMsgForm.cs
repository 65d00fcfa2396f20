/*
 * Draws a borderless 200×100 box at (20,60) with a downloading message, and on each paint adds its
 * own one-pixel black frame and a 32×32 embedded icon.
 */
using System.Drawing;
using System.Windows.Forms;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI
{
	public class LiveUpdateMsgForm : Form
	{
		public LiveUpdateMsgForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Label label = new Label();
			label.Parent = this;
			label.Bounds = new Rectangle(50,20,140,70);
			label.Text = Language.GetString("liveupdate", "downloading");

			this.Text = "LiveUpdate";
			this.FormBorderStyle = FormBorderStyle.None;
			this.Bounds = new Rectangle(20,60,200,100);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			using (Pen pen = new Pen(Color.Black, 1))
			using (Icon icon = Utils.LoadEmbeddedIcon("GalroVik.TeamStats.LiveUpdate.ico", 32, 32))
			{
				e.Graphics.DrawRectangle(pen, 0, 0,this.Width-1,this.Height-1);
				e.Graphics.DrawIcon(icon, 10, 20);
			}
		}
	}
}
