/*
 * Provides a dialog for editing each team's name and bonus points in the current league. On load
 * the list is filled with the league's teams in sorted order, and picking a team copies its values
 * into the text boxes. Save writes the values back to the selected Team, calls its Save and
 * refills the list, which also empties the boxes. The soft input panel is enabled at load only on
 * working areas at least 294 pixels tall, and it is disabled when the form closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.WindowsCE.Forms;

using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI
{
	public class TeamForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox mListBoxTeams;
		private System.Windows.Forms.Label mLabelName;
		private System.Windows.Forms.Label mLabelPoints;
		private System.Windows.Forms.TextBox mTextBoxTeamName;
		private System.Windows.Forms.TextBox mTextBoxPoints;
		private System.Windows.Forms.Button mButtonSave;
		private System.Windows.Forms.Button mButtonClose;
		private System.Windows.Forms.MainMenu mMainMenu1;

		private AppState mAppState;

		private InputPanel mSip;

		public TeamForm(AppState appState)
		{
			mAppState = appState;
			mSip = new InputPanel();
			InitializeComponent();
		}

		/// <summary>
		/// Layout is tied to the screen's working height, at least 244, so the list grows on taller
		/// screens while the edit controls keep fixed offsets from the bottom.
		/// </summary>
		private void InitializeComponent()
		{
			int y; 
			y = System.Math.Max(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height, 240 + 4);

			Graphics g = this.CreateGraphics();

			this.mListBoxTeams = new System.Windows.Forms.ListBox();
			this.mLabelName = new System.Windows.Forms.Label();
			this.mLabelPoints = new System.Windows.Forms.Label();
			this.mTextBoxTeamName = new System.Windows.Forms.TextBox();
			this.mTextBoxPoints = new System.Windows.Forms.TextBox();
			this.mButtonSave = new System.Windows.Forms.Button();
			this.mButtonClose = new System.Windows.Forms.Button();
			this.mMainMenu1 = new System.Windows.Forms.MainMenu();

			// mListBoxTeams
			mListBoxTeams.Parent = this;
			mListBoxTeams.Bounds = new System.Drawing.Rectangle(8, 4, 224, y - (4 + 180 + 4));
			mListBoxTeams.SelectedIndexChanged += new System.EventHandler(this.ListBoxTeams_SelectedIndexChanged);

			// mLabelName
			mLabelName.Parent = this;
			mLabelName.Text = Language.GetString("teamform", "name");
			int w = (int) g.MeasureString(mLabelName.Text, mLabelName.Font).Width + 2;
			mLabelName.Bounds = new System.Drawing.Rectangle(8, y - 178, w, 16);

			// mTextBoxTeamName
			mTextBoxTeamName.Parent = this;
			mTextBoxTeamName.Bounds = new System.Drawing.Rectangle(mLabelName.Right + 2, y - 181, 98, 20);
			mTextBoxTeamName.MaxLength = 10;
			mTextBoxTeamName.Text = "";
				
			// mLabelPoints
			mLabelPoints.Parent = this;
			mLabelPoints.Text = Language.GetString("teamform", "points");
			w = (int) g.MeasureString(mLabelPoints.Text, mLabelPoints.Font).Width + 2;
			mLabelPoints.Bounds = new System.Drawing.Rectangle(8, y - 153, w, 16);

			// mTextBoxPoints
			mTextBoxPoints.Parent = this;
			mTextBoxPoints.Bounds = new System.Drawing.Rectangle(mLabelPoints.Right + 2, y - 156, 40, 20);
			mTextBoxPoints.MaxLength = 3;
			mTextBoxPoints.Text = "";
			mTextBoxPoints.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxPoints_KeyPress);

			// mButtonSave
			mButtonSave.Parent = this;
			mButtonSave.Bounds = new System.Drawing.Rectangle(174, y - 169, 60, 20);
			mButtonSave.Font = MainForm.cButtonFont;
			mButtonSave.Text = Language.GetString("teamform", "save");
			mButtonSave.Click += new System.EventHandler(this.ButtonSave_Click);

			// mButtonClose
			mButtonClose.Parent = this;
			mButtonClose.Bounds = new System.Drawing.Rectangle(8, y - 130, 60, 20);
			mButtonClose.Font = MainForm.cButtonFont;
			mButtonClose.Text = Language.GetString("teamform", "close");
			mButtonClose.DialogResult = System.Windows.Forms.DialogResult.OK;

			// TeamForm
			this.ClientSize = new System.Drawing.Size(240, y - 102);
			this.Menu = this.mMainMenu1;
			this.Text = Language.GetString("teamform", "title");
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TeamForm_Closing);
			this.Load += new System.EventHandler(this.TeamForm_Load);
	
			g.Dispose();
		}

		private void TeamForm_Load(object sender, System.EventArgs e)
		{
			if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height >= 294)
			{
				mSip.Enabled = true;
			}
			FillTeamListBox();
		}

		private void TeamForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			mSip.Enabled = false;
		}

		private void ListBoxTeams_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mListBoxTeams.SelectedIndex > -1)
			{
				Team t = (Team) mListBoxTeams.SelectedItem;
				mTextBoxTeamName.Text = t.Name;
				mTextBoxPoints.Text = t.BonusPoints.ToString();
			}
		}

		private void ButtonSave_Click(object sender, System.EventArgs e)
		{
			if (mListBoxTeams.SelectedIndex > -1)
			{
				if (mTextBoxTeamName.Text.Trim().Length > 0)
				{
					Team t = (Team) mListBoxTeams.SelectedItem;
					// The name is stored trimmed, matching the non-empty check above it.
					t.Name = mTextBoxTeamName.Text.Trim();
					t.BonusPoints = Utils.StringToInt32(mTextBoxPoints.Text, 0);
					t.Save();
					FillTeamListBox();
				} 
				else 
				{
					MessageBox.Show(Language.GetString("teamform", "teamnameempty"), "Guru Meditation");
					mTextBoxTeamName.Focus();
				}
			}
		}

		private void TextBoxPoints_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			char key = e.KeyChar;

			// Only digits, backspace (8) and the minus sign (45) are let through, so a negative
			// bonus can be typed.
			if (!char.IsDigit(key) && key != (char) 8 && key != (char) 45)
			{
				e.Handled = true;
			}
		}

		private void FillTeamListBox()
		{
			League league = mAppState.CurrentLeague;

			ArrayList teams = league.GetTeams();
			// ArrayList.Sort orders the teams by Team's own comparison.
			teams.Sort();

			mListBoxTeams.Items.Clear();
			foreach (Team t in teams)
			{
				mListBoxTeams.Items.Add(t);
			}
			// Refilling leaves no team selected, so the edit boxes are emptied to match.
			mTextBoxTeamName.Text = "";
			mTextBoxPoints.Text = "";
		}
	}
}
