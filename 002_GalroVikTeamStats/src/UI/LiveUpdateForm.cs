/*
 * Shows a dialog with two tabs: one lists downloadable leagues as checkboxes, and the other shows
 * the last live update log kept in AppState. When the form is shown, a background thread gets the
 * league list, reusing AppState's cached copy or downloading it if a connection is available. The
 * thread then marshals to the UI thread to add one checkbox per league and swap the info text box
 * for the scroll panel. On closing, the checked boxes replace AppState's list of league ids to
 * download, matched to AvailableLeagueList by index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using GalroVik.TeamStats.Util;
using GalroVik.TeamStats.Controls;

namespace GalroVik.TeamStats.UI
{
	public class LiveUpdateForm : Form
	{
		public LiveUpdateForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Label label = new Label();
			label.Bounds = new Rectangle(8,4,224,30);
			label.Font = new Font("Tahoma", 8, FontStyle.Regular);
			label.Text = Language.GetString("liveupdateform", "selectleagueslabel");

			mTextBoxInfo = new TextBox();
			mTextBoxInfo.Bounds = new Rectangle(8,34,224,186);
			mTextBoxInfo.Multiline = true;
			mTextBoxInfo.Text = Language.GetString("liveupdateform", "downloadinglist");

			mScrollPanelLeagues = new ScrollPanel();
			mScrollPanelLeagues.Bounds = new Rectangle(8,34,224,186);
			mScrollPanelLeagues.Visible = false;

			TabPage tabLeagues = new TabPage();
			tabLeagues.Text = Language.GetString("liveupdateform", "leaguestab");
			tabLeagues.Controls.Add(label);
			tabLeagues.Controls.Add(mTextBoxInfo);
			tabLeagues.Controls.Add(mScrollPanelLeagues);

			Label labelLog = new Label();
			labelLog.Bounds = new Rectangle(8,6,232,16);
			labelLog.Font = new Font("Tahoma", 8, FontStyle.Regular);
			labelLog.Text = Language.GetString("liveupdateform", "lastloglabel");

			TextBox textLog = new TextBox();
			textLog.Bounds = new Rectangle(8,24,224,186);
			textLog.Font = new Font("Tahoma", 8, FontStyle.Regular);
			textLog.Multiline = true;
			textLog.Text = AppState.Instance.LiveUpdateLog;
			textLog.ScrollBars = ScrollBars.Both;

			TabPage tabLog = new TabPage();
			tabLog.Text = Language.GetString("liveupdateform", "logtab");
			tabLog.Controls.Add(labelLog);
			tabLog.Controls.Add(textLog);

			TabControl control = new TabControl();
			control.Parent = this;
			control.Height = 250;
			control.Font = new Font("Tahoma", 8, FontStyle.Regular);
			control.Controls.Add(tabLeagues);
			control.Controls.Add(tabLog);            

			Button buttonClose = new Button();
			buttonClose.Parent = this;
			buttonClose.Bounds = new Rectangle(8,258,60,20);
			buttonClose.Font = MainForm.cButtonFont;
			buttonClose.Text = Language.GetString("liveupdateform", "close");
			buttonClose.DialogResult = DialogResult.OK;

			this.Text = Language.GetString("liveupdateform", "title");
		}

		/// <summary>
		/// The list is loaded once, when the form is shown, and not again each time it is
		/// activated.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);

			// The download runs on its own thread so the dialog stays responsive while it waits;
			// every UI change comes back through Invoke.
			System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.LoadLeagueList));
			thread.Start();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);

			AppState state = AppState.Instance;

			// Only a fully built checkbox array lines up index by index with AvailableLeagueList;
			// otherwise the previous selection is left as it was.
			if (mIsLeagueListDownloaded)
			{
				state.DownloadLeagueList.Clear();
				for (int i=0; i < mCheckBoxLeague.Length; i++)
				{
					if (mCheckBoxLeague[i].Checked)
						state.DownloadLeagueList.Add(((DownloadableLeague)state.AvailableLeagueList[i]).Id);
				}
			}
		}

		private void LoadLeagueList()
		{

			mIsLeagueListDownloaded = false;
			AppState state = AppState.Instance;

			try
			{
				// A cached list skips the connection test, because the || operator runs
				// ConnectionTester only when nothing is cached.
				if (state.AvailableLeagueList != null || new LiveUpdate.ConnectionTester().IsConnectionAvailable())
				{
					if (state.AvailableLeagueList == null)
					{
						LeagueDownloader downloader = new LeagueDownloader();
						state.AvailableLeagueList = downloader.GetActiveLeagueList();
					}

					// AddLeague fills the slot at mLeagueListIndex, which the loop below sets
					// before each Invoke; Invoke waits for the call to finish, so the index cannot
					// move while a checkbox is being built.
					mCheckBoxLeague = new CheckBox[state.AvailableLeagueList.Count];

					// The form invokes: the hidden panel has no window yet, so its own Invoke
					// would run on this thread.
					for (mLeagueListIndex = 0; mLeagueListIndex < state.AvailableLeagueList.Count; mLeagueListIndex++)
						this.Invoke(new EventHandler(this.AddLeague));

					this.Invoke(new EventHandler(this.ShowScrollPanel));
					// This is set only after every checkbox exists, which OnClosing relies on.
					mIsLeagueListDownloaded = true;
				}
				else
				{
					mTextBoxInfo.Invoke(new EventHandler(this.SetTextNoConnection));
				}
			}
			catch (Exception)
			{
				// A list that cannot be had or read shows as no connection; a form closed
				// meanwhile shows nothing.
				Utils.InvokeIfOpen(mTextBoxInfo, new EventHandler(this.SetTextNoConnection));
			}
		}

		/// <summary>
		/// Runs on the UI thread, which then paints the list.
		/// </summary>
		private void ShowScrollPanel(object sender, EventArgs e)
		{
			mTextBoxInfo.Visible = false;
			mScrollPanelLeagues.Visible = true;
		}

		private void AddLeague(object sender, EventArgs e)
		{
			AppState state = AppState.Instance;
			DownloadableLeague league = (DownloadableLeague)state.AvailableLeagueList[mLeagueListIndex];

			mCheckBoxLeague[mLeagueListIndex] = new CheckBox();
			CheckBox checkBox = mCheckBoxLeague[mLeagueListIndex];
			// Rows are 18 pixels apart, starting at y=2, so index 0 sits at y=2 and index 3 at
			// y=56.
			checkBox.Bounds = new Rectangle(8, 2 + 18 * mLeagueListIndex, 200, 20);
			checkBox.Font = new Font("Tahoma", 8, FontStyle.Regular);
			checkBox.Text = league.Country + " - " + league.Name;
			// Leagues already chosen in an earlier session start checked.
			checkBox.Checked = state.DownloadLeagueList.Contains(league.Id);
    		mScrollPanelLeagues.Controls.Add(checkBox);
		}

		private void SetTextNoConnection(object sender, EventArgs e)
		{
			mTextBoxInfo.Text = Language.GetString("liveupdateform", "noconnection");
		}

		private ScrollPanel mScrollPanelLeagues;
		private TextBox mTextBoxInfo;

        private CheckBox[] mCheckBoxLeague = null;

		private int mLeagueListIndex;
		private bool mIsLeagueListDownloaded;
	}
}
