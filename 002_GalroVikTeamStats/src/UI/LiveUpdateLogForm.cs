/*
 * Displays the stored live-update log in a screen-height scrolling text box.
 */
using System.Drawing;
using System.Windows.Forms;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI
{
	public class LiveUpdateLogForm : Form
	{
		public LiveUpdateLogForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			int height = Screen.PrimaryScreen.WorkingArea.Height;

			Label labelInfo = new Label();
			labelInfo.Parent = this;
			labelInfo.Bounds = new Rectangle(8,6,232,16);
			labelInfo.Font = new Font("Tahoma",8,FontStyle.Regular);
			labelInfo.Text = Language.GetString("liveupdatelogform","lastloglabel");

			TextBox textBoxLog = new TextBox();
			textBoxLog.Parent = this;
			textBoxLog.Bounds = new Rectangle(8,24,224,height - 78);
			textBoxLog.Font = new Font("Tahoma",8,FontStyle.Regular);
			textBoxLog.Multiline = true;
			textBoxLog.Text = AppState.Instance.LiveUpdateLog;
			textBoxLog.ScrollBars = ScrollBars.Both;

			Button buttonClose = new Button();
			buttonClose.Parent = this;
			buttonClose.Bounds = new Rectangle(8,height - 36,60,20);
			buttonClose.Font = MainForm.cButtonFont;
			buttonClose.Text = Language.GetString("liveupdatelogform","close");
			buttonClose.DialogResult = DialogResult.OK;

			this.Text = Language.GetString("liveupdatelogform","title");
		}
	}
}
