/*
 * Shows one team of the current league, either as a statistics sheet or as a scrolling list of its
 * matches, filtered to all, home or away games. Changing a combo box clears the loaded data and
 * repaints. OnPaint reloads the data when it is missing, sets up the scroll bar, draws into an
 * offscreen bitmap and copies that to the screen. In the statistics view the scroll bar shifts the
 * whole bitmap by pixels. In the match list it picks the first row to draw. BuildGui must run
 * before InitPage fills the controls.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.UI;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI
{
	public class TeamPage : PageBase
	{
		/// <summary>
		/// Minimum height of the offscreen page. A page taller than the control is scrolled in the
		/// statistics view.
		/// </summary>
		const int cTableViewHeight	= 200;
		/// <summary>
		/// Pixels moved per scroll bar step in the statistics view.
		/// </summary>
		const int cScrollFactor		= 20;
		/// <summary>
		/// Y position of the first match row, just below the row of controls.
		/// </summary>
		const int cTopOffset		= 22;
		const int cRowHeight		= 14;

		private ComboBox	mComboBoxTeams;
		private ComboBox	mComboBoxMatches;
		private Button		mButtonView;
		private VScrollBar	mVScrollBar;
		/// <summary>
		/// Kept in a field so SetupScrollBar can detach it while setting Value and attach it again,
		/// avoiding an extra repaint.
		/// </summary>
		private EventHandler mVScrollbar_ValueChanged;

		private TeamViewMode	mViewMode;
		private int				mMatchesPerPage;
		private int				mPageHeight;

		/// <summary>
		/// Both fields are null until the next paint reloads them. OnPaint treats a null mTable as
		/// the signal to reload.
		/// </summary>
		private Table			mTable;
		private ArrayList		mMatchList;

		public TeamPage(AppState appState) : base(appState)
		{
			this.Text = Language.GetString("teampage", "title");
		}

		/// <summary>
		/// The loaded data belongs to the previous selection, so it is dropped and rebuilt on the
		/// next paint.
		/// </summary>
		private void ComboBoxTeams_SelectedIndexChanged(object sender, EventArgs e)
		{
			InvalidateData();
			Invalidate();
		}

		private void ComboBoxMatches_SelectedIndexChanged(object sender, EventArgs e)
		{
			InvalidateData();
			Invalidate();
		}

		private void ButtonView_Click(object sender, EventArgs e)
		{
			mViewMode = (mViewMode == TeamViewMode.Matches ? TeamViewMode.Table : TeamViewMode.Matches);
			mButtonView.Text = (mViewMode == TeamViewMode.Matches ? Language.GetString("teampage", "viewmatches") : Language.GetString("teampage", "viewstats"));
			// The scroll bar is reconfigured because its units differ between views: 20-pixel
			// steps for the statistics sheet and match rows for the list.
			SetupScrollBar();
			Invalidate();
		}

		private void VScrollBar_ValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The scroll bar is set up after loading because the match-list range depends on the
			// number of matches.
			if (mTable == null) {
				LoadData();
				SetupScrollBar();
			}

			CreateOffscreenBitmap(mPageHeight);

			int ofsY = 0;
			switch (mViewMode) {
				case TeamViewMode.Table:
					DrawTable();
					// For example, a scroll value of 3 shifts the bitmap up by 60 pixels. The
					// match list draws only the visible rows, so it needs no offset.
					ofsY = -mVScrollBar.Value * cScrollFactor;
					break;
				case TeamViewMode.Matches:
					DrawMatches();
					break;
			}

			e.Graphics.DrawImage(mOffscreenBitmap, 0, ofsY);
		}

		public override void BuildGui()
		{
			if (!mIsGuiBuilt) {
				// The control's height is used, but never less than 200 pixels.
				mPageHeight = Math.Max(Height, cTableViewHeight);
				// E.g. (268 - 22) / 14 = 17 rows.
				mMatchesPerPage = (Height - cTopOffset) / cRowHeight;

				mComboBoxTeams = new ComboBox();
				mComboBoxTeams.Parent = this;
				mComboBoxTeams.Bounds = new Rectangle(2, 1, 90, 20);
				mComboBoxTeams.SelectedIndexChanged += new System.EventHandler(this.ComboBoxTeams_SelectedIndexChanged);

				mComboBoxMatches = new ComboBox();
				mComboBoxMatches.Parent = this;
				mComboBoxMatches.Bounds = new Rectangle(96, 1, 66, 20);
				mComboBoxMatches.Items.Add(Language.GetString("teampage", "matchesall"));
				mComboBoxMatches.Items.Add(Language.GetString("teampage", "matcheshome"));
				mComboBoxMatches.Items.Add(Language.GetString("teampage", "matchesaway"));
				mComboBoxMatches.SelectedIndexChanged += new System.EventHandler(this.ComboBoxMatches_SelectedIndexChanged);

				mButtonView = new Button();
				mButtonView.Parent = this;
				mButtonView.Bounds = new Rectangle(166, 1, 72, 20);
				mButtonView.Font = MainForm.cButtonFont;
				mButtonView.Text = Language.GetString("teampage", "viewstats");
				mButtonView.Click += new System.EventHandler(this.ButtonView_Click);

				mVScrollBar = new VScrollBar();
				// Stays hidden until SetupScrollBar decides whether it is needed.
				mVScrollBar.Visible = false;
				mVScrollBar.Parent = this;
				// Placed along the right edge, below the combo boxes and button.
				mVScrollBar.Bounds = new Rectangle(226, 23, 14, Height - 23);
				mVScrollBar.Minimum = 0;
				mVScrollbar_ValueChanged = new System.EventHandler(this.VScrollBar_ValueChanged);
				mVScrollBar.ValueChanged += mVScrollbar_ValueChanged;

				mIsGuiBuilt = true;

				// Run here because InitPage does nothing with the controls until mIsGuiBuilt is
				// set.
				InitPage();
			}
		}

		/// <summary>
		/// Does not repaint. Callers invalidate the control themselves, and the next OnPaint
		/// reloads the data and resets the scroll position.
		/// </summary>
		public void InvalidateData()
		{
			mTable = null;
			mMatchList = null;
		}

		public override void InitPage()
		{
			if (mIsGuiBuilt) {
				// The selection is remembered by name so it survives reloading the list. If the
				// team is no longer present, the first team is selected.
				string selectedTeamName = (mComboBoxTeams.SelectedItem != null ? ((Team) mComboBoxTeams.SelectedItem).Name : null);
				mComboBoxTeams.Items.Clear();

				League league = mAppState.CurrentLeague;

				ArrayList teamList = league.GetTeams();
				teamList.Sort();

				int selectedIndex = 0;
				int i = 0;
				foreach (Team team in teamList) {
					mComboBoxTeams.Items.Add(team);
					if (team.Name.Equals(selectedTeamName)) {
						selectedIndex = i;
					}
					i++;
				}
				
				// Changing the selection indexes can raise the change handlers, which clear the
				// data again. This is harmless, since InvalidateData runs at the end anyway.
				mComboBoxTeams.SelectedIndex = selectedIndex;
				mComboBoxMatches.SelectedIndex = 0;
				mViewMode = TeamViewMode.Table;
				mButtonView.Text = Language.GetString("teampage", "viewstats");
			}

			// Runs even before the controls exist, so a later first paint always loads fresh data.
			InvalidateData();
		}

		private void SetupScrollBar()
		{
			if (mViewMode == TeamViewMode.Table) {
				// For example, a page height of 200 on a control 180 pixels high gives Maximum 199
				// / 20 = 9 and LargeChange 9. The top reachable value is then 1, a 20-pixel shift,
				// and the bar is visible because 200 > 180.
				mVScrollBar.Maximum = (mPageHeight - 1) / cScrollFactor;
				mVScrollBar.LargeChange = Height / cScrollFactor;
				mVScrollBar.ValueChanged -= mVScrollbar_ValueChanged;
				mVScrollBar.Value = 0;
				mVScrollBar.ValueChanged += mVScrollbar_ValueChanged;
				mVScrollBar.Visible = (mPageHeight > Height);
			}
			else {
				// Maximum is the number of rows beyond one page plus a page minus one, so the top
				// reachable value, Maximum - LargeChange + 1, equals Count - rows. For 30 matches
				// and 17 rows: Maximum 29, top value 13, and the last page is full. With fewer
				// matches than rows, the value can only be 0.
				mVScrollBar.Maximum = Math.Max(0, mMatchList.Count - mMatchesPerPage) + (mMatchesPerPage - 1);
				mVScrollBar.LargeChange = mMatchesPerPage;

				// Places the next unplayed match about three quarters down the page, e.g. index 30
				// with 16 rows gives 30 - 12 = 18; clamped to the usable range.
				int val = GetCurrentMatchIndex() - 3 * (mMatchesPerPage / 4);
				if (val < 0) {
					val = 0;
				}
				// Keeps the first row no later than the start of the last full page.
				if (val > mVScrollBar.Maximum - mVScrollBar.LargeChange + 1) {
					val = mVScrollBar.Maximum - mVScrollBar.LargeChange + 1;
				}

				mVScrollBar.ValueChanged -= mVScrollbar_ValueChanged;
				mVScrollBar.Value = val;
				mVScrollBar.ValueChanged += mVScrollbar_ValueChanged;
				mVScrollBar.Visible = true;
			}
		}

		private void LoadData()
		{
			// The cast relies on the combo items, added in BuildGui in the order all, home, away,
			// matching TeamMatchesMode's values.
			TeamMatchesMode mode = (TeamMatchesMode) mComboBoxMatches.SelectedIndex;
			bool bIncludeHome = (mode == TeamMatchesMode.All || mode == TeamMatchesMode.Home);
			bool bIncludeAway = (mode == TeamMatchesMode.All || mode == TeamMatchesMode.Away);

			Team selectedTeam = (Team) mComboBoxTeams.SelectedItem;
			League league = mAppState.CurrentLeague;
			// The table and the match list are built from the same home and away choice, so the
			// statistics and the list match the filter.
			mTable = new Table(league, bIncludeHome, bIncludeAway, true, -1);
			mMatchList = league.GetMatchesForTeam(selectedTeam.Index, bIncludeHome, bIncludeAway);
		}

		/// <summary>
		/// Counts each distinct score of the team's played matches from the team's side, as goals
		/// for and goals against. Only matches in the current home or away filter are counted. The
		/// list is sorted with Result's own ordering.
		/// </summary>
		private ArrayList GetFrequentResult(Team team)
		{
			ArrayList list = new ArrayList(10);
			foreach (Match match in mMatchList) {
				if (match.IsPlayed) {
					AddResult(list, match.GetGoalsFor(team), match.GetGoalsAgainst(team));
				}
			}
			list.Sort();
			return list;
		}

		/// <summary>
		/// Linear search. Distinct scores are few, and a score seen for the first time gets a new
		/// Result.
		/// </summary>
		private void AddResult(ArrayList resultList, int goalsFor, int goalsAgainst)
		{
			bool bFound = false;
			foreach (Result result in resultList) {
				if (result.IsResult(goalsFor, goalsAgainst)) {
					result.Count += 1;
					bFound = true;
					break;
				}
			}
			if (!bFound) {
				resultList.Add(new Result(goalsFor, goalsAgainst));
			}
		}

		/// <summary>
		/// Returns the index of the first unplayed match. That is 0 for an empty list and Count
		/// when every match is played.
		/// </summary>
		private int GetCurrentMatchIndex()
		{
			int i = 0;
			for (; i < mMatchList.Count; i++) {
				if (!((Match) mMatchList[i]).IsPlayed) {
					break;
				}
			}
			return i;
		}

		private void DrawTable()
		{
			Team selectedTeam = (Team) mComboBoxTeams.SelectedItem;
			TableTeam tableRow = mTable.GetTableTeam(selectedTeam);

			// Column positions come from the language file, and a missing value gives 0.
			int x1 = Language.GetNumber("teampage", "x1stats");
			int x2 = Language.GetNumber("teampage", "x2stats");
			int x3 = Language.GetNumber("teampage", "x3stats");
			int x4 = Language.GetNumber("teampage", "x4stats");
			// Running Y position; the larger step leaves a gap between groups of rows, rowYInc is
			// used within a group.
			int rowY = 25;
			int rowYInc = 16;
			int blankRowYInc = 19;

			mOffscreenGraphics.DrawString(Language.GetString("teampage", "tableposition"), cMainFont, cLabelBrush, x1, rowY);
			DrawStringRight(mOffscreenGraphics, tableRow.Position.ToString(), cMainFont, cDataBrush, x2, rowY);
			rowY += blankRowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("teampage", "matchesplayed"), cMainFont, cLabelBrush, x1, rowY);
			DrawStringRight(mOffscreenGraphics, tableRow.Played.ToString(), cMainFont, cDataBrush, x2, rowY);
			rowY += rowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("teampage", "wins"), cMainFont, cLabelBrush, x1, rowY);
			DrawStringRight(mOffscreenGraphics, tableRow.Won.ToString(), cMainFont, cDataBrush, x2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + tableRow.WonPercent.ToString("##0.0%") + ")", cMainFont, cDataBrush, x3, rowY);
			rowY += rowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("teampage", "draws"), cMainFont, cLabelBrush, x1, rowY);
			DrawStringRight(mOffscreenGraphics, tableRow.Drawn.ToString(), cMainFont, cDataBrush, x2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + tableRow.DrawnPercent.ToString("##0.0%") + ")", cMainFont, cDataBrush, x3, rowY);
			rowY += rowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("teampage", "losses"), cMainFont, cLabelBrush, x1, rowY);
			DrawStringRight(mOffscreenGraphics, tableRow.Lost.ToString(), cMainFont, cDataBrush, x2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + tableRow.LostPercent.ToString("##0.0%") + ")", cMainFont, cDataBrush, x3, rowY);
			rowY += blankRowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("teampage", "goalsfor"), cMainFont, cLabelBrush, x1, rowY);
			DrawStringRight(mOffscreenGraphics, tableRow.For.ToString(), cMainFont, cDataBrush, x2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + tableRow.ForAvg.ToString("#0.00") + ")", cMainFont, cDataBrush, x3, rowY);
			rowY += rowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("teampage", "goalsagainst"), cMainFont, cLabelBrush, x1, rowY);
			DrawStringRight(mOffscreenGraphics, tableRow.Against.ToString(), cMainFont, cDataBrush, x2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + tableRow.AgainstAvg.ToString("#0.00") + ")", cMainFont, cDataBrush, x3, rowY);
			rowY += blankRowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("teampage", "frequentresult"), cMainFont, cLabelBrush, x1, rowY);
			ArrayList list = GetFrequentResult(selectedTeam);
			// At most three results are drawn, taken from the front of the sorted list, each on
			// its own row.
			for (int i=0; i<3; i++) {
				if (i < list.Count) {
					Result result = list[i] as Result;
					string s = String.Format("{0}-{1}  {2} {3}", result.HomeGoals, result.AwayGoals, result.Count, Language.GetString("teampage", "times"));
					mOffscreenGraphics.DrawString(s, cMainFont, cDataBrush, x4, rowY);
					rowY += rowYInc;
				}
			}
		}

		private void DrawMatches()
		{
			int x1 = 28;
			int x2 = 55;
			int x3 = 143;
			int x4 = 168;
			int x5 = 202;

			int row = cTopOffset;

			Team selectedTeam = (Team) mComboBoxTeams.SelectedItem;
			// For example, 30 matches, 17 rows and scroll value 13 give end = min(17 + 13, 30) =
			// 30, so rows 13 to 29 are drawn.
			int end = Math.Min(Math.Min(mMatchesPerPage, mMatchList.Count) + mVScrollBar.Value, mMatchList.Count);
			for (int i=mVScrollBar.Value; i<end; i++) {
				Match match = mMatchList[i] as Match;
				int goalsFor = match.GetGoalsFor(selectedTeam);
				int goalsAgainst = match.GetGoalsAgainst(selectedTeam);
				// The team is at home when it is the match's home team. Otherwise the away letter
				// is shown.
				string homeAwayText = (match.HomeTeamId == selectedTeam.Index ? "(" + Language.GetString("teampage", "homeletter") + ")" : "(" + Language.GetString("teampage", "awayletter") + ")");
				string resultLetter;
				if (goalsFor > goalsAgainst) {
					resultLetter = Language.GetString("teampage", "winletter");
				}
				else if (goalsFor < goalsAgainst) {
					resultLetter = Language.GetString("teampage", "lossletter");
				}
				else {
					resultLetter = Language.GetString("teampage", "drawletter");
				}

				// The day is right-aligned up to the slash and the month starts just after it, so
				// the slashes line up from row to row.
				DrawStringRight(mOffscreenGraphics, match.Date.Day + "/", cMainFont, cDataBrush, x1, row);
				mOffscreenGraphics.DrawString(match.Date.Month.ToString(), cMainFont, cDataBrush, x1 + 1, row);
				mOffscreenGraphics.DrawString(match.GetOpponent(selectedTeam).Name, cMainFont, cDataBrush, x2, row);
				mOffscreenGraphics.DrawString(homeAwayText, cMainFont, cDataBrush, x3, row);
				// Unplayed matches show only the date, the opponent and the venue.
				if (match.IsPlayed) {
					mOffscreenGraphics.DrawString(goalsFor + "-" + goalsAgainst, cMainFont, cDataBrush, x4, row);
					DrawStringCenter(mOffscreenGraphics, resultLetter, cMainFont, cDataBrush, x5, row);
				}

				row += cRowHeight;
			}
		}
	}
}
