/*
 * Draws summary statistics for the current league onto PageBase's off-screen bitmap, then copies
 * that bitmap to the screen shifted by the scroll bar. The figures are match results with
 * percentages, goal totals with averages, and up to five most frequent scores. OnPaint builds the
 * LeagueStats lazily from AppState.CurrentLeague and caches it in mStats. InitPage and
 * InvalidateData drop that cache so the next paint recomputes it. BuildGui adds a scroll bar only
 * when the page is shorter than the fixed drawing height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GalroVik.TeamStats.Controls;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI {
	public class LeaguePage : PageBase {
		#region constants
		/// <summary>
		/// Fixed bitmap height. With the row steps below, the label rows end at y=131 and the fifth
		/// frequent result starts at y=195, so everything drawn must stay within it.
		/// </summary>
		private const int cPageHeight = 212;
		/// <summary>
		/// Pixels per scroll step. A scroll value of 3 draws the bitmap at y=-60.
		/// </summary>
		private const int cScrollFactor = 20;
		#endregion

		#region variables
		private VScrollBar mVScrollBar;
		private LeagueStats mStats;
		#endregion

		#region constructors

		public LeaguePage(AppState appState) : base(appState) {
			this.Text = Language.GetString("leaguepage", "title");
		}
		#endregion

		#region methods

		private void VScrollBar_ValueChanged(object sender, EventArgs e) {
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e) {
			int labelX1 = Language.GetNumber("leaguepage", "x1");
			int labelX2 = Language.GetNumber("leaguepage", "x2");
			int labelX3 = Language.GetNumber("leaguepage", "x3");
			int resultX = Language.GetNumber("leaguepage", "x4");
			
			int rowY = 10;
			int rowYInc = 16;
			// Rows normally advance 16 pixels. The 19-pixel step leaves a gap between the groups:
			// matches, results, goals and frequent results.
			int blankRowYInc = 19;

			// Built once and reused on every repaint, including those caused by scrolling, until
			// InvalidateData clears it.
			if (mStats == null) {
				mStats = new LeagueStats(mAppState.CurrentLeague);
			}

			// create offscreen bitmap (if not already done) and
			// clear bitmap with white color
			CreateOffscreenBitmap(cPageHeight);

			mOffscreenGraphics.DrawString(Language.GetString("leaguepage", "matchesplayed"), cMainFont, cLabelBrush, labelX1, rowY);
			DrawStringRight(mOffscreenGraphics, mStats.Played.ToString(), cMainFont, cDataBrush, labelX2, rowY);
			rowY += blankRowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("leaguepage", "homewins"), cMainFont, cLabelBrush, labelX1, rowY);
			DrawStringRight(mOffscreenGraphics, mStats.HomeWins.ToString(), cMainFont, cDataBrush, labelX2, rowY);
			// The percent format multiplies by 100, so a value of 0.456 prints as (45.6%).
			DrawStringRight(mOffscreenGraphics, "(" + mStats.HomeWinPercent.ToString("##0.0%") + ")", cMainFont, cDataBrush, labelX3, rowY);
			rowY += rowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("leaguepage", "draws"), cMainFont, cLabelBrush, labelX1, rowY);
			DrawStringRight(mOffscreenGraphics, mStats.Draws.ToString(), cMainFont, cDataBrush, labelX2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + mStats.DrawPercent.ToString("##0.0%") + ")", cMainFont, cDataBrush, labelX3, rowY);
			rowY += rowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("leaguepage", "awaywins"), cMainFont, cLabelBrush, labelX1, rowY);
			DrawStringRight(mOffscreenGraphics, mStats.AwayWins.ToString(), cMainFont, cDataBrush, labelX2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + mStats.AwayWinPercent.ToString("##0.0%") + ")", cMainFont, cDataBrush, labelX3, rowY);
			rowY += blankRowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("leaguepage", "goals"), cMainFont, cLabelBrush, labelX1, rowY);
			DrawStringRight(mOffscreenGraphics, mStats.Goals.ToString(), cMainFont, cDataBrush, labelX2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + mStats.GoalAvg.ToString("#0.00") + ")", cMainFont, cDataBrush, labelX3, rowY);
			rowY += rowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("leaguepage", "homegoals"), cMainFont, cLabelBrush, labelX1, rowY);
			DrawStringRight(mOffscreenGraphics, mStats.HomeGoals.ToString(), cMainFont, cDataBrush, labelX2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + mStats.HomeGoalAvg.ToString("#0.00") + ")", cMainFont, cDataBrush, labelX3, rowY);
			rowY += rowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("leaguepage", "awaygoals"), cMainFont, cLabelBrush, labelX1, rowY);
			DrawStringRight(mOffscreenGraphics, mStats.AwayGoals.ToString(), cMainFont, cDataBrush, labelX2, rowY);
			DrawStringRight(mOffscreenGraphics, "(" + mStats.AwayGoalAvg.ToString("#0.00") + ")", cMainFont, cDataBrush, labelX3, rowY);
			rowY += blankRowYInc;

			mOffscreenGraphics.DrawString(Language.GetString("leaguepage", "frequentresult"), cMainFont, cLabelBrush, labelX1, rowY);
			Result result;
			string resultStr;
			// Ranks 0 to 4 are requested. A null result is skipped without advancing rowY, so the
			// drawn rows stay contiguous.
			for (int i = 0; i < 5; i++) {
				result = mStats.GetFrequentResult(i);
				if (result != null) {
					resultStr = string.Format("{0}-{1}  {2} {3}", 
						result.HomeGoals, result.AwayGoals, result.Count, Language.GetString("leaguepage", "times"));
					mOffscreenGraphics.DrawString(resultStr, cMainFont, cDataBrush, resultX, rowY);
					rowY+= rowYInc;
				}
			}
			#region draw offscreenbitmap
			int y;
			// When the page is tall enough, no scroll bar exists and the bitmap is drawn at the
			// top.
			if (mVScrollBar != null) {
				y = -(mVScrollBar.Value * cScrollFactor);
			} else {
				y = 0;
			}
			e.Graphics.DrawImage(mOffscreenBitmap, 0, y);
			#endregion
		}

		public override void BuildGui() {
			if (!mIsGuiBuilt) {
				#region create vscrollbar
				// With Maximum 10 and LargeChange Height/20, a 180-pixel page gets LargeChange 9.
				// That gives a reachable value of at most 2, an offset of 40 pixels, which covers
				// the 32 hidden pixels.
				if (cPageHeight > this.Height) {
					mVScrollBar = new VScrollBar();
					this.mVScrollBar.Parent = this;
					this.mVScrollBar.Bounds = new System.Drawing.Rectangle(232, 0, 8, this.Height);
					this.mVScrollBar.Minimum = 0;
					this.mVScrollBar.Maximum = 10;
					this.mVScrollBar.LargeChange = this.Height / cScrollFactor;
					// Each scroll change invalidates the page, so OnPaint redraws the whole bitmap
					// and copies it at the new offset.
					this.mVScrollBar.ValueChanged+=new EventHandler(VScrollBar_ValueChanged);
				}
				#endregion
				// Makes BuildGui idempotent, so a repeated call does not add a second scroll bar.
				mIsGuiBuilt = true;
			}
		}

		public void InvalidateData() {
			// Only drops the cache. Nothing is redrawn until the page is invalidated, as InitPage
			// does.
			mStats = null;
		}

		public override void InitPage() {
			InvalidateData();
			Invalidate();
		}


		#endregion

	}
}
