using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using GalroVik.TeamStats.Controls;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.LiveUpdate;
using GalroVik.TeamStats.Util;
using DownloadableLeague = GalroVik.TeamStats.LiveUpdate.DownloadableLeague;

namespace GalroVik.TeamStats.UI {
	/// <summary>
	/// Form for selecting the leagues to download.
	/// </summary>
	public class LiveUpdateSelectForm: Form {
		#region enums
		private enum FormMode {
			SelectLeagues,
			AddNewLeagues
		}
		#endregion

		#region variables
		private ScrollPanel mScrollPanelLeagues;
		private CheckBox[] mCheckBoxLeague = null;
		private TextBox mTextBoxInfo;

		private FormMode mMode;
		private IList mLeagueList;
		private int mLeagueListIndex;
		#endregion

		#region constructors
		/// <summary>
		/// No list means select mode: fetch the active list. Passing a list means add mode: only
		/// those leagues are shown.
		/// </summary>
		public LiveUpdateSelectForm() : this(null) {	
		}

		public LiveUpdateSelectForm(IList leagueList) {	
			this.mLeagueList = leagueList;

			if (mLeagueList == null) {
				mMode = FormMode.SelectLeagues;
			} else {
				mMode = FormMode.AddNewLeagues;
			}

			// Required for Windows Form Designer support
			InitializeComponent();
		}
		#endregion
		
		#region methods
		/// <summary>
		/// Create component "tree"
		/// </summary>
		private void InitializeComponent() {
			// find the visible area of the desktop
			Rectangle appBounds = Screen.PrimaryScreen.WorkingArea;

			#region Create components
			Label labelHeader = new Label();
			mTextBoxInfo = new TextBox();
			mScrollPanelLeagues = new ScrollPanel();
			Button buttonClose = new Button();
			#endregion

			#region Connect components to form
			labelHeader.Parent = this;
			mTextBoxInfo.Parent = this;
			mScrollPanelLeagues.Parent = this;
			buttonClose.Parent = this;
			#endregion

			labelHeader.Bounds = new Rectangle(8, 4, 224, 30);
			labelHeader.Font = new Font("Tahoma", 8, FontStyle.Regular);
			labelHeader.Text = mMode == FormMode.SelectLeagues ? Language.GetString("liveupdateselectform", "selectleagueslabel") :
				Language.GetString("liveupdateselectform", "selectnewleagueslabel");

			mTextBoxInfo.Bounds = new Rectangle(8, 34, 224, appBounds.Height - 90);
			mTextBoxInfo.Multiline = true;
			mTextBoxInfo.Text = Language.GetString("liveupdateselectform", "downloadinglist");

			mScrollPanelLeagues.Bounds = new Rectangle(8, 34, 224, appBounds.Height - 90);
			mScrollPanelLeagues.Visible = false;

			buttonClose.Bounds = new Rectangle(8, appBounds.Height - 36, 60, 20);
			buttonClose.Font = MainForm.cButtonFont;
			buttonClose.Text = Language.GetString("liveupdateselectform", "close");
			buttonClose.DialogResult = DialogResult.OK;

			this.Text = Language.GetString("liveupdateselectform", "title");
		}

		/// <summary>
		/// Select mode fetches the list on a worker thread; add mode already has its list and fills
		/// the panel straight away. Both wait until the form is shown: while Mono is still making
		/// the form's window, Invoke runs on the calling thread, and the worker would make the
		/// list's windows itself.
		/// </summary>
		protected override void OnShown(EventArgs e) {
			base.OnShown(e);

			if (mMode == FormMode.SelectLeagues) {
				Thread thread = new Thread(new ThreadStart(LoadLeagueList));
				thread.Start();
			} else {
				PopulateScrollPanel();
			}
		}

		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing (e);

			// Make sure that the scrollpanel is visible (otherwise list has not been populated)
			if (mScrollPanelLeagues.Visible) {	
				AppState appState = AppState.Instance;

				// clear list of leagues to update, if first time
				if (mMode == FormMode.SelectLeagues) {
					// Add mode keeps the existing selections and only appends; the Contains check
					// keeps ids from being added twice.
					appState.DownloadLeagueList.Clear();
				}

				for (int i=0; i < mCheckBoxLeague.Length; i++) {
					if (mCheckBoxLeague[i].Checked) {
						if (!appState.DownloadLeagueList.Contains(((DownloadableLeague)mLeagueList[i]).Id)) {
							appState.DownloadLeagueList.Add(((DownloadableLeague)mLeagueList[i]).Id);
						}
					}
				}
			}
		}

		private void LoadLeagueList() {	
			LeagueListManager listManager = new LeagueListManager();
			ConnectionTester  connectionTester = new ConnectionTester();

			try {
				if (listManager.IsLocalActiveListAvailable() || connectionTester.IsConnectionAvailable()) {
					mLeagueList = listManager.GetActiveList();
					PopulateScrollPanel();			
				} else {
					mTextBoxInfo.Invoke(new EventHandler(SetTextNoConnection));
				}
			} catch (Exception) {
				// A list that cannot be had or read shows as no connection; a form closed
				// meanwhile shows nothing.
				Utils.InvokeIfOpen(mTextBoxInfo, new EventHandler(SetTextNoConnection));
			}
		}

		/// <summary>
		/// Checkboxes are created one at a time through Invoke on the UI thread. mLeagueListIndex
		/// passes the index, so AddLeague must read it during the same synchronous call. The form
		/// does the invoking: the hidden panel has no window yet, so its own Invoke would run on
		/// this thread.
		/// </summary>
		private void PopulateScrollPanel() {
			mCheckBoxLeague = new CheckBox[mLeagueList.Count];
			for (mLeagueListIndex = 0; mLeagueListIndex < mLeagueList.Count; mLeagueListIndex++) {
				this.Invoke(new EventHandler(AddLeague));
			}

			this.Invoke(new EventHandler(ShowScrollPanel));
		}

		/// <summary>
		/// Runs on the UI thread: a control first shown from the worker thread gets its window there
		/// and is never painted.
		/// </summary>
		private void ShowScrollPanel(object sender, EventArgs e) {
			mTextBoxInfo.Visible = false;
			mScrollPanelLeagues.Visible = true;
		}

		private void AddLeague(object sender, EventArgs e) {
			AppState appState = AppState.Instance;

			DownloadableLeague l =  (DownloadableLeague)mLeagueList[mLeagueListIndex];
			mCheckBoxLeague[mLeagueListIndex] = new CheckBox();
			CheckBox c = mCheckBoxLeague[mLeagueListIndex]; 
			// Rows are 18 px apart but 20 px tall, so neighbouring boxes overlap by 2 px. For
			// example, index 3 sits at y=56.
			c.Bounds= new Rectangle(8, 2 + 18 * mLeagueListIndex, 200, 20);
			c.Font = new Font("Tahoma", 8, FontStyle.Regular);
			c.Text = l.Country + " - " + l.Name;
			c.Checked = appState.DownloadLeagueList.Contains(l.Id);
			this.mScrollPanelLeagues.Controls.Add(c);
		}

		private void SetTextNoConnection(object sender, EventArgs e) {
			mTextBoxInfo.Text = Language.GetString("liveupdateselectform", "noconnection");
		}

		#endregion
	}
}
