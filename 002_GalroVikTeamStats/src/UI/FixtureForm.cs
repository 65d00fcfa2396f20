/*
 * Edits the current league's fixture one round at a time. The round being shown is held in mRound.
 * Every menu, button or tap action first changes the league, then calls GoToRound, which re-reads
 * that round's matches and re-centres the round label and its arrow buttons. On load, the form
 * opens at the last round.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using GalroVik.TeamStats.Controls;
using GalroVik.TeamStats.Core;


namespace GalroVik.TeamStats.UI
{
	/// <summary>
	/// Lets the user edit league round matches
	/// </summary>
	public class FixtureForm : Form
	{
		MainMenu mMainMenu1;
		MenuItem mMenuItemEdit;
		MenuItem mMenuItemAddRound;
		MenuItem mMenuItemDeleteRound;
		MenuItem mMenuItemDeleteMatch;

		Label mLabelRound;
		Button mButtonPrevRound;
		Button mButtonNextRound;
		Controls.DateTimePicker mDateTimePickerMatchDate;
		ComboBox mComboBoxHomeTeam;
		ComboBox mComboBoxAwayTeam;
		Button mButtonAddMatch;
		ListBox mListBoxMatches;
		Button mButtonClose;

		AppState mAppState;
		/// <summary>
		/// The 1-based round on screen. Only GoToRound sets it, and the arrow buttons keep it
		/// between 1 and the league's RoundCount.
		/// </summary>
		int mRound;

		/// <summary>
		/// Constructor
		/// </summary>
		public FixtureForm(AppState appState)
		{
			mAppState = appState;
			InitializeComponent();
		}

		/// <summary>
		/// The arrow buttons check the created font's Name to see whether Bookdings exists. If it
		/// doesn't, they fall back to Tahoma with plain angle brackets. The add-match button is as
		/// wide as its measured text plus 14 pixels and sits 8 pixels from the right edge.
		/// </summary>
		private void InitializeComponent()
		{
			int formHeight = Screen.PrimaryScreen.WorkingArea.Height;
			Graphics g = CreateGraphics();

			mLabelRound = new Label();
			mButtonPrevRound = new Button();
			mButtonNextRound = new Button();
			mComboBoxHomeTeam = new ComboBox();
			mComboBoxAwayTeam = new ComboBox();
			mButtonAddMatch = new Button();
			mListBoxMatches = new ListBox();

			mMainMenu1 = new MainMenu();
			mMenuItemEdit = new MenuItem();
			mMenuItemAddRound = new MenuItem();
			mMenuItemDeleteRound = new MenuItem();
			mMenuItemDeleteMatch = new MenuItem();
			mButtonClose = new Button();

			mMainMenu1.MenuItems.Add(mMenuItemEdit);
			mMenuItemEdit.MenuItems.Add(mMenuItemAddRound);
			mMenuItemEdit.MenuItems.Add(mMenuItemDeleteRound);
			mMenuItemEdit.MenuItems.Add(mMenuItemDeleteMatch);
			mMenuItemEdit.Text = Util.Language.GetString("fixtureform", "edit");
			mMenuItemAddRound.Text = Util.Language.GetString("fixtureform", "addround");
			mMenuItemAddRound.Click += new EventHandler(MenuItemAddRound_Click);
			mMenuItemDeleteRound.Text = Util.Language.GetString("fixtureform", "deleteround");
			mMenuItemDeleteRound.Click += new EventHandler(MenuItemDeleteRound_Click);
			mMenuItemDeleteMatch.Text = Util.Language.GetString("fixtureform", "deletematch");
			mMenuItemDeleteMatch.Click += new EventHandler(MenuItemDeleteMatch_Click);


			mLabelRound.Parent = this;
			mLabelRound.Bounds = new Rectangle(90, 1, 60, 16);
			mLabelRound.Font = new Font("Tahoma", 9, FontStyle.Underline);
			mLabelRound.MouseUp += new MouseEventHandler(LabelRound_MouseUp);

			Font buttonFont = new Font("Bookdings", 12, FontStyle.Regular);
			bool bookdingsFound = (buttonFont.Name=="Bookdings");
			if (!bookdingsFound)
				buttonFont = new Font("Tahoma", 10, FontStyle.Regular);

			mButtonPrevRound.Parent = this;
			mButtonPrevRound.Bounds = new Rectangle(66, 2, 15, 15);
			mButtonPrevRound.Font = buttonFont;
			mButtonPrevRound.Text = (bookdingsFound)? "3" : "<";
			mButtonPrevRound.Click += new EventHandler(ButtonPrevRound_Click);

			mButtonNextRound.Parent = this;
			mButtonNextRound.Bounds = new Rectangle(150, 2, 15, 15);
			mButtonNextRound.Font = buttonFont;
			mButtonNextRound.Text = (bookdingsFound)? "4" : ">";
			mButtonNextRound.Click += new EventHandler(ButtonNextRound_Click);
			
			mDateTimePickerMatchDate = new Controls.DateTimePicker();
			mDateTimePickerMatchDate.Parent = this;
			mDateTimePickerMatchDate.Bounds = new Rectangle(4, 20, 49, 20);
			
			mComboBoxHomeTeam.Parent = this;
			mComboBoxHomeTeam.Bounds = new Rectangle(4+49+4, 20, 88, 21);
			mComboBoxAwayTeam.Parent = this;
			mComboBoxAwayTeam.Bounds = new Rectangle(4+49+4+88+4, 20, 88, 21);

			mButtonAddMatch.Parent = this;
			mButtonAddMatch.Font = MainForm.cButtonFont;
			mButtonAddMatch.Text = Util.Language.GetString("fixtureform", "addmatch");
			int buttonWidth = (int)(g.MeasureString(mButtonAddMatch.Text, mButtonAddMatch.Font).Width)+14;
			mButtonAddMatch.Bounds = new Rectangle(ClientSize.Width-8-buttonWidth, 44, buttonWidth, 20);
			mButtonAddMatch.Click +=new EventHandler(ButtonAddMatch_Click);

			mListBoxMatches.Parent = this;
			mListBoxMatches.Bounds = new Rectangle(8, 74, 224, formHeight-136);
			
			mButtonClose.Parent = this;
			mButtonClose.Bounds = new Rectangle(8, formHeight-56, 60, 20);
			mButtonClose.Font = MainForm.cButtonFont;
			mButtonClose.Text = Util.Language.GetString("fixtureform", "close");
			mButtonClose.DialogResult = DialogResult.OK;

			Menu = mMainMenu1;
			Text = Util.Language.GetString("fixtureform", "title");
			Load += new EventHandler(FixtureForm_Load);

			g.Dispose();
		}

		private void FixtureForm_Load(object sender, EventArgs e)
		{
			League league = mAppState.CurrentLeague;
			FillTeamComboBoxes(league);
			// Load always opens at the newest round, so new matches go to the end of the fixture
			// by default.
			GoToRound(league.RoundCount);
		}

		private void ButtonNextRound_Click(object sender, EventArgs e)
		{
			League league = mAppState.CurrentLeague;
			if (mRound < league.RoundCount)
			{
				GoToRound(mRound + 1);
			}
		}

		private void ButtonPrevRound_Click(object sender, EventArgs e)
		{
			if (mRound > 1)
			{
				GoToRound(mRound - 1);
			}
		}

		private void ButtonAddMatch_Click(object sender, EventArgs e)
		{
			int homeTeamIndex = ((Team)mComboBoxHomeTeam.SelectedItem).Index;
			int awayTeamIndex = ((Team)mComboBoxAwayTeam.SelectedItem).Index;
			League league = mAppState.CurrentLeague;
			// A match whose home and away teams are the same is not added, but the list is still
			// refreshed.
			if (homeTeamIndex != awayTeamIndex)
			{
				Match match = new Match(league, mRound, mDateTimePickerMatchDate.Value, homeTeamIndex, awayTeamIndex);
				league.AddMatch(match);
			}

			GoToRound(mRound);
		}

		private void MenuItemAddRound_Click(object sender, EventArgs e)
		{
			League league = mAppState.CurrentLeague;
			league.AddRound();
			GoToRound(league.RoundCount);
		}

		private void MenuItemDeleteRound_Click(object sender, EventArgs e)
		{
			League league = mAppState.CurrentLeague;

			if (mRound == 1)
			{
				MessageBox.Show(Util.Language.GetString("fixtureform", "cannotdeletefirst"), "Guru Meditation", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				return;
			}

			// Only the last round can be deleted, never round 1, and only while it has no matches.
			// The empty check reads the list box, which GoToRound keeps filled with mRound's
			// matches.
			if (mRound < league.RoundCount)
			{
				MessageBox.Show(Util.Language.GetString("fixtureform", "onlydeletelast"), "Guru Meditation", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				return;
			}

			if (mListBoxMatches.Items.Count > 0)
			{
				MessageBox.Show(Util.Language.GetString("fixtureform", "onlydeleteempty"), "Guru Meditation", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				return;
			}

			league.DeleteLastRound();
			GoToRound(mRound-1);
		}

		private void MenuItemDeleteMatch_Click(object sender, EventArgs e)
		{
			if (mListBoxMatches.SelectedIndex != -1)
			{
				Match match = (Match)mListBoxMatches.SelectedItem;
				mAppState.CurrentLeague.DeleteMatch(match);
				GoToRound(mRound);
			}
			else
			{
				MessageBox.Show(Util.Language.GetString("fixtureform", "selectmatch"), "Guru Meditation", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				return;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);

			// This is a hit test for the round label row, from 30 pixels left to 25 pixels right
			// of the centre. With a client width of 240, x must lie between 90 and 145, and y
			// between 1 and 17.
			if (e.X > ClientSize.Width/2-30 && e.X < ClientSize.Width/2+25 && e.Y > 1 && e.Y < 17)
			{
				SelectRoundForm selectRoundForm = new SelectRoundForm(mAppState.CurrentLeague.RoundCount);
				selectRoundForm.ShowDialog();
				// Only a SelectedRound above -1 moves the form to another round.
				if (selectRoundForm.SelectedRound > -1)
				{
					GoToRound(selectRoundForm.SelectedRound);
				}
				selectRoundForm.Dispose();
			}
		}

		/// <summary>
		/// A tap on the round label is handed to the form, as on the device, where a label takes
		/// no taps.
		/// </summary>
		private void LabelRound_MouseUp(object sender, MouseEventArgs e)
		{
			// Adding the label's Left and Top turns label coordinates into form coordinates. For
			// example, x 5 on a label at Left 95 becomes 100.
			OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + mLabelRound.Left, e.Y + mLabelRound.Top, e.Delta));
		}

		private void FillTeamComboBoxes(League league)
		{
			ArrayList teams = league.GetTeams();
			teams.Sort();

			mComboBoxHomeTeam.Items.Clear();
			mComboBoxAwayTeam.Items.Clear();

			foreach (Team team in teams)
			{
				mComboBoxHomeTeam.Items.Add(team);
				mComboBoxAwayTeam.Items.Add(team);
			}

			// Setting index 1 on the away box needs at least two teams. With exactly two, the
			// defaults already form a valid pairing.
			mComboBoxHomeTeam.SelectedIndex = 0;
			mComboBoxAwayTeam.SelectedIndex = 1;
		}

		private void FillMatchListBox()
		{
			League league = mAppState.CurrentLeague;
			ArrayList matches = league.GetMatchesForRound(mRound);

			mListBoxMatches.Items.Clear();
			foreach (Match match in matches)
			{
				mListBoxMatches.Items.Add(match);
			}
		}

		private void GoToRound(int round)
		{
			mRound = round;
			FillMatchListBox();
			mLabelRound.Text = Util.Language.GetString("fixtureform", "round")+mRound;
			Graphics g = CreateGraphics();
			// The label is as wide as its measured text plus 2 pixels. It is then centred, with
			// the arrows placed 6 pixels to each side. With a width of 240 and a label of 60, the
			// label's Left is 90, the previous arrow is at 69 and the next arrow is at 156.
			mLabelRound.Width = (int)g.MeasureString(mLabelRound.Text, mLabelRound.Font).Width + 2;
			g.Dispose();
			mLabelRound.Left = (ClientSize.Width-mLabelRound.Width)/2;

			mButtonPrevRound.Left = mLabelRound.Left - mButtonPrevRound.Width - 6;
			mButtonNextRound.Left = mLabelRound.Right + 6;
		}
	}
}
