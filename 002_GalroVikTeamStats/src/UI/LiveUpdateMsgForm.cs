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
			e.Graphics.DrawRectangle(new Pen(Color.Black, 1), 0, 0,this.Width-1,this.Height-1);
			e.Graphics.DrawIcon(Utils.LoadEmbeddedIcon("GalroVik.TeamStats.LiveUpdate.ico", 32, 32), 10, 20);
		}
	}
}
