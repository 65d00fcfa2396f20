/*
 * Shows a league standings table that can be filtered to home or away matches and to all, first N
 * or last N rounds, with a scrollable window of rows. Handlers that change a filter clear the
 * cached Table through InvalidateData and then request a repaint. OnPaint rebuilds the table
 * lazily from the current combo box and up-down values, draws the visible rows into the offscreen
 * bitmap and copies the bitmap to the screen. OnPaint reads controls that BuildGui creates, and
 * InitPage resets those controls only after BuildGui has run. The view button switches between
 * goal columns and won/drawn/lost columns without rebuilding the data.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using GalroVik.TeamStats.Util;
using GalroVik.TeamStats.Core;

namespace GalroVik.TeamStats.UI
{
	public class TablePage : PageBase
	{
		private System.Windows.Forms.ComboBox mComboBoxMatches;
		private System.Windows.Forms.ComboBox mComboBoxRounds;
		private System.Windows.Forms.NumericUpDown mNumericUpDownRounds;
		private System.Windows.Forms.Button mButtonTableView;
		private System.Windows.Forms.VScrollBar mVScrollBar;

		private const int cTopOffset = 22;
		private const int cRowHeight = 13;

		/// <summary>
		/// Changed only by ButtonTableView_Click; it decides which columns OnPaint draws.
		/// </summary>
		private TableViewMode mTableViewMode;
		/// <summary>
		/// Number of rows that fit below the header, computed once in BuildGui from the page
		/// height.
		/// </summary>
		private int mTeamsPerPage;

		/// <summary>
		/// Cached result for the current filter; null means the next paint must build it again.
		/// </summary>
		private Table mTable;

		public TablePage(AppState appState) : base(appState)
		{
			this.Text = Language.GetString("tablepage", "title");
		}

		private void ComboBoxMatches_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			InvalidateData();
			this.Invalidate();
		}
			
		private void ComboBoxRounds_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 is the all-rounds choice, which needs no count, so the up-down control is
			// hidden and the view button moves left into its spot at 154 (206 = 154 + 48 + 4).
			mNumericUpDownRounds.Visible = mComboBoxRounds.SelectedIndex != 0;
			mButtonTableView.Left = (mNumericUpDownRounds.Visible) ? 206 : 154;
			InvalidateData();
			this.Invalidate();
		}

		private void NumericUpDownRounds_ValueChanged(object sender, System.EventArgs e)
		{
			InvalidateData();
			this.Invalidate();
		}

		private void VScrollBar_ValueChanged(object sender, System.EventArgs e)
		{
			this.Invalidate();
		}

		private void ButtonTableView_Click(object sender, System.EventArgs e) 
		{
			int i = (int) mTableViewMode;
			// Increments and wraps modulo 2, so the mode alternates between the enum values 0 and
			// 1.
			mTableViewMode = (TableViewMode) ((++i) % 2);
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The combo box indices are cast directly to the mode enums, so the item order added
			// in BuildGui must match the enum order.
			TableMatchesMode matchesMode = (TableMatchesMode) mComboBoxMatches.SelectedIndex;
			TableRoundsMode roundsMode = (TableRoundsMode) mComboBoxRounds.SelectedIndex;

			bool isHome = (matchesMode == TableMatchesMode.All || matchesMode == TableMatchesMode.Home);
			bool isAway = (matchesMode == TableMatchesMode.All || matchesMode == TableMatchesMode.Away);
			bool isUseFirstRounds = (roundsMode != TableRoundsMode.Last);
			// -1 is passed when all rounds are chosen; otherwise the up-down value is passed as
			// the round count.
			int roundCount = (roundsMode == TableRoundsMode.All) ? -1 : (int) mNumericUpDownRounds.Value;
			
			League league = mAppState.CurrentLeague;

			// The table is rebuilt only after InvalidateData has cleared it, so scrolling and view
			// toggles repaint from the cached table.
			if (mTable == null)
			{
				mTable = new Table(league, isHome, isAway, isUseFirstRounds, roundCount);
			}

			CreateOffscreenBitmap();
			
			int y = cTopOffset;
			{
				// The loop end is the first visible row plus one page, capped by the cached table's
				// team count, so with 20 teams, 15 per page and scroll value 5 it draws rows 5 to 19.
				int maxTeams = Math.Min(mTeamsPerPage, mTable.TeamList.Count) + mVScrollBar.Value;

				TableTeam tt;
				for (int i = mVScrollBar.Value; i < maxTeams; i++) 
				{
					tt = (TableTeam) mTable.TeamList[i];
					// The rank is right-aligned to end at x = 20, and the name starts just after
					// it at 21.
					DrawStringRight(mOffscreenGraphics, (i + 1).ToString() + ".", cMainFont, cDataBrush, 20, y); 
					mOffscreenGraphics.DrawString(tt.Name, cMainFont, cDataBrush, 21, y);
					DrawStringRight(mOffscreenGraphics, tt.Played.ToString(), cMainFont, cDataBrush, 116, y); 

					if (mTableViewMode == TableViewMode.Goals)
					{
						DrawStringRight(mOffscreenGraphics, tt.For.ToString(), cMainFont, cDataBrush, 142, y); 
						mOffscreenGraphics.DrawString("- " + tt.Against.ToString(), cMainFont, cDataBrush, 145, y);
						DrawStringRight(mOffscreenGraphics, tt.Points.ToString(), cMainFont, cDataBrush, 191, y); 
						// The format "+0;-0;+0" puts a sign on every value, so a zero difference
						// shows as +0.
						DrawStringRight(mOffscreenGraphics, tt.GoalDiff.ToString("+0;-0;+0"), cMainFont, cDataBrush, 222, y); 
					} 
					else 
					{
						DrawStringRight(mOffscreenGraphics, tt.Won.ToString(), cMainFont, cDataBrush, 144, y); 
						DrawStringRight(mOffscreenGraphics, tt.Drawn.ToString(), cMainFont, cDataBrush, 169, y); 
						DrawStringRight(mOffscreenGraphics, tt.Lost.ToString(), cMainFont, cDataBrush, 194, y); 
						DrawStringRight(mOffscreenGraphics, tt.Points.ToString(), cMainFont, cDataBrush, 222, y); 
					}
					// IsTableLine is given the 1-based rank, and a separator is drawn just below
					// that row.
					if (league.IsTableLine(i + 1))
					{
						mOffscreenGraphics.DrawLine(cLabelPen, 2, y + cRowHeight + 1, 222, y + cRowHeight + 1);
					}

					y += cRowHeight;
				}
			}
			// The finished bitmap is copied in a single call, so the screen never shows a
			// half-drawn table.
			e.Graphics.DrawImage(mOffscreenBitmap, 0, 0);
		}

		public override void BuildGui() 
		{
			if (! mIsGuiBuilt)
			{
				// With a height of 200 the page holds (200 - 22) / 13 = 13 teams.
				mTeamsPerPage = (Height - cTopOffset) / cRowHeight;

				mComboBoxMatches = new System.Windows.Forms.ComboBox();
				mComboBoxMatches.Parent = this;
				mComboBoxMatches.Bounds = new System.Drawing.Rectangle(2, 1, 72, 20);
				mComboBoxMatches.Items.Add(Language.GetString("tablepage", "matchesall"));
				mComboBoxMatches.Items.Add(Language.GetString("tablepage", "matcheshome"));
				mComboBoxMatches.Items.Add(Language.GetString("tablepage", "matchesaway"));
				mComboBoxMatches.SelectedIndexChanged += new System.EventHandler(ComboBoxMatches_SelectedIndexChanged);

				mComboBoxRounds = new System.Windows.Forms.ComboBox();
				mComboBoxRounds.Parent = this;
				mComboBoxRounds.Bounds = new System.Drawing.Rectangle(78, 1, 72, 20);
				mComboBoxRounds.Items.Add(Language.GetString("tablepage", "roundsall"));
				mComboBoxRounds.Items.Add(Language.GetString("tablepage", "roundsfirst"));
				mComboBoxRounds.Items.Add(Language.GetString("tablepage", "roundslast"));
				mComboBoxRounds.SelectedIndexChanged += new System.EventHandler(ComboBoxRounds_SelectedIndexChanged);

				mNumericUpDownRounds = new System.Windows.Forms.NumericUpDown();
				mNumericUpDownRounds.Parent = this;
				mNumericUpDownRounds.Bounds = new System.Drawing.Rectangle(154, 1, 48, 20);
				mNumericUpDownRounds.Maximum = 99;
				mNumericUpDownRounds.Minimum = 1;
				mNumericUpDownRounds.Value = 5;
				mNumericUpDownRounds.ValueChanged += new System.EventHandler(NumericUpDownRounds_ValueChanged);

				mButtonTableView = new System.Windows.Forms.Button();
				mButtonTableView.Parent = this;
				mButtonTableView.Bounds = new System.Drawing.Rectangle(154, 1, 18, 20);
				mButtonTableView.Text = "=";
				mButtonTableView.Click += new System.EventHandler(ButtonTableView_Click);

				mVScrollBar = new System.Windows.Forms.VScrollBar();
				mVScrollBar.Parent = this;
				// The scroll bar sits to the right of the 222-pixel-wide table and spans the
				// height below the header.
				mVScrollBar.Bounds = new System.Drawing.Rectangle(226, cTopOffset + 1, 14, Height - (cTopOffset + 1));
				mVScrollBar.Minimum = 0;
				// Paging moves the view by one screen of teams.
				mVScrollBar.LargeChange = mTeamsPerPage;
				mVScrollBar.ValueChanged += new System.EventHandler(VScrollBar_ValueChanged);

				mIsGuiBuilt = true;
			}
		}

		/// <summary>
		/// This only drops the cache; a caller that needs the new data on screen must also
		/// invalidate the page.
		/// </summary>
		public void InvalidateData()
		{
			mTable = null;
		}

		public override void InitPage()
		{
			if (mIsGuiBuilt) 
			{
				League league = mAppState.CurrentLeague;				
				
				mTableViewMode = TableViewMode.Goals;
				mComboBoxMatches.SelectedIndex = 0;
				mComboBoxRounds.SelectedIndex = 0;
				mNumericUpDownRounds.Value = 5;
				mNumericUpDownRounds.Visible = false;
				// A WinForms scroll bar's highest reachable Value is Maximum - LargeChange + 1,
				// which here equals max(0, teams - page). With 20 teams and 13 per page, Maximum
				// is 19 and the top Value is 7, showing rows 7 to 19.
				mVScrollBar.Maximum = Math.Max(0, league.TeamCount - mTeamsPerPage) + mTeamsPerPage - 1;
				mVScrollBar.Value = 0;
			}
			// Runs even before the GUI is built, so the first paint always builds a fresh table.
			InvalidateData();
		}
	}
}
