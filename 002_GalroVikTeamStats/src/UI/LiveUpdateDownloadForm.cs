/*
 * Runs a live update in a borderless window. It first tests the connection, then downloads either
 * one league or a list of leagues, and for a list it can first check for new leagues. Each step
 * starts an asynchronous worker and returns at once. Workers report to
 * LeagueDownloader_DownloadStateChanged, which on the UI thread starts the next step, updates the
 * label and progress bar, or closes the form. That handler and OnClosing share mIsAsyncRunning and
 * mIsCancelPending, so a close request during a step becomes a cancel that finishes when the step
 * reports back. Result tells the caller how the run ended.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using GalroVik.TeamStats.Util;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.LiveUpdate;
using LeagueDownloader = GalroVik.TeamStats.LiveUpdate.LeagueDownloader;

namespace GalroVik.TeamStats.UI
{
	public class LiveUpdateDownloadForm : Form
	{
		/// <summary>
		/// Result stays Ok unless a NoConnection or LeagueNotFound event is handled.
		/// </summary>
		public enum FormResult
		{
			Ok,
			NoConnection,
			LeagueNotFound
		}

		private enum FormMode
		{
			DownloadSingle,
			DownloadList
		}

		private Label mStatusLabel;
		private ProgressBar mProgressBar;

		private FormResult mFormResult = FormResult.Ok;

		/// <summary>
		/// Counts handled LeagueDownloaded events, and LeagueCount minus this gives the number
		/// still shown as remaining.
		/// </summary>
		private int mDownloadedLeagueCount = 0;
		private FormMode mMode;
		private League mLeague;
		private IList mLeagueList;
		/// <summary>
		/// This is set only through the list constructor, and mLeagueListManager is created only
		/// when it is true.
		/// </summary>
		private bool mCheckForNewLeagues;

		private Button mButtonCancel;
		
		private LeagueDownloader mLeagueDownloader;
		private LeagueListManager mLeagueListManager;

		/// <summary>
		/// True from the start of a step until its ending event is handled, and while it is true
		/// OnClosing refuses the close. LeagueDownloaded and LeagueNotFound events leave it set.
		/// </summary>
		private bool mIsAsyncRunning;
		/// <summary>
		/// Once set, it is never cleared. The next ConnectionOk or CheckForNewLeaguesFinished then
		/// closes the form instead of starting another step.
		/// </summary>
		private bool mIsCancelPending;

		// Construct form for downloading a single league
		public LiveUpdateDownloadForm() : this(null)
		{
		}

		// Construct form for downloading a single league
		public LiveUpdateDownloadForm(League league)
		{
			mLeague = league;
			mCheckForNewLeagues = false;
			Init();
		}

		// construct form for a list of leagues
		public LiveUpdateDownloadForm(IList leagueList, bool checkForNewLeagues)
		{
			mLeagueList = leagueList;
			mCheckForNewLeagues = checkForNewLeagues;
			Init();
		}

		private void Init()
		{
			// The mode depends only on whether a league was given, so the parameterless
			// constructor also ends up in list mode.
			mMode = mLeague != null ? FormMode.DownloadSingle : FormMode.DownloadList;

			mLeagueDownloader = new LeagueDownloader();
			// The downloader, the list manager and the connection tester all report to this one
			// handler, which tells their events apart only by the event value.
			mLeagueDownloader.LiveUpdateStateChanged += new LiveUpdateEventHandler(LeagueDownloader_DownloadStateChanged);
			mLeagueDownloader.Log += new LogEventHandler(AppState.Instance.LiveUpdate_Log);

			if (mCheckForNewLeagues)
			{
				mLeagueListManager = new LeagueListManager();
				mLeagueListManager.LiveUpdateStateChanged += new LiveUpdateEventHandler(LeagueDownloader_DownloadStateChanged);
				mLeagueListManager.Log += new LogEventHandler(AppState.Instance.LiveUpdate_Log);
			}

			InitializeComponent();
		}
	
		private void InitializeComponent()
		{
			mStatusLabel = new Label();
			mStatusLabel.Parent = this;
			mStatusLabel.Bounds = new Rectangle(50,20,140,42);

			mProgressBar = new ProgressBar();
			mProgressBar.Parent = this;
			mProgressBar.Bounds = new Rectangle(50,62,140,20);
			mProgressBar.Visible = false;

			mButtonCancel = new Button();
			mButtonCancel.Parent = this;
			mButtonCancel.Text = Language.GetString("liveupdatedownloadform","cancel");
			mButtonCancel.Bounds = new Rectangle(70,90,60,20);
			mButtonCancel.Font = MainForm.cButtonFont;
			mButtonCancel.DialogResult = DialogResult.Cancel;
			
			this.Text = Language.GetString("liveupdatedownloadform","title");
			this.FormBorderStyle = FormBorderStyle.None;
			this.Bounds = new Rectangle(20, 40, 200, 120);
		}

		public FormResult Result
		{
			get { return mFormResult; }
		}

		private int LeagueCount
		{
			get
			{
				if (mMode == FormMode.DownloadSingle)
				{
					return 1;
				}
				else
				{
					return mLeagueList.Count;
				}
			}
		}

		/// <summary>
		/// With no border style, the form draws its own one-pixel frame and the icon on every
		/// paint, and it disposes the icon again afterwards.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Pen pen = new Pen(Color.Black))
			using (Icon icon = Utils.LoadEmbeddedIcon("GalroVik.TeamStats.LiveUpdate.ico",32,32))
			{
				// DrawRectangle covers width plus one pixel, so Width - 1 and Height - 1 keep the
				// right and bottom edges inside the form.
				e.Graphics.DrawRectangle(pen,0,0,Width - 1,Height - 1);
				e.Graphics.DrawIcon(icon,10,20);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			// Replaces the shared log text with a start header, so the log holds only the current
			// run. OnClosing appends the closing line.
			AppState.Instance.LiveUpdateLog = Language.GetString("liveupdate","started") + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "\r\n\r\n";
		}

		/// <summary>
		/// The steps start once the form is shown: while Mono is still making the form's window,
		/// Invoke runs on the calling thread.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			TestConnection();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// While a step is running the close is refused and a cancel is requested. The form
			// closes later, when the running step reports back.
			if (mIsAsyncRunning)
			{
				this.mLeagueDownloader.CancelAsyncDownload();
				mIsCancelPending = true;

				mButtonCancel.Enabled = false;
				mStatusLabel.Text = Language.GetString("liveupdatedownloadform","canceling");
				mProgressBar.Visible = false;
				e.Cancel = true;
			}
			else
			{
				// Only a close that goes through appends the finished line. A refused close does
				// not.
				AppState.Instance.LiveUpdateLog += "\r\n" + Language.GetString("liveupdate","finished") + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();
			}
			base.OnClosing (e);
		}

		private void TestConnection()
		{
			mStatusLabel.Text = Language.GetString("liveupdatedownloadform","connecting");

			ConnectionTester connTest = new ConnectionTester();
			connTest.Log += new LogEventHandler(AppState.Instance.LiveUpdate_Log);
			connTest.LiveUpdateStateChanged += new LiveUpdateEventHandler(LeagueDownloader_DownloadStateChanged);
			connTest.TestConnectionAsync();
			// Events arrive on another thread and are handed to the UI thread, so this is set
			// before any of them is handled.
			mIsAsyncRunning = true;
		}

		private void CheckForNewLeagues()
		{
			mStatusLabel.Text = Language.GetString("liveupdatedownloadform","checkingnew");
			mLeagueListManager.CheckForNewLeaguesAsync();
			mIsAsyncRunning = true;
		}

		private void DownloadLeagues(object sender, EventArgs e)
		{
			// The bar runs from 0 to LeagueCount and moves one step for each LeagueDownloaded
			// event.
			mStatusLabel.Text = Language.GetString("liveupdatedownloadform","downloading") + "\r\n" 
				+ string.Format(Language.GetString("liveupdatedownloadform","remaining"), this.LeagueCount);
			mProgressBar.Minimum = 0;
			mProgressBar.Maximum = LeagueCount;
			mProgressBar.Value = 0;
			mProgressBar.Visible = true;
			mLeagueDownloader.DownloadLeaguesAsync(mLeagueList);
			mIsAsyncRunning = true;
		}
		
		private void DownloadSingleLeague()
		{
			mStatusLabel.Text = Language.GetString("liveupdatedownloadform","downloading") + "\r\n" 
				+ string.Format(Language.GetString("liveupdatedownloadform","remaining"), 1);
			mProgressBar.Minimum = 0;
			mProgressBar.Maximum = 1;
			mProgressBar.Value = 0;
			mProgressBar.Visible = true;
			mLeagueDownloader.DownloadLeagueAsync(mLeague);
			mIsAsyncRunning = true;
		}

		private void HandleNewLeagues()
		{
			// The dialog is shown only when at least one league was added. ShowDialog blocks until
			// the dialog closes, so the download starts after the user has chosen.
			if (mLeagueListManager.AddedLeagueList.Count > 0)
			{
				ShowNewLeaguesDialog(null,null);
			}
		}

		private void ShowNewLeaguesDialog(object sender, EventArgs e)
		{
			new LiveUpdateSelectForm(mLeagueListManager.AddedLeagueList).ShowDialog();
		}

		/// <summary>
		/// The events come on the workers' threads and are handed to the UI thread, so the steps
		/// and the controls are handled there, in the order the events came.
		/// </summary>
		public void LeagueDownloader_DownloadStateChanged(object sender, LiveUpdateEvent liveUpdateEvent)
		{
			if (this.InvokeRequired)
			{
				// Invoke blocks the worker until this handler has run on the UI thread, so the
				// switch below only ever runs on the UI thread.
				this.Invoke(new LiveUpdateEventHandler(LeagueDownloader_DownloadStateChanged), new object[] { sender, liveUpdateEvent });
				return;
			}

			switch (liveUpdateEvent)
			{
				case LiveUpdateEvent.NoConnection:
					mIsAsyncRunning = false;

					mFormResult = FormResult.NoConnection;
					this.Close();
					break;
				
				case LiveUpdateEvent.ConnectionOk:
					mIsAsyncRunning = false;

					// A cancel requested during the connection test lands here. No further step
					// starts, and because mIsAsyncRunning is already false, the close goes
					// through.
					if (!mIsCancelPending)
					{
						switch (mMode)
						{
							case FormMode.DownloadList:
								if (mCheckForNewLeagues)
								{
									CheckForNewLeagues();
								}
								else
								{
									DownloadLeagues(null,null);
								}
								break;
							case FormMode.DownloadSingle:
								DownloadSingleLeague();
								break;
							default:
								break;
						}
					}
					else
					{
						this.Close();
					}
					break;

				case LiveUpdateEvent.CheckForNewLeaguesFinished:
					mIsAsyncRunning = false;
					
					if (!mIsCancelPending)
					{
						HandleNewLeagues();
						// The list download starts whether or not new leagues were added.
						DownloadLeagues(null,null);
					}
					else
					{
						this.Close();
					}
					break;

				case LiveUpdateEvent.LeagueDownloaded:
					mDownloadedLeagueCount++;
					// For example, with 5 leagues the second event shows 3 remaining and sets the
					// bar to 2 of 5.
					mStatusLabel.Text = Language.GetString("liveupdatedownloadform","downloading") + "\r\n" 
						+ string.Format(Language.GetString("liveupdatedownloadform","remaining"), this.LeagueCount - mDownloadedLeagueCount);
					mProgressBar.Value = mDownloadedLeagueCount;
					break;
				
				case LiveUpdateEvent.LeagueNotFound:
					// Only the result is recorded. The download keeps going, and the form closes
					// when Finished arrives.
					mFormResult = FormResult.LeagueNotFound;
					break;

				case LiveUpdateEvent.Finished:
					// Cleared before Close so that OnClosing lets the close through, whether or
					// not a cancel was pending.
					mIsAsyncRunning = false;
					mStatusLabel.Text = Language.GetString("liveupdatedownloadform","done");
					this.Close();
					break;

				default:
					break;
			}
		}
	}
}
