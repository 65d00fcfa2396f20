/*
 * Drives the TeamStats main form inside Ui.Run. Each test writes league files and stored settings
 * through Leagues and AppState, starts the form, and acts on private controls reached by field
 * name through Ui. It then checks the controls, or reopens the saved files after the form has
 * closed. MakeLeagues and Settings must run before Start, because the form reads files and
 * settings as it is shown. A dialog is answered by a handler handed to Ui.WhenShown before the
 * click that opens it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.UI;
using Xunit;
using DateTimePicker = GalroVik.TeamStats.Controls.DateTimePicker;

namespace GalroVik.TeamStats.Tests
{
	/// <summary>
	/// What the main form, its tabs and its dialogs do with the league files in the program
	/// folder.
	/// </summary>
	public class MainFormTests
	{
		/// <summary>
		/// The four Premier teams. In the match strings they are numbered from 1 in this order, so
		/// 1 is Arsenal and 4 is Liverpool, while GetTeam counts from 0, so GetTeam(3) is
		/// Liverpool.
		/// </summary>
		static readonly string[] cTeams = { "Arsenal", "Chelsea", "Everton", "Liverpool" };

		/// <summary>
		/// Premier 2004-05 (two played rounds, an unplayed third), Premier 2003-04 and Liga 2005;
		/// Premier 2004-05 is shown at the start.
		/// </summary>
		static void MakeLeagues()
		{
			// Clean runs first so each test starts from the same set of league files.
			Leagues.Clean();
			// Each match string reads round;date;home;away;home goals;away goals, and the round 3
			// strings carry no goals. After rounds 1 and 2 Arsenal has 6 points (2-1, then 2-0
			// away), Everton 2 from two draws, and Chelsea and Liverpool 1 each.
			Leagues.Make("Premier", 2004, true, cTeams,
				"1;2004-08-14;1;2;2;1", "1;2004-08-14;3;4;0;0",
				"2;2004-08-21;2;3;1;1", "2;2004-08-21;4;1;0;2",
				"3;2005-01-02;1;3", "3;2005-01-02;2;4");
			// A one-match earlier season of the same league, so Premier offers two seasons in the
			// season combo.
			Leagues.Make("Premier", 2003, true, cTeams, "1;2003-08-16;1;2;1;0");
			Leagues.Make("Liga", 2005, false, new string[] { "Betis", "Sevilla" }, "1;2005-03-05;1;2;1;1");
			Settings(new string[] { "Premier", "Liga" }, "Premier", "2004-05");
		}

		static void Settings(string[] order, string league, string season)
		{
			// The stored state is loaded first, so values not set here keep what was saved. Then
			// the league order and the league and season to show are written and saved for the
			// form to read on start.
			AppState.Instance.Load();
			AppState.Instance.LeagueNames = order;
			AppState.Instance.CurrentLeagueName = league;
			AppState.Instance.CurrentSeason = season;
			AppState.Instance.Save();
		}

		static MainForm Start()
		{
			MainForm form = new MainForm();
			form.Show();
			// Processes the messages queued by Show, so the form has laid out and filled its
			// controls before a test reads them.
			Application.DoEvents();
			return form;
		}

		static ComboBox Combo(object owner, string name)
		{
			return Ui.Field<ComboBox>(owner, name);
		}

		static T ShowTab<T>(MainForm form, int index, string name) where T : PageBase
		{
			// Selecting the tab and pumping messages lets the page set itself up before its field
			// is read. As the tests use them, index 1 is matches, 2 teams and 3 the league
			// figures.
			Ui.Field<TabControl>(form, "mTabControlMain").SelectedIndex = index;
			Application.DoEvents();
			return Ui.Field<T>(form, name);
		}

		static string[] TableOrder(TablePage page)
		{
			// Painting first makes the page compute its table, so TeamList reflects the current
			// combo choices; the tests compare its order as table positions.
			Ui.Paint(page);
			ArrayList teams = Ui.Field<Table>(page, "mTable").TeamList;
			string[] names = new string[teams.Count];
			for (int i = 0; i < teams.Count; i++)
				names[i] = ((TableTeam)teams[i]).Name;
			return names;
		}

		[Fact]
		public void StartShowsTheLeaguesInTheUsersOrderAndTheLastShownSeason()
		{
			MakeLeagues();
			// Overrides the order MakeLeagues saved: Liga first, and the older Premier season as
			// the one to show.
			Settings(new string[] { "Liga", "Premier" }, "Premier", "2003-04");
			Ui.Run(delegate
			{
				MainForm form = Start();
				ComboBox leagues = Combo(form, "mComboBoxLeague");
				ComboBox seasons = Combo(form, "mComboBoxSeason");
				Assert.Equal(new object[] { "Liga", "Premier" }, Ui.Items(leagues.Items));
				Assert.Equal("Premier", leagues.SelectedItem);
				// Seasons are listed newest first, whichever season is selected.
				Assert.Equal(new object[] { "2004-05", "2003-04" }, Ui.Items(seasons.Items));
				Assert.Equal("2003-04", seasons.SelectedItem);
				form.Close();
			});
		}

		[Fact]
		public void StartWithoutLeagueFilesShowsTheNoLeaguesTextAndTheShortMenu()
		{
			// With no league files at all, the form hides the tabs and shows only the label.
			Leagues.Clean();
			Ui.Run(delegate
			{
				MainForm form = Start();
				Label label = Ui.Field<Label>(form, "mLabelNoLeagues");
				Assert.True(label.Visible);
				Assert.Equal("No leagues found.", label.Text);
				Assert.False(Ui.Field<TabControl>(form, "mTabControlMain").Visible);
				Assert.Equal(3, Ui.Field<MenuItem>(form, "mMenuItemFile").MenuItems.Count);
				form.Close();
			});
		}

		[Fact]
		public void TableCountsTheChosenMatchesAndRoundsWithBonusPointsOnlyInTheFullTable()
		{
			MakeLeagues();
			League league = Leagues.Open("Premier", 2004, true);
			// Liverpool gets 5 bonus points, so its 1 point from the 0-0 becomes 6, level with
			// Arsenal.
			league.GetTeam(3).BonusPoints = 5;
			league.GetTeam(3).Save();
			// Asks for a table line under position 1, which the pixel checks below look for.
			league.TableLines = 1;
			league.Save();
			Ui.Run(delegate
			{
				MainForm form = Start();
				TablePage page = Ui.Field<TablePage>(form, "mTabPageTable");
				// Full table: Arsenal 6 and Liverpool 1+5=6, then Everton 2 and Chelsea 1.
				Assert.Equal(new string[] { "Arsenal", "Liverpool", "Everton", "Chelsea" }, TableOrder(page));

				// The order for index 1 fits home games alone, without bonus: Arsenal 3 (2-1),
				// Chelsea 1 (1-1), Everton 1 (0-0), Liverpool 0 (0-2).
				Combo(page, "mComboBoxMatches").SelectedIndex = 1;
				Assert.Equal(new string[] { "Arsenal", "Chelsea", "Everton", "Liverpool" }, TableOrder(page));

				Combo(page, "mComboBoxMatches").SelectedIndex = 0;
				// Rounds index 1 with a count of 1 gives round 1 alone: Arsenal 3, Everton and
				// Liverpool 1 each from their 0-0, Chelsea 0; the bonus is left out here too.
				Combo(page, "mComboBoxRounds").SelectedIndex = 1;
				Ui.Field<NumericUpDown>(page, "mNumericUpDownRounds").Value = 1;
				Assert.Equal(new string[] { "Arsenal", "Everton", "Liverpool", "Chelsea" }, TableOrder(page));

				// Index 2 with the same count gives round 2 alone: Arsenal 3 from the 0-2 away
				// win, Chelsea and Everton 1 each, Liverpool 0.
				Combo(page, "mComboBoxRounds").SelectedIndex = 2;
				// The bitmap is kept for the pixel checks. Their offsets take a 22-pixel header
				// and 13-pixel rows, so y 36 lies just under row 1 and y 49 just under row 2.
				Bitmap shown = Ui.Paint(page);
				Assert.Equal(new string[] { "Arsenal", "Chelsea", "Everton", "Liverpool" }, TableOrder(page));

				// The league marks position 1: a line runs under the first row and no other.
				Assert.Equal(Color.Black.ToArgb(), shown.GetPixel(3, 22 + 13 + 1).ToArgb());
				Assert.Equal(Color.White.ToArgb(), shown.GetPixel(3, 22 + 2 * 13 + 1).ToArgb());

				// Each click moves the view mode on; from the start mode, two clicks give Result
				// and then Goals.
				Ui.Click(page, "mButtonTableView");
				Assert.Equal(TableViewMode.Result, Ui.Field<TableViewMode>(page, "mTableViewMode"));
				Ui.Click(page, "mButtonTableView");
				Assert.Equal(TableViewMode.Goals, Ui.Field<TableViewMode>(page, "mTableViewMode"));
				form.Close();
			});
		}

		[Fact]
		public void TableScrollsToTheLastTeamWhenTeamsOutnumberRows()
		{
			Leagues.Clean();
			string[] teams = new string[30];
			for (int i = 0; i < teams.Length; i++)
				teams[i] = "T" + (i + 1);
			// Thirty teams T1 to T30 and a single match, more teams than the page has rows.
			Leagues.Make("Big", 2006, false, teams, "1;2006-08-19;30;1;1;0");
			Ui.Run(delegate
			{
				MainForm form = Start();
				TablePage page = Ui.Field<TablePage>(form, "mTabPageTable");
				int perPage = Ui.Field<int>(page, "mTeamsPerPage");
				Assert.True(perPage >= 13 && perPage < 30);
				VScrollBar bar = Ui.Field<VScrollBar>(page, "mVScrollBar");
				// Maximum - LargeChange + 1 is the largest value a user can scroll to. It must
				// equal 30 - perPage: with perPage 16 the value is 14, and the page runs from the
				// fifteenth team to the thirtieth.
				bar.Value = bar.Maximum - bar.LargeChange + 1;
				Assert.Equal(30 - perPage, bar.Value);
				Ui.Paint(page);
				// The last row ends above the league and season combos.
				Point lastRowFoot = form.PointToClient(page.PointToScreen(new Point(0, 22 + perPage * 13)));
				// The foot of row perPage, at y 22 + perPage * 13 on the page, is moved into form
				// coordinates to compare with the combo's Top.
				Assert.InRange(lastRowFoot.Y, 0, Combo(form, "mComboBoxLeague").Top);
				form.Close();
			});
		}

		[Fact]
		public void MatchesTabChangesRoundAndSavesTypedResultsAndDates()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				MatchPage page = ShowTab<MatchPage>(form, 1, "mTabPageMatches");
				// The page opens on round 2, not on the unplayed round 3.
				Assert.Equal(2, Ui.Field<int>(page, "mRound"));
				Ui.Click(page, "mButtonRoundNext");
				Assert.Equal(3, Ui.Field<int>(page, "mRound"));

				// A tap on the round label opens the selector; a tap on round 1 shows it.
				Ui.WhenShown<SelectRoundForm>(delegate(SelectRoundForm rounds)
				{
					// The tap at x 12, y 30 lands on round 1 in the selector, as the assertion
					// after the label tap shows.
					Ui.Call(rounds, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 12, 30, 0));
				});
				Label label = Ui.Field<Label>(page, "mLabelRound");
				// The handler above is set up before this tap, since the selector opens during the
				// tap and must be answered before the assertion below runs.
				Ui.Call(label, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				Assert.Equal(1, Ui.Field<int>(page, "mRound"));
				Ui.Paint(page);

				// Round 1 in edit mode: 3-0 and a blank box, saved as edit mode is left.
				Ui.Call(page, "CheckBoxEdit_Click", page, EventArgs.Empty);
				// The goal boxes are arrays with one entry per match row of the shown round.
				TextBox[] home = Ui.Field<TextBox[]>(page, "mTextBoxHomeGoals");
				TextBox[] away = Ui.Field<TextBox[]>(page, "mTextBoxAwayGoals");
				Type(home[0], "3");
				Type(away[0], "0");
				// A blank home box makes round 1's second match, Everton v Liverpool, unplayed
				// once saved.
				Type(home[1], "");
				Ui.Call(page, "CheckBoxEdit_Click", page, EventArgs.Empty);

				// Round 2 in edit mode: 4-4 typed, saved as the round changes.
				Ui.Click(page, "mButtonRoundNext");
				Ui.Paint(page);
				// Edit mode is entered again for round 2 and stays on as the round changes below,
				// so round 3 is typed into without another call.
				Ui.Call(page, "CheckBoxEdit_Click", page, EventArgs.Empty);
				Type(home[0], "4");
				Type(away[0], "4");
				Ui.Click(page, "mButtonRoundNext");

				// Round 3: 2-2 typed for the second match, then the first match moves past it by
				// its new date; the round shows both.
				Ui.Paint(page);
				Type(home[1], "2");
				Type(away[1], "2");
				// The picker of row 0, Arsenal v Everton, is moved a week past 2005-01-02, which
				// takes it after Chelsea v Liverpool.
				DateTimePicker picker = Ui.Field<DateTimePicker[]>(page, "mDateTimePickerMatchDate")[0];
				// Drop-down, new value and then focus back are raised in the order of a user's
				// pick; the row order is checked only after them and a repaint.
				Ui.Call(picker, "OnDropDown", EventArgs.Empty);
				picker.Value = new DateTime(2005, 1, 9);
				Ui.Call(picker, "OnGotFocus", EventArgs.Empty);
				Ui.Paint(page);
				// Row 0 now holds Chelsea v Liverpool with its typed 2-2.
				Assert.Equal("2-2", home[0].Text + "-" + away[0].Text);
				form.Close();
			});

			// Reopened after the form closed, the file holds, in this order: 0 Arsenal-Chelsea, 1
			// Everton-Liverpool, 2 Chelsea-Everton, 3 Liverpool-Arsenal, 4 Chelsea-Liverpool, and
			// 5 Arsenal-Everton on its new date.
			ArrayList matches = Leagues.Open("Premier", 2004, true).GetMatches(false);
			Match first = (Match)matches[0];
			Assert.Equal("3-0", first.HomeGoals + "-" + first.AwayGoals);
			Assert.False(((Match)matches[1]).IsPlayed);
			Match chelseaEverton = (Match)matches[2];
			Assert.Equal("4-4", chelseaEverton.HomeGoals + "-" + chelseaEverton.AwayGoals);
			Assert.Equal("2-2", ((Match)matches[4]).HomeGoals + "-" + ((Match)matches[4]).AwayGoals);
			Match last = (Match)matches[5];
			Assert.Equal(new DateTime(2005, 1, 9), last.Date);
			Assert.Equal("Arsenal", last.HomeTeamName);
		}

		static void Type(TextBox box, string text)
		{
			box.Text = text;
			// Setting Text in code clears Modified, so Modified is set after Text to make the page
			// take the box as typed by a user.
			box.Modified = true;
		}

		[Fact]
		public void TeamsTabShowsATeamsFiguresAndItsMatchList()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				TeamPage page = ShowTab<TeamPage>(form, 2, "mTabPageTeams");
				ComboBox teams = Combo(page, "mComboBoxTeams");
				Assert.Equal("Arsenal", teams.SelectedItem.ToString());
				Ui.Paint(page);
				// Arsenal after two wins: 4 goals in 2 games gives ForAvg 2, and 2 wins out of 2
				// gives WonPercent 1.
				TableTeam arsenal = Ui.Field<Table>(page, "mTable").GetTableTeam((Team)teams.SelectedItem);
				Assert.Equal(1, arsenal.Position);
				Assert.Equal(2, arsenal.Won);
				Assert.Equal(1f, arsenal.WonPercent);
				Assert.Equal(2f, arsenal.ForAvg);
				// GetFrequentResult is private and called by name. Arsenal's two scores, 2-1 and
				// 0-2, differ, so there are two results and each counts once.
				ArrayList results = (ArrayList)Ui.Call(page, "GetFrequentResult", teams.SelectedItem);
				Assert.Equal(2, results.Count);
				Assert.Equal(1, ((Result)results[0]).Count);

				// The view button switches to Arsenal's match list: its two played games and the
				// unplayed round 3 match, 3 in all.
				Ui.Click(page, "mButtonView");
				Assert.Equal(TeamViewMode.Matches, Ui.Field<TeamViewMode>(page, "mViewMode"));
				Ui.Paint(page);
				Assert.Equal(3, Ui.Field<ArrayList>(page, "mMatchList").Count);
				// Index 2 keeps only the away games, here the one at Liverpool.
				Combo(page, "mComboBoxMatches").SelectedIndex = 2;
				Ui.Paint(page);
				ArrayList away = Ui.Field<ArrayList>(page, "mMatchList");
				Assert.Single(away);
				Assert.Equal("Liverpool", ((Match)away[0]).HomeTeamName);
				form.Close();
			});
		}

		[Fact]
		public void TeamsMatchListLateInTheSeasonEndsWithAFullPage()
		{
			Leagues.Clean();
			string[] matches = new string[30];
			for (int i = 0; i < matches.Length; i++)
				matches[i] = (i + 1) + ";" + new DateTime(2006, 8, 5).AddDays(7 * i).ToString("yyyy-MM-dd") + (i % 2 == 0 ? ";1;2" : ";2;1") + ";1;0";
			Leagues.Make("Long", 2006, false, new string[] { "Home", "Away" }, matches);
			Ui.Run(delegate
			{
				MainForm form = Start();
				TeamPage page = ShowTab<TeamPage>(form, 2, "mTabPageTeams");
				Ui.Paint(page);
				Ui.Click(page, "mButtonView");
				int perPage = Ui.Field<int>(page, "mMatchesPerPage");
				// Opening the match list scrolls to the end, so the last page is full: 30 matches
				// less one page of them.
				Assert.Equal(30 - perPage, Ui.Field<VScrollBar>(page, "mVScrollBar").Value);
				form.Close();
			});
		}

		[Fact]
		public void LeagueTabShowsTheLeagueFigures()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				LeaguePage page = ShowTab<LeaguePage>(form, 3, "mTabPageLeague");
				Ui.Paint(page);
				LeagueStats stats = Ui.Field<LeagueStats>(page, "mStats");
				// The four played matches, 2-1, 0-0, 1-1 and 0-2, give 7 goals; round 3 adds none.
				Assert.Equal(4, stats.Played);
				Assert.Equal(7, stats.Goals);
				form.Close();
			});
		}

		[Fact]
		public void NewLeagueCreatesTheFileWithNumberedTeamsAndShowsIt()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.WhenShown<LeagueForm>(delegate(LeagueForm dialog)
				{
					Ui.Field<TextBox>(dialog, "mTextBoxLeagueName").Text = "Serie";
					// Six teams come out named Team1 to Team6.
					Ui.Field<TextBox>(dialog, "mTextBoxTeamCount").Text = "6";
					dialog.DialogResult = DialogResult.OK;
				});
				Ui.Click(form, "mMenuItemNewLeague");
				Assert.Equal("Serie", Combo(form, "mComboBoxLeague").SelectedItem);
				form.Close();
			});
			// The new file is looked up for the current year with the flag set true; GetTeam(5) is
			// the sixth team.
			League league = Leagues.Open("Serie", DateTime.Now.Year, true);
			Assert.Equal(6, league.TeamCount);
			Assert.Equal("Team6", league.GetTeam(5).Name);
		}

		[Fact]
		public void EditLeagueChangesItsValuesAndRenamesTheFile()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.WhenShown<LeagueForm>(delegate(LeagueForm dialog)
				{
					Ui.Field<TextBox>(dialog, "mTextBoxLeagueName").Text = "Prem";
					Ui.Field<TextBox>(dialog, "mTextBoxWinPoints").Text = "2";
					// Sort index 2 is stored as Wins_GoalDiff, and line index 3 as a line under
					// position 3, per the checks after close.
					Combo(dialog, "mComboBoxTableSort").SelectedIndex = 2;
					Combo(dialog, "mComboBoxLine1").SelectedIndex = 3;
					dialog.DialogResult = DialogResult.OK;
				});
				Ui.Click(form, "mMenuItemEditLeague");
				Assert.Equal("Prem", Combo(form, "mComboBoxLeague").SelectedItem);
				Assert.Equal("2004-05", Combo(form, "mComboBoxSeason").SelectedItem);
				form.Close();
			});
			// The rename leaves no file under the old name, and the new file keeps all six
			// matches.
			Assert.False(File.Exists(LeagueBinaryFile.CreateFullFilename("Premier", 2004, true)));
			League league = Leagues.Open("Prem", 2004, true);
			Assert.Equal(2, league.WinPoints);
			Assert.Equal(TableSortMethod.Wins_GoalDiff, league.TableSort);
			Assert.Equal(new int[] { 3 }, league.GetTableLines());
			Assert.Equal(6, league.MatchCount);
		}

		[Fact]
		public void EditTeamsRenamesATeamAndSetsItsBonusPoints()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.WhenShown<TeamForm>(delegate(TeamForm dialog)
				{
					ListBox list = Ui.Field<ListBox>(dialog, "mListBoxTeams");
					// Index 3 is Liverpool; Save updates its list entry before the dialog closes
					// with OK.
					list.SelectedIndex = 3;
					Ui.Field<TextBox>(dialog, "mTextBoxTeamName").Text = "Reds";
					Ui.Field<TextBox>(dialog, "mTextBoxPoints").Text = "4";
					Ui.Click(dialog, "mButtonSave");
					Assert.Equal("Reds", list.Items[3].ToString());
					dialog.DialogResult = DialogResult.OK;
				});
				Ui.Click(form, "mMenuItemEditTeams");
				TeamPage page = ShowTab<TeamPage>(form, 2, "mTabPageTeams");
				Assert.Equal("Reds", Combo(page, "mComboBoxTeams").Items[3].ToString());
				form.Close();
			});
			Team team = Leagues.Open("Premier", 2004, true).GetTeam(3);
			Assert.Equal("Reds", team.Name);
			Assert.Equal(4, team.BonusPoints);
		}

		[Fact]
		public void FixturesAddAndDeleteMatchesAndRounds()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.WhenShown<FixtureForm>(delegate(FixtureForm dialog)
				{
					ListBox list = Ui.Field<ListBox>(dialog, "mListBoxMatches");
					// The dialog starts on the last round, 3.
					Assert.Equal(3, Ui.Field<int>(dialog, "mRound"));
					// Liverpool at home to Arsenal on 2005-01-03 joins round 3, making three
					// matches.
					Combo(dialog, "mComboBoxHomeTeam").SelectedIndex = 3;
					Combo(dialog, "mComboBoxAwayTeam").SelectedIndex = 0;
					Ui.Field<DateTimePicker>(dialog, "mDateTimePickerMatchDate").Value = new DateTime(2005, 1, 3);
					Ui.Click(dialog, "mButtonAddMatch");
					Assert.Equal(3, list.Items.Count);

					// With Liverpool on both sides the add is refused, and the count stays 3.
					Combo(dialog, "mComboBoxAwayTeam").SelectedIndex = 3;
					Ui.Click(dialog, "mButtonAddMatch");
					Assert.Equal(3, list.Items.Count);

					// Deleting row 0, Arsenal v Everton, leaves Chelsea v Liverpool and the added
					// match; round3[1] checks the added match below.
					list.SelectedIndex = 0;
					Ui.Click(dialog, "mMenuItemDeleteMatch");
					Assert.Equal(2, list.Items.Count);

					// Adding a round twice and deleting one leaves 4 rounds, which the saved file
					// shows as RoundCount.
					Ui.Click(dialog, "mMenuItemAddRound");
					Assert.Equal(4, Ui.Field<int>(dialog, "mRound"));
					Ui.Click(dialog, "mMenuItemAddRound");
					Ui.Click(dialog, "mMenuItemDeleteRound");
					Assert.Equal(4, Ui.Field<int>(dialog, "mRound"));
					dialog.DialogResult = DialogResult.OK;
				});
				Ui.Click(form, "mMenuItemEditFixtures");
				form.Close();
			});
			League league = Leagues.Open("Premier", 2004, true);
			Assert.Equal(4, league.RoundCount);
			ArrayList round3 = league.GetMatchesForRound(3);
			Assert.Equal(2, round3.Count);
			Assert.Equal("Liverpool", ((Match)round3[1]).HomeTeamName);
		}

		[Fact]
		public void DeleteAsksThenDeletesTheFileAndShowsTheNextLeagueOrTheNoLeaguesText()
		{
			Leagues.Clean();
			// These two leagues have no matches.
			Leagues.Make("Premier", 2004, true, cTeams);
			Leagues.Make("Liga", 2005, false, new string[] { "Betis", "Sevilla" });
			Settings(new string[] { "Premier", "Liga" }, "Premier", "2004-05");
			Ui.Run(delegate
			{
				MainForm form = Start();
				// Each delete asks first, so a Yes answer is set up before each click.
				AnswerYes();
				Ui.Click(form, "mMenuItemDeleteLeague");
				Assert.False(File.Exists(LeagueBinaryFile.CreateFullFilename("Premier", 2004, true)));
				Assert.Equal(new object[] { "Liga" }, Ui.Items(Combo(form, "mComboBoxLeague").Items));
				AnswerYes();
				Ui.Click(form, "mMenuItemDeleteLeague");
				Assert.True(Ui.Field<Label>(form, "mLabelNoLeagues").Visible);
				form.Close();
			});
		}

		/// <summary>
		/// Answers the next question box with Yes.
		/// </summary>
		static void AnswerYes()
		{
			// Whichever form is shown next gets Yes, so this must be set up right before the click
			// that asks.
			Ui.WhenShown<Form>(delegate(Form box)
			{
				box.DialogResult = DialogResult.Yes;
			});
		}

		[Fact]
		public void LeagueOrderMovesLeaguesAndTheOrderIsKeptAcrossARestart()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.WhenShown<LeagueOrderForm>(delegate(LeagueOrderForm dialog)
				{
					ListBox list = Ui.Field<ListBox>(dialog, "mListBoxLeagues");
					list.SelectedIndex = 0;
					// Moving Premier down puts Liga first.
					Ui.Click(dialog, "mButtonMoveDown");
					Assert.Equal(new object[] { "Liga", "Premier" }, Ui.Items(list.Items));
					dialog.DialogResult = DialogResult.OK;
				});
				Ui.Click(form, "mMenuItemLeagueOrder");
				Assert.Equal(new object[] { "Liga", "Premier" }, Ui.Items(Combo(form, "mComboBoxLeague").Items));
				form.Close();

				// A second form reads the order back from the saved state.
				form = Start();
				Assert.Equal(new object[] { "Liga", "Premier" }, Ui.Items(Combo(form, "mComboBoxLeague").Items));
				form.Close();
			});
		}

		[Fact]
		public void ExitKeepsTheCurrentLeagueSeasonOrderAndDownloadList()
		{
			MakeLeagues();
			Ui.Run(delegate
			{
				MainForm form = Start();
				// Picking 2003-04 shows the one-match season, whose 1-0 is then typed over as 5-5.
				Combo(form, "mComboBoxSeason").SelectedItem = "2003-04";
				// Added straight to the shared state; the exit must save it with the rest.
				AppState.Instance.DownloadLeagueList.Add(3);
				// A result typed on the Matches tab is kept too.
				MatchPage page = ShowTab<MatchPage>(form, 1, "mTabPageMatches");
				Ui.Paint(page);
				Ui.Call(page, "CheckBoxEdit_Click", page, EventArgs.Empty);
				Type(Ui.Field<TextBox[]>(page, "mTextBoxHomeGoals")[0], "5");
				Type(Ui.Field<TextBox[]>(page, "mTextBoxAwayGoals")[0], "5");
				// Leaves through the Exit menu item rather than Close, with edit mode still on;
				// the checks below expect both the typed result and the state to be saved.
				Ui.Click(form, "mMenuItemExit");
			});
			Match match = (Match)Leagues.Open("Premier", 2003, true).GetMatches(false)[0];
			Assert.Equal("5-5", match.HomeGoals + "-" + match.AwayGoals);
			AppState.Instance.Load();
			Assert.Equal("Premier", AppState.Instance.CurrentLeagueName);
			Assert.Equal("2003-04", AppState.Instance.CurrentSeason);
			Assert.Equal(new string[] { "Premier", "Liga" }, AppState.Instance.LeagueNames);
			Assert.Equal(new object[] { 3 }, Ui.Items(AppState.Instance.DownloadLeagueList));
		}

		[Fact]
		public void AboutShowsTheVersionBuildDateAndRuntime()
		{
			Ui.Run(delegate
			{
				AboutForm about = new AboutForm();
				string texts = "";
				DateTime built = DateTime.MinValue;
				foreach (Control control in about.Controls)
				{
					texts += control.Text + "\n";
					// 12 is the length of "Build date: ", so the rest of the text is parsed as the
					// date.
					if (control.Text.StartsWith("Build date: "))
						built = DateTime.Parse(control.Text.Substring(12));
				}
				Assert.Contains(MainForm.cVersion + "\n", texts);
				// The build date must fall within the last two days, so this holds only for a
				// fresh build.
				Assert.InRange(built, DateTime.Now.AddDays(-2), DateTime.Now);
				// Only the runtime's major version is checked.
				Assert.Contains("CLR: " + Environment.Version.Major, texts);
				about.Dispose();
			});
		}
	}
}
