/*
 * Shows the matches of one round of the current league and lets the user switch rounds and, in
 * edit mode, change match dates and results. Data is loaded lazily. Anything that changes the
 * round or the match order calls InvalidateData and Invalidate, and the next OnPaint reloads
 * mMatchList and calls UpdateControls to fill and place the controls. Edit row i always stands for
 * mMatchList[i + mScrollPos], so every action that changes the round, the scroll position or the
 * mode first calls SaveChangedResults to write typed results back. Rows are drawn into the base
 * class's offscreen bitmap, which is then copied to the screen.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using GalroVik.TeamStats.Controls;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.Util;
using Microsoft.WindowsCE.Forms;
using GalroVik.TeamStats.UI;
using DateTimePicker = GalroVik.TeamStats.Controls.DateTimePicker;

namespace GalroVik.TeamStats.UI
{
	public class MatchPage : PageBase
	{
		/// <summary>
		/// Rows start 18 pixels down, below the round label and buttons, and each row is 17 pixels
		/// high.
		/// </summary>
		private const int cTopOffset = 18;
		private const int cRowHeight = 17;

		private Label mLabelRound;
		private Button mButtonRoundPrev;
		private Button mButtonRoundNext;
		private CheckBox mCheckBoxEdit;
		private DateTimePicker[] mDateTimePickerMatchDate;
		private TextBox[] mTextBoxHomeGoals;
		private TextBox[] mTextBoxAwayGoals;
		private VScrollBar mVScrollBar;

		private InputPanel mSip;

		/// <summary>
		/// The number of rows that fit in view. The edit count is two fewer and also sets how many
		/// edit controls are built.
		/// </summary>
		private int mMatchesPerPage;
		private int mMatchesPerPageEdit;
		private int mRound;
		/// <summary>
		/// Matches of mRound. It is null until the next paint reloads it after InvalidateData.
		/// </summary>
		private ArrayList mMatchList;

		private bool mIsEditMode = false;
		private bool mIsEditGuiBuilt = false;
		/// <summary>
		/// Set by DropDown, so that CloseUp acts only after the picker was actually opened.
		/// </summary>
		private bool mIsDatePickerOpen = false;
		/// <summary>
		/// Index of the first shown match. It follows the scroll bar value through
		/// VScrollBar_ValueChanged.
		/// </summary>
		private int mScrollPos = 0;

		public MatchPage(AppState appState) : base(appState)
		{
			this.Text = Language.GetString("matchpage","title");
		}

		private void DateTimePickerMatchDate_DropDown(object sender, EventArgs e)
		{
			mIsDatePickerOpen = true;
		}

		private void DateTimePickerMatchDate_CloseUp(object sender, EventArgs e)
		{
			if (mIsDatePickerOpen)
			{
				DateTimePicker dtp = (DateTimePicker)sender;
				// The picker's Name holds its row index as text, set in BuildEditGui, and adding
				// the scroll position gives the match.
				int index = Convert.ToInt32(dtp.Name);
				Match match = (Match)mMatchList[index + mScrollPos];
				if (match.Date != dtp.Value)
				{
					// Typed results are saved before the reload below refills the boxes.
					this.SaveChangedResults();
					match.Date = dtp.Value;
					match.Save();
					League league = this.mAppState.CurrentLeague;
					// The new date can change the order of matches. The league resorts them, and
					// InvalidateData makes the next paint reload the round in that order.
					league.SortMatches();
					this.InvalidateData();
					this.Invalidate();
				}
				mIsDatePickerOpen = false;
			}
		}

		private void ButtonRoundNext_Click(object sender, EventArgs e)
		{
			League league = this.mAppState.CurrentLeague;
			// Rounds are numbered from 1 to RoundCount. Next stops at the last round and previous
			// stops at 1.
			if (mRound < league.RoundCount)
			{
				this.SaveChangedResults();
				mRound = mRound + 1;
				this.InvalidateData();
				this.Invalidate();
			}
		}

		private void ButtonRoundPrev_Click(object sender, EventArgs e)
		{
			if (mRound > 1)
			{
				this.SaveChangedResults();
				mRound = mRound - 1;
				this.InvalidateData();
				this.Invalidate();
			}
		}

		private void VScrollBar_ValueChanged(object sender, EventArgs e)
		{
			// Saving must come before mScrollPos moves, or the boxes' values would be written to
			// the matches at the new position.
			this.SaveChangedResults();
			mScrollPos = mVScrollBar.Value;
			UpdateControls();
			Invalidate();
		}

		private void CheckBoxEdit_Click(object sender, EventArgs e)
		{
			if (!mIsEditMode)
			{
				mSip.Enabled = true;
				// The bar is 33 pixels shorter while the input panel is enabled, and leaving edit
				// mode restores its full height.
				mVScrollBar.Height = this.Height - cTopOffset - 33;
				this.BuildEditGui();
			}
			else
			{
				this.SaveChangedResults();
				mSip.Enabled = false;
				mVScrollBar.Height = this.Height - cTopOffset;
			}
			// The flag is flipped only after the branch, so the SaveChangedResults call above
			// still sees edit mode and writes the boxes.
			mIsEditMode = !mIsEditMode;
			this.UpdateControls();
			this.Invalidate();
		}

		private void TextBoxGoals_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only digits and backspace (char 8) reach the box. Every other key is swallowed.
			if (!Char.IsDigit(e.KeyChar) && e.KeyChar != 8)
			{
				e.Handled = true;
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged (e);
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			int row = cTopOffset;
	
			if (this.mMatchList == null)
			{
				this.LoadData();
			}

			CreateOffscreenBitmap();

			int matchesPerPage = (mIsEditMode ? mMatchesPerPageEdit : mMatchesPerPage);
			// Math.Min stops the rows at the match count when the round has fewer matches than fit
			// on the page.
			for (int i = 0; i < Math.Min(matchesPerPage, mMatchList.Count); i++)
			{
				Match match = (Match)mMatchList[i + mScrollPos];
				mOffscreenGraphics.DrawString(match.HomeTeamName,cMainFont,cDataBrush,52,row);
				mOffscreenGraphics.DrawString(match.AwayTeamName,cMainFont,cDataBrush,122,row);
				
				// In edit mode the date and goal columns are covered by the pickers and text
				// boxes, so only team names are painted.
				if (!mIsEditMode)
				{
					// For example, a match on 5 March is shown as 5/3.
					mOffscreenGraphics.DrawString(String.Format("{0}/{1}",match.Date.Day,match.Date.Month), cMainFont,cDataBrush,8,row);
					// Home goals and " -" are right-aligned to end at x 217, and away goals start
					// at x 221.
					DrawStringRight(mOffscreenGraphics,match.HomeGoalsString + " -", cMainFont, cDataBrush,217, row);
					mOffscreenGraphics.DrawString(match.AwayGoalsString,cMainFont,cDataBrush,221,row);
				}
				row += cRowHeight;
			}

			e.Graphics.DrawImage(mOffscreenBitmap,0,0);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			// A tap counts when it lands within 30 pixels either side of the horizontal centre and
			// at y 2 to 16, which is the round label's row.
			if ((e.X > (this.ClientSize.Width / 2) - 30) 
				&& (e.X < (this.ClientSize.Width / 2) + 30) 
				&& (e.Y > 1) 
				&& (e.Y < cRowHeight))
			{
				SelectRoundForm srf = new SelectRoundForm(mAppState.CurrentLeague.RoundCount);
				srf.ShowDialog();
				// A SelectedRound above -1 means the user picked a round.
				if (srf.SelectedRound > -1)
				{
					SaveChangedResults();
					mRound = srf.SelectedRound;
					InvalidateData();
					Invalidate();
				}
				srf.Dispose();
			}
		}

		/// <summary>
		/// A tap on the round label is handed to the page, as on the device, where a label takes
		/// no taps.
		/// </summary>
		private void LabelRound_MouseUp(object sender, MouseEventArgs e)
		{
			// The label's position is added to the coordinates, so OnMouseUp sees page coordinates
			// and its hit test matches the tap.
			OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + mLabelRound.Left, e.Y + mLabelRound.Top, e.Delta));
		}

		public override void BuildGui()
		{
			if (!mIsGuiBuilt)
			{
				// A height of 200 gives (200-18)/17 = 10 rows, and 8 rows in edit mode.
				mMatchesPerPage = (this.Height - cTopOffset) / cRowHeight;
				mMatchesPerPageEdit = mMatchesPerPage - 2;
				
				mSip = new InputPanel();

				mLabelRound = new Label();
				mLabelRound.Parent = this;
				mLabelRound.Bounds = new Rectangle(90,1,60,16);
				mLabelRound.Font = new Font("Tahoma",9,FontStyle.Underline);
				mLabelRound.MouseUp += new MouseEventHandler(LabelRound_MouseUp);
				
				Font font = new Font("Bookdings",12,FontStyle.Regular);
				// Comparing the name detects whether the Bookdings family was available. If not,
				// the code uses Tahoma with the plain "<" and ">" characters.
				bool bookdingsFound = (font.Name == "Bookdings");
				if (!bookdingsFound)
				{
					font = new Font("Tahoma",10,FontStyle.Regular);
				}

				mButtonRoundPrev = new Button();
				mButtonRoundPrev.Parent = this;
				mButtonRoundPrev.Bounds = new Rectangle(66,2,15,15);
				mButtonRoundPrev.Font = font;
				mButtonRoundPrev.Text = bookdingsFound ? "3" : "<";
				mButtonRoundPrev.Click += new EventHandler(ButtonRoundPrev_Click);

				mButtonRoundNext = new Button();
				mButtonRoundNext.Parent = this;
				mButtonRoundNext.Bounds = new Rectangle(150,2,15,15);
				mButtonRoundNext.Font = font;
				mButtonRoundNext.Text = bookdingsFound ? "4" : ">";
				mButtonRoundNext.Click += new EventHandler(ButtonRoundNext_Click);

				mCheckBoxEdit = new CheckBox();
				mCheckBoxEdit.Parent = this;
				mCheckBoxEdit.Text = Language.GetString("matchpage","edit");
				Graphics gr = this.Parent.Parent.CreateGraphics();
				// The width is the measured text plus 24 pixels, and the box is right-aligned on
				// the top row.
				int width = (int)gr.MeasureString(mCheckBoxEdit.Text, mCheckBoxEdit.Font).Width + 24;
				mCheckBoxEdit.Bounds = new Rectangle(ClientSize.Width - width,2, width,15);
				gr.Dispose();
				mCheckBoxEdit.Click += new EventHandler(CheckBoxEdit_Click);

				mVScrollBar = new VScrollBar();
				mVScrollBar.Visible = false;
				mVScrollBar.Parent = this;
				// The bar sits at x 232, right of the goal columns, and stays hidden until
				// UpdateControls finds more matches than rows.
				mVScrollBar.Bounds = new Rectangle(232,cTopOffset,8,this.Height - cTopOffset);
				mVScrollBar.Minimum = 0;
				mVScrollBar.ValueChanged += new EventHandler(VScrollBar_ValueChanged);

				mIsGuiBuilt = true;
				// InitPage runs after mIsGuiBuilt is set, so it also leaves edit mode and picks
				// the last played round.
				InitPage();
			}
		}

		private void BuildEditGui()
		{
			if (!mIsEditGuiBuilt)
			{
				// The edit controls are created once, one set per edit row. UpdateControls then
				// shows, hides and fills them on each reload or scroll.
				mDateTimePickerMatchDate = new DateTimePicker[mMatchesPerPageEdit];
				mTextBoxHomeGoals = new TextBox[mMatchesPerPageEdit];
				mTextBoxAwayGoals = new TextBox[mMatchesPerPageEdit];

				KeyPressEventHandler keyPress = new KeyPressEventHandler(TextBoxGoals_KeyPress);
				EventHandler dropDown = new EventHandler(DateTimePickerMatchDate_DropDown);
				EventHandler closeUp = new EventHandler(DateTimePickerMatchDate_CloseUp);

				for (int i = 0; i < mMatchesPerPageEdit; i++)
				{
					int row = cTopOffset + i * cRowHeight;

					mDateTimePickerMatchDate[i] = new DateTimePicker();
					mDateTimePickerMatchDate[i].Parent = this;
					mDateTimePickerMatchDate[i].Bounds = new Rectangle(1,row,49,16);
					mDateTimePickerMatchDate[i].DropDown += dropDown;
					mDateTimePickerMatchDate[i].CloseUp += closeUp;
					mDateTimePickerMatchDate[i].Name = i.ToString();

					mTextBoxHomeGoals[i] = new TextBox();
					mTextBoxHomeGoals[i].Parent = this;
					mTextBoxHomeGoals[i].Bounds = new Rectangle(192,row,20,16);
					// Two characters of digits limit a result to 0 to 99.
					mTextBoxHomeGoals[i].MaxLength = 2;
					mTextBoxHomeGoals[i].KeyPress += keyPress;

					mTextBoxAwayGoals[i] = new TextBox();
					mTextBoxAwayGoals[i].Parent = this;
					mTextBoxAwayGoals[i].Bounds = new Rectangle(212,row,20,16);
					mTextBoxAwayGoals[i].MaxLength = 2;
					mTextBoxAwayGoals[i].KeyPress += keyPress;
				}
				mIsEditGuiBuilt = true;
			}
		}

		public void InvalidateData()
		{
			mMatchList = null;
		}

		public override void InitPage()
		{
			if (mIsGuiBuilt)
			{
				mIsEditMode = false;
				mCheckBoxEdit.Checked = false;

				mRound = this.mAppState.CurrentLeague.GetLastPlayedRound();
			}
			InvalidateData();
			Invalidate();
		}


		private void LoadData()
		{
			mMatchList = this.mAppState.CurrentLeague.GetMatchesForRound(mRound);
			UpdateControls();
		}


		private void UpdateControls()
		{
			int matchesPerPage = (mIsEditMode ? mMatchesPerPageEdit : mMatchesPerPage);
			// If the scroll position lies past the last full page of the current list, the bar is
			// reset. When the value actually changes, VScrollBar_ValueChanged moves mScrollPos
			// back to 0.
			if (mScrollPos > (mMatchList.Count - matchesPerPage))
			{
				mVScrollBar.Value = 0;
			}

			if (mIsEditGuiBuilt)
			{
				for (int i = 0; i < mMatchesPerPageEdit; i++)
				{
					// Rows beyond the match count stay hidden, and outside edit mode every row is
					// hidden.
					bool isVisible = mIsEditMode && (i < mMatchList.Count);
					mDateTimePickerMatchDate[i].Visible = isVisible;
					mTextBoxHomeGoals[i].Visible = isVisible;
					mTextBoxAwayGoals[i].Visible = isVisible;
					
					if (isVisible)
					{
						Match m = (Match)mMatchList[i + mScrollPos];
						mDateTimePickerMatchDate[i].Value = m.Date;
						mTextBoxHomeGoals[i].Text = m.HomeGoalsString;
						mTextBoxAwayGoals[i].Text = m.AwayGoalsString;
					}
				}
			}

			mVScrollBar.Visible = mMatchList.Count > matchesPerPage;
			if (mVScrollBar.Visible)
			{
				mVScrollBar.LargeChange = matchesPerPage;
				// With LargeChange equal to the page size, the highest reachable value is Maximum
				// - LargeChange + 1. For example, 12 matches and 10 rows give Maximum 2 + 9 = 11,
				// so the highest value is 2 and the last page shows matches 2 to 11.
				mVScrollBar.Maximum = Math.Max(0, (mMatchList.Count - matchesPerPage)) + (matchesPerPage - 1);
			}
			mLabelRound.Text = Language.GetString("matchpage","round") + " " + mRound;
			Graphics gr = this.Parent.Parent.CreateGraphics();
			mLabelRound.Width = (int)gr.MeasureString(mLabelRound.Text, mLabelRound.Font).Width + 2;
			gr.Dispose();
			// The round label is centred, and the two round buttons sit 6 pixels to either side of
			// it.
			mLabelRound.Left = (this.ClientSize.Width - mLabelRound.Width) / 2;
			mButtonRoundPrev.Left = mLabelRound.Left - mButtonRoundPrev.Width - 6;
			mButtonRoundNext.Left = mLabelRound.Right + 6;
		}
		

		public void SaveChangedResults()
		{
			if (mIsEditMode)
			{
				for (int i = 0; i < Math.Min(mMatchesPerPageEdit, mMatchList.Count); i++)
				{
					Match match = (Match)mMatchList[i + mScrollPos];
					// Only rows where either box was modified are written, and such a match is
					// saved whichever branch ran.
					if (mTextBoxHomeGoals[i].Modified || mTextBoxAwayGoals[i].Modified)
					{
						try
						{
							// If either box does not hold a number, for example when it is empty,
							// the FormatException marks the match as not played instead of setting
							// a result.
							int homeGoals = int.Parse(mTextBoxHomeGoals[i].Text);
							int awayGoals = int.Parse(mTextBoxAwayGoals[i].Text);
							match.SetResult(homeGoals,awayGoals);
						}
						catch (FormatException)
						{
							match.SetNotPlayed();
						}
						match.Save();
					}
				}
			}
		}
	}
}
