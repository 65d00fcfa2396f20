using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.LiveUpdate;
using GalroVik.TeamStats.UI;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats
{
	/// <summary>
	/// Main window. Holds the league/season selectors, the four data tabs and the menus, and
	/// rebuilds them whenever the set of league files on disk may have changed.
	/// </summary>
	public class MainForm : Form
	{
		#region * Constructors *
		public MainForm()
		{
			mAppState = AppState.Instance;
			// State and language must be loaded before InitializeComponent, because menu texts
			// come from Language and the tab pages are built with mAppState.
			mAppState.Load();

			Language language = Language.GetInstance();
			language.Load();
			
			InitializeComponent();
		}
		#endregion
		#region * Main Code *

		private void InitializeComponent()
		{
			int height = Screen.PrimaryScreen.WorkingArea.Height;

			#region MenuItems

			// File menu
			mMenuItemNewLeague = new MenuItem();
			mMenuItemNewLeague.Text = Language.GetString("mainform", "menuleaguenew");
			mMenuItemNewLeague.Click += new EventHandler(MenuItemNewLeague_Click);
			
			mMenuItemDeleteLeague = new MenuItem();
			mMenuItemDeleteLeague.Text = Language.GetString("mainform", "menuleaguedelete");
			mMenuItemDeleteLeague.Click += new EventHandler(MenuItemDeleteLeague_Click);

			mMenuItemEditFixtures = new MenuItem();
			mMenuItemEditFixtures.Text = Language.GetString("mainform", "menuleagueeditfixtures");
			mMenuItemEditFixtures.Click += new EventHandler(MenuItemEditFixtures_Click);

			mMenuItemEditTeams = new MenuItem();
			mMenuItemEditTeams.Text = Language.GetString("mainform", "menuleagueeditteams");
			mMenuItemEditTeams.Click += new EventHandler(MenuItemEditTeams_Click);
	
			mMenuItemEditLeague = new MenuItem();
			mMenuItemEditLeague.Text = Language.GetString("mainform", "menuleagueeditleague");
			mMenuItemEditLeague.Click += new EventHandler(MenuItemEditLeague_Click);

			mMenuItemEdit = new MenuItem();
			mMenuItemEdit.Text = Language.GetString("mainform", "menuleagueedit");
			mMenuItemEdit.MenuItems.Add(mMenuItemEditLeague);
			mMenuItemEdit.MenuItems.Add(mMenuItemEditTeams);
			mMenuItemEdit.MenuItems.Add(mMenuItemEditFixtures);
			
			mMenuItemLeagueOrder = new MenuItem();
			mMenuItemLeagueOrder.Text = Language.GetString("mainform", "menuleagueorder");
			mMenuItemLeagueOrder.Click += new EventHandler(MenuItemLeagueOrder_Click);
			
			mMenuItemExit = new MenuItem();
			mMenuItemExit.Text = Language.GetString("mainform", "menuleagueexit");
			mMenuItemExit.Click += new EventHandler(MenuItemExit_Click);

			mMenuItemFile = new MenuItem();
			mMenuItemFile.Text = Language.GetString("mainform", "menuleague");

			mMenuItemSelectLeagues = new MenuItem();
			mMenuItemSelectLeagues.Text = Language.GetString("mainform", "menuliveupdateselect");
			mMenuItemSelectLeagues.Click += new EventHandler(MenuItemSelectLeagues_Click);

			mMenuItemDownloadSelected = new MenuItem();
			mMenuItemDownloadSelected.Text = Language.GetString("mainform", "menuliveupdateupdateselected");
			mMenuItemDownloadSelected.Click += new EventHandler(MenuItemDownloadSelected_Click);

			mMenuItemSep3 = new MenuItem();
			mMenuItemSep3.Text = "-";

			mMenuItemDownloadThisLeague = new MenuItem();
			mMenuItemDownloadThisLeague.Text = Language.GetString("mainform", "menuliveupdateupdatethis");
			mMenuItemDownloadThisLeague.Click += new EventHandler(MenuItemDownloadThisLeague_Click);
			
			mMenuItemDownloadArchive = new MenuItem();
			mMenuItemDownloadArchive.Text = Language.GetString("mainform", "menuliveupdatearchive");
			mMenuItemDownloadArchive.Click += new EventHandler(MenuItemDownloadArchive_Click);

			mMenuItemSep4 = new MenuItem();
			mMenuItemSep4.Text = "-";

			mMenuItemLog = new MenuItem();
			mMenuItemLog.Text = Language.GetString("mainform", "menuliveupdatelog");
			mMenuItemLog.Click += new EventHandler(MenuItemLog_Click);

			mMenuItemLiveUpdate = new MenuItem();
			mMenuItemLiveUpdate.Text = Language.GetString("mainform", "menuliveupdate");

			mMenuItemAbout = new MenuItem();
			mMenuItemAbout.Text = Language.GetString("mainform", "menuabout");
			mMenuItemAbout.Click += new EventHandler(MenuItemAbout_Click);

			mMenuItemSep1 = new MenuItem();
			mMenuItemSep1.Text = "-";

			mMenuItemSep2 = new MenuItem();
			mMenuItemSep2.Text = "-";
			
			mMainMenu = new MainMenu();
			mMainMenu.MenuItems.Add(mMenuItemFile);
			mMainMenu.MenuItems.Add(mMenuItemLiveUpdate);
			mMainMenu.MenuItems.Add(mMenuItemAbout);

			#endregion

			#region Main tabs

			mTabControlMain = new TabControl();
			mTabControlMain.Parent = this;
			mTabControlMain.Top = 15;
			mTabControlMain.Size = new Size(244, height - 63);
			mTabControlMain.Font = new Font("Tahoma", 8f, FontStyle.Regular);
			mTabControlMain.SelectedIndex = 0;
			mTabControlMain.SelectedIndexChanged +=
				new EventHandler(TabControlMain_SelectedIndexChanged);

			// Create the tabs
			mTabPageTable = new TablePage(mAppState);
			mTabPageMatches = new MatchPage(mAppState);
			mTabPageTeams = new TeamPage(mAppState);
			mTabPageLeague = new LeaguePage(mAppState);

			mTabControlMain.Controls.Add(mTabPageTable);
			mTabControlMain.Controls.Add(mTabPageMatches);
			mTabControlMain.Controls.Add(mTabPageTeams);
			mTabControlMain.Controls.Add(mTabPageLeague);
			
			#endregion

			#region Combo boxes

			// League selector combo box
			mComboBoxLeague = new ComboBox();
			mComboBoxLeague.Parent = this;
			mComboBoxLeague.Bounds = new Rectangle(2, height - 48, 128, 20);
			mComboBoxLeague.SelectedIndexChanged +=
				new EventHandler(ComboBoxLeague_SelectedIndexChanged);

			// League season combo box
			mComboBoxSeason = new ComboBox();
			mComboBoxSeason.Parent = this;
			mComboBoxSeason.Bounds = new Rectangle(134, height - 48, 72, 20);
			mComboBoxSeason.SelectedIndexChanged +=
				new EventHandler(ComboBoxSeason_SelectedIndexChanged);

			#endregion

			#region Other stuff

			//Same size as PPC
			this.ClientSize = new Size(244, height - 29);
			this.Text = "TeamStats";
			this.MaximizeBox = false;
			this.Icon = (Icon) new System.Resources.ResourceManager(typeof(MainForm)).GetObject("$this.Icon");

			this.Menu = mMainMenu;

			mToolBar = new ToolBar();
			mToolBar.Parent = this;
			mToolBar.ButtonClick += new ToolBarButtonClickEventHandler(ToolBar_ButtonClick);
			ToolBarButton button = new ToolBarButton();
			button.ImageIndex = 0;
			button.Style = ToolBarButtonStyle.PushButton;
			mToolBar.Buttons.Add(button);

			#endregion
		}

		/// <summary>
		/// The table page is built here, once the tab control has given it its size.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			mTabPageTable.BuildGui();
			// Reselects the league and season saved from the last run. Either one falls back to
			// the first entry if it no longer exists.
			InitLeagues(mAppState.CurrentLeagueName, mAppState.CurrentSeason);

			// Initialize toolbar image list for Live Update
			mToolBar.ImageList = new ImageList();
			mToolBar.ImageList.Images.Add(Utils.LoadEmbeddedIcon(
					"GalroVik.TeamStats.LiveUpdate.ico", 16, 16));
		}

		/// <summary>
		/// Typed match results are saved as on a tab or league change. State is saved before the
		/// live update files are removed, so a failure while deleting cannot lose the saved
		/// selection.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (mAppState.Mode == LeagueViewMode.Matches)
			{
				mTabPageMatches.SaveChangedResults();
			}
			mAppState.Save();

			// Delete live update data files if they exist
			new LeagueListManager().DeleteLocalFiles();

			base.OnClosing(e);
		}
		#endregion

		#region Menu Item and UI handlers

		private void ComboBoxLeague_SelectedIndexChanged(object sender, EventArgs e)
		{
			FillSeasonCombo();
			// Any league in mLeagues has at least one season, because AddLeague creates the entry
			// and adds its first season together. Index 0 is therefore valid, and selecting it
			// fires ShowLeague.
			mComboBoxSeason.SelectedIndex = 0;
		}

		private void ComboBoxSeason_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowLeague();
		}

		private void TabControlMain_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Match results are saved while Mode still names the matches tab. The other pages are
			// then marked stale because their figures come from those results.
			if (mAppState.Mode == LeagueViewMode.Matches)
			{
				mTabPageMatches.SaveChangedResults();
				// We also need to mark the other pages as dirty now as they may have changed
				mTabPageTable.InvalidateData();
				mTabPageTeams.InvalidateData();
				mTabPageLeague.InvalidateData();
			}

			// The tab index is cast straight to LeagueViewMode, so the order tabs are added in
			// InitializeComponent must match the order of the enum values.
			mAppState.Mode = (LeagueViewMode) mTabControlMain.SelectedIndex;
			PageBase tabPage =
				mTabControlMain.TabPages[mTabControlMain.SelectedIndex] as PageBase;
			tabPage.BuildGui();
		}

		private void MenuItemNewLeague_Click(object sender, EventArgs e)
		{
			LeagueForm leagueForm = new LeagueForm(LeagueFormMode.New, mAppState);
			if (leagueForm.ShowDialog() == DialogResult.OK)
			{
				InitLeagues(leagueForm.SelectedLeagueName, leagueForm.SelectedSeason);
			}
		}

		private void MenuItemDeleteLeague_Click(object sender, EventArgs e)
		{
			DeleteCurrentLeague();
		}

		private void MenuItemEditLeague_Click(object sender, EventArgs e)
		{
			LeagueForm leagueForm = new LeagueForm(LeagueFormMode.Edit, mAppState);
			if (leagueForm.ShowDialog() == DialogResult.OK)
			{
				// Refresh data
				mTabPageTable.InvalidateData();
				mTabPageTeams.InvalidateData();
				mTabPageLeague.InvalidateData();
				InitLeagues(leagueForm.SelectedLeagueName, leagueForm.SelectedSeason);
			}
		}

		private void MenuItemEditTeams_Click(object sender, EventArgs e)
		{
			TeamForm teamForm = new TeamForm(mAppState);
			teamForm.ShowDialog();
			mTabPageTable.InvalidateData();
			mTabPageMatches.InvalidateData();
			mTabPageLeague.InvalidateData();

			// Just in case team info has changed
			mTabPageTeams.InitPage();
		}

		private void MenuItemEditFixtures_Click(object sender, EventArgs e)
		{
			FixtureForm f = new FixtureForm(mAppState);
			f.ShowDialog();
			mTabPageTable.InvalidateData();
			mTabPageTeams.InvalidateData();
			mTabPageLeague.InvalidateData();

			// Just in case fixtures have changed
			mTabPageMatches.InitPage();
		}

		private void MenuItemLeagueOrder_Click(object sender, EventArgs e)
		{
			LeagueOrderForm f = new LeagueOrderForm(mAppState);
			f.ShowDialog();
			// Passing no league selects the first one, which is now the first in the user's chosen
			// order.
			InitLeagues();
		}

		private void MenuItemExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void MenuItemSelectLeagues_Click(object sender, EventArgs e)
		{
			LiveUpdateSelectForm form = new LiveUpdateSelectForm();
			form.ShowDialog();
		}

		private void MenuItemDownloadSelected_Click(object sender, EventArgs e)
		{
			DownloadSelectedLeagues();
		}

		private void MenuItemDownloadThisLeague_Click(object sender, EventArgs e)
		{
			LiveUpdateDownloadForm form =
				new LiveUpdateDownloadForm(mAppState.CurrentLeague);
			form.ShowDialog();
			HandleLiveUpdateDialogResult(form.Result);
		}

		private void MenuItemDownloadArchive_Click(object sender, EventArgs e)
		{
			LiveUpdateArchiveForm archiveForm = new LiveUpdateArchiveForm();
			DialogResult result = archiveForm.ShowDialog();

			// Cancel or an empty selection skips the download entirely.
			if (result == DialogResult.OK
					&& archiveForm.SelectedLeagueList.Count > 0)
			{
				LiveUpdateDownloadForm downloadForm =
					new LiveUpdateDownloadForm(archiveForm.SelectedLeagueList, false);

				downloadForm.ShowDialog();
				HandleLiveUpdateDialogResult(downloadForm.Result);
			}
		}

		private void MenuItemLog_Click(object sender, EventArgs e)
		{
			LiveUpdateLogForm logForm = new LiveUpdateLogForm();
			logForm.ShowDialog();
		}

		private void MenuItemAbout_Click(object sender, EventArgs e)
		{
			AboutForm aboutForm = new AboutForm();
			aboutForm.ShowDialog();
		}

		private void ToolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			DownloadSelectedLeagues();
		}
		#endregion

		#region * Code to manage the UI *

		/// <summary>
		/// Menus are cleared and rebuilt each time so items are never added twice. NoLeagues mode
		/// leaves out every item that needs a current league: delete, edit, order and download this
		/// league.
		/// </summary>
		private void SetUIMode(UIMode mode)
		{
			// Empty out the menu items
			mMenuItemFile.MenuItems.Clear();
			mMenuItemLiveUpdate.MenuItems.Clear();

			if (mode == UIMode.Normal)
			{
				mTabControlMain.Show();
				mComboBoxLeague.Show();
				mComboBoxSeason.Show();

				if (mLabelNoLeagues != null)
				{
					// If we've just deleted the last league
					mLabelNoLeagues.Hide();
				}

				// Main form menu
				mMenuItemFile.MenuItems.Add(mMenuItemNewLeague);
				mMenuItemFile.MenuItems.Add(mMenuItemDeleteLeague);
				mMenuItemFile.MenuItems.Add(mMenuItemEdit);
				mMenuItemFile.MenuItems.Add(mMenuItemSep1);
				mMenuItemFile.MenuItems.Add(mMenuItemLeagueOrder);
				mMenuItemFile.MenuItems.Add(mMenuItemSep2);
				mMenuItemFile.MenuItems.Add(mMenuItemExit);

				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemSelectLeagues);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemDownloadSelected);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemSep3);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemDownloadThisLeague);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemDownloadArchive);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemSep4);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemLog);
			}
			else
			{
				mTabControlMain.Hide();
				mComboBoxLeague.Hide();
				mComboBoxSeason.Hide();

				if (mLabelNoLeagues == null)
				{
					// Create the label
					mLabelNoLeagues = new Label();
					mLabelNoLeagues.Parent = this;
					mLabelNoLeagues.Bounds = new Rectangle(8, 32, 224, 24);
					mLabelNoLeagues.Text = Language.GetString("mainform", "noleaguesfound");
					mLabelNoLeagues.TextAlign = ContentAlignment.TopCenter;
				}
				mLabelNoLeagues.Show();

				// Main form menu
				mMenuItemFile.MenuItems.Add(mMenuItemNewLeague);
				mMenuItemFile.MenuItems.Add(mMenuItemSep1);
				mMenuItemFile.MenuItems.Add(mMenuItemExit);

				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemSelectLeagues);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemDownloadSelected);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemSep3);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemDownloadArchive);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemSep4);
				mMenuItemLiveUpdate.MenuItems.Add(mMenuItemLog);
			}
		}

		/// <summary>
		/// Initialises the form when the application is (re)loaded
		/// </summary>
		private void InitLeagues()
		{
			InitLeagues(null, null);
		}

		/// <summary>
		/// Initialises the form from a given starting point
		/// </summary>
		/// <param name="leagueName">The league to show on first viewing</param>
		/// <param name="season">The season to show on first viewing</param>
		private void InitLeagues(string leagueName, string season)
		{
			LookForLeagues();
			if (mLeagues.Count == 0)
			{
				// The combos are left untouched here. They keep whatever they held before, but are
				// hidden.
				SetUIMode(UIMode.NoLeagues);
				return;
			}

			SetUIMode(UIMode.Normal);
			// Setting the league selection fires FillSeasonCombo and ShowLeague through the combo
			// events. The season match below works only because the season combo has already been
			// refilled by then.
			FillLeagueCombo();

			if (leagueName == null)
			{
				mComboBoxLeague.SelectedIndex = 0;
				return;
			}

			// Now try and jump to the league selected previously, or the one passed in
			if (mComboBoxLeague.Items.Contains(leagueName))
			{
				mComboBoxLeague.SelectedItem = leagueName;

				// Let's also see if we can show the right season
				if (mComboBoxSeason.Items.Contains(season))
				{
					mComboBoxSeason.SelectedItem = season;
				}
			}
			else
			{
				// And just do the first one
				mComboBoxLeague.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Loads the selected league
		/// </summary>
		private void ShowLeague()
		{
			// Save the results of the last season
			if (mAppState.Mode == LeagueViewMode.Matches)
			{
				mTabPageMatches.SaveChangedResults();
			}

			string leagueName = (string)mComboBoxLeague.SelectedItem;
			string season = (string)mComboBoxSeason.SelectedItem;
			ListDictionary dictLeaguesSeasons = (ListDictionary)mLeagues[leagueName];

			mAppState.CurrentFilename = (string)dictLeaguesSeasons[season];
			mAppState.CurrentLeagueName = leagueName;
			mAppState.CurrentSeason = season;

			// Refresh the pages and redraw the current tab
			mTabPageTable.InitPage();
			mTabPageMatches.InitPage();
			mTabPageTeams.InitPage();
			mTabPageLeague.InitPage();
			mTabControlMain.Controls[mTabControlMain.SelectedIndex].Invalidate();
		}

		/// <summary>
		/// This inits the season combos to the correct set of seasons
		/// </summary>
		private void FillSeasonCombo()
		{
			string leagueName = (string)mComboBoxLeague.SelectedItem;
			ListDictionary dictLeaguesSeasons = (ListDictionary)mLeagues[leagueName];

			// Sort the seasons in descending order
			string[] seasons = new string[dictLeaguesSeasons.Count];
			dictLeaguesSeasons.Keys.CopyTo(seasons,0);
			// Season strings are sorted as text, then reversed, so the newest label comes first.
			// For example "2004/05", "2003/04", "2002/03". Labels with differing formats or digit
			// counts sort by character, not by year.
			Array.Sort(seasons);
			Array.Reverse(seasons, 0, seasons.Length);

			mComboBoxSeason.Items.Clear();
			foreach (string season in seasons)
			{
				mComboBoxSeason.Items.Add(season);
			}
		}

		/// <summary>
		/// Add leagues to the combo box - allow manual sorting according to the order
		/// specified in the settings file
		/// </summary>
		private void FillLeagueCombo()
		{
			mComboBoxLeague.Items.Clear();
			// This is a merge against the stored order. i counts the stored leagues already in the
			// combo, so inserting at i places a league after every earlier stored league that is
			// present. Example: stored order C,A,B and files in order A,B,C. A is added first. B
			// is inserted at 1, after A, giving A,B. At C, index 0 in the stored order, C is
			// inserted at 0, giving C,A,B. A league not in the stored order is appended at the
			// end.
			foreach (DictionaryEntry de in mLeagues)
			{
				string leagueName = (string)de.Key;

				// If this is the first, add it and carry on
				if (mComboBoxLeague.Items.Count == 0)
				{
					mComboBoxLeague.Items.Add(leagueName);
				}
				else
				{
					int i = 0;
					int j = 0;

					// Otherwise add the new league in the correct slot
					for (; j < mAppState.LeagueNames.Length; j++)
					{
						// If we've found this league in the stored order, insert it here
						if (mAppState.LeagueNames[j] == leagueName)
						{
							mComboBoxLeague.Items.Insert(i, leagueName);
							break;
						}

						// Look for the league in the current list
						if (i < mComboBoxLeague.Items.Count
								&& mAppState.LeagueNames[j] == (string)mComboBoxLeague.Items[i])
						{
							i++;
						}
					}
					// If we didn't get it, it must be a new league, so just add it on the end
					if (j == mAppState.LeagueNames.Length)
					{
						mComboBoxLeague.Items.Add(leagueName);
					}
				}
			}

			// Before we store it, we want to make sure we keep hold of it in our object
			// including any new or deleted leagues
			mAppState.LeagueNames = new string[mComboBoxLeague.Items.Count];
			for (int i = 0; i < mComboBoxLeague.Items.Count; i++)
			{
				mAppState.LeagueNames[i] = (string)mComboBoxLeague.Items[i];
			}
		}

		/// <summary>
		/// This method adds in a league to the dictionary that holds all the league data
		/// </summary>
		/// <param name="file">The file to add</param>
		private void AddLeague(FileInfo file)
		{
			LeagueBinaryFile binFile;
			League league;

			// Only IOException is caught. A file that reads but fails in some other way still
			// throws out of LookForLeagues.
			try 
			{
				binFile = new LeagueBinaryFile(file.FullName);
				league = new League(binFile);
			}
			catch (IOException)
			{
				// We couldn't read it so lets not include it!
				return;
			}

			// Get the seasons for the league
			ListDictionary seasons = (ListDictionary) mLeagues[league.Name];

			// Create it if necessary
			if (seasons == null)
			{
				seasons = new ListDictionary();
				mLeagues.Add(league.Name, seasons);
			}

			// Add the new season
			if (!seasons.Contains(league.Season))
			{
				seasons.Add(league.Season, file.FullName);
			}
		}

		/// <summary>
		/// Look for leagues in the program directory
		/// </summary>
		private void LookForLeagues()
		{
			mLeagues = new ListDictionary();

			// Look in the program folder
			DirectoryInfo localDirectory = new DirectoryInfo(Utils.AppDirectory);
			// Only *.ts files in the application directory are scanned. mLeagues is rebuilt from
			// scratch on each call, so deleted files disappear from it.
			FileInfo[] localFiles = localDirectory.GetFiles("*.ts");
			
			foreach (FileInfo file in localFiles)
			{
				AddLeague(file);
			}
		}

		private void DeleteCurrentLeague()
		{
			League league = mAppState.CurrentLeague;
			DialogResult dr = MessageBox.Show(
					Language.GetString("mainform", "reallydelete") + league.FullName + "?",
					Language.GetString("mainform", "deleteleague"),
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);

			if (dr == DialogResult.Yes)
			{
				File.Delete(mAppState.CurrentFilename);
				// Rescanning after the delete either selects the first remaining league or, if
				// none are left, switches to NoLeagues mode.
				InitLeagues();
			}
		}

		private void DownloadSelectedLeagues()
		{
			if (mAppState.DownloadLeagueList.Count > 0)
			{
				LiveUpdateDownloadForm form =
					new LiveUpdateDownloadForm(mAppState.DownloadLeagueList, true);
				form.ShowDialog();
				HandleLiveUpdateDialogResult(form.Result);
			}
			else
			{
				MessageBox.Show(
						Language.GetString("liveupdate", "noleagues"),
						Language.GetString("liveupdatedownloadform", "title"));
			}
		}

		private void HandleLiveUpdateDialogResult(
				LiveUpdateDownloadForm.FormResult result)
		{
			switch (result) {
				// A download may have created files for new leagues or seasons. The folder is
				// rescanned while the current selection is kept.
				case LiveUpdateDownloadForm.FormResult.Ok:
					InitLeagues((string) mComboBoxLeague.SelectedItem,
							(string) mComboBoxSeason.SelectedItem);
					break;

				case LiveUpdateDownloadForm.FormResult.NoConnection:
					MessageBox.Show(
							Language.GetString("liveupdate", "noconnection"),
							Language.GetString("liveupdatedownloadform", "title"));
					break;

				case LiveUpdateDownloadForm.FormResult.LeagueNotFound:
					MessageBox.Show(
							Language.GetString("liveupdate", "leaguenotavailable"),
							Language.GetString("liveupdatedownloadform", "title"));
					break;
			}
		}
		#endregion
		
		#region * Entry point *

		public static void  Main()
		{
			// Always start with the main form
			Application.Run(new MainForm());
		}
		#endregion
		
	        #region * Constants *

		public static readonly string cVersion = "TeamStats v1.3";
		/// <summary>
		/// Separate from cVersion. It names the client version in the live update exchange.
		/// </summary>
		public static readonly string cLiveUpdateVersion = "PPC1.3";
		public static readonly Font cButtonFont
			= new Font("Tahoma", 8.0f, FontStyle.Regular);
        #endregion

        #region * Instance Variables *

		private TabControl mTabControlMain;
		private TablePage mTabPageTable;
		private MatchPage mTabPageMatches;
		private TeamPage mTabPageTeams;
		private LeaguePage mTabPageLeague;

		private ComboBox mComboBoxLeague;
		private ComboBox mComboBoxSeason;

		private MainMenu mMainMenu;
		private MenuItem mMenuItemFile;
		private MenuItem mMenuItemNewLeague;
		private MenuItem mMenuItemDeleteLeague;
		private MenuItem mMenuItemEdit;
		private MenuItem mMenuItemEditLeague;
		private MenuItem mMenuItemEditTeams;
		private MenuItem mMenuItemEditFixtures;
		private MenuItem mMenuItemSep1;
		private MenuItem mMenuItemLeagueOrder;
		private MenuItem mMenuItemSep2;
		private MenuItem mMenuItemExit;
		private MenuItem mMenuItemLiveUpdate;
		private MenuItem mMenuItemSelectLeagues;
		private MenuItem mMenuItemDownloadSelected;
		private MenuItem mMenuItemSep3;
		private MenuItem mMenuItemDownloadThisLeague;
		private MenuItem mMenuItemDownloadArchive;
		private MenuItem mMenuItemSep4;
		private MenuItem mMenuItemLog;
		private MenuItem mMenuItemAbout;

		private ToolBar mToolBar;
		private Label mLabelNoLeagues;

		private ListDictionary mLeagues;
		private AppState mAppState;
        #endregion
	}
}
