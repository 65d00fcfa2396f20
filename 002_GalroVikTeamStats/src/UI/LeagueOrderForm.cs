/*
 * Lets the user reorder the league names held in the shared AppState. OnLoad copies the names into
 * a list box, and the Up and Down buttons swap the selected entry with its neighbour and keep it
 * selected. OnClosing then writes the list back into AppState.LeagueNames, position by position,
 * so nothing changes in AppState until the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GalroVik.TeamStats.Controls;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI {
	/// <summary>
	/// Form for changing the order of the leagues.
	/// </summary>
	public class LeagueOrderForm: Form {
		#region variables

		private ListBox mListBoxLeagues;
		private Button mButtonMoveUp;
		private Button mButtonMoveDown;
		private Button mButtonClose;

		private AppState mAppState;

		#endregion

		#region constructors
		public LeagueOrderForm(AppState appState)
		{
			mAppState = appState;

			// Required for Windows Form Designer support
			this.InitializeComponent();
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
			mListBoxLeagues = new ListBox();
			mButtonMoveUp = new Button();
			mButtonMoveDown = new Button();
			mButtonClose = new Button();
			#endregion

			#region Connect components to form
			mListBoxLeagues.Parent = this;
			mButtonMoveUp.Parent = this;
			mButtonMoveDown.Parent = this;
			mButtonClose.Parent = this;
			#endregion

			mListBoxLeagues.Bounds = new Rectangle(8, 16, 160, appBounds.Height - 64);

			mButtonMoveUp.Bounds= new Rectangle(174, 72, 60, 20);
			mButtonMoveUp.Font = MainForm.cButtonFont;
			mButtonMoveUp.Text = Language.GetString("leagueorderform", "up");
			mButtonMoveUp.Click+=new EventHandler(ButtonMoveUp_Click);

			mButtonMoveDown.Bounds= new Rectangle(174, 120, 60, 20);
			mButtonMoveDown.Font = MainForm.cButtonFont;
			mButtonMoveDown.Text = Language.GetString("leagueorderform", "down");
			mButtonMoveDown.Click+=new EventHandler(ButtonMoveDown_Click);

			mButtonClose.Bounds = new Rectangle(8, appBounds.Height - 36, 60, 20);
			mButtonClose.Font = MainForm.cButtonFont;
			mButtonClose.Text = Language.GetString("leagueorderform", "close");
			mButtonClose.DialogResult = DialogResult.OK;

			this.Text = Language.GetString("leagueorderform", "title");
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			FillLeagueListBox();
		}

		private void ButtonMoveUp_Click(object sender, EventArgs e) {
			int selIndex = mListBoxLeagues.SelectedIndex;

			// An index of 0 (already at the top) or -1 (nothing selected) fails this test, so the
			// click does nothing.
			if (selIndex > 0) {
				object tempObject = mListBoxLeagues.Items[selIndex];
				mListBoxLeagues.Items[selIndex] = mListBoxLeagues.Items[selIndex-1];
				mListBoxLeagues.Items[selIndex-1] = tempObject;
				// The selection follows the moved item, so repeated clicks keep moving the same
				// league.
				mListBoxLeagues.SelectedIndex = selIndex-1;
			}
		}

		private void ButtonMoveDown_Click(object sender, EventArgs e) {
			int selIndex = mListBoxLeagues.SelectedIndex;

			// Excludes -1 and the last index, since the last item has no lower neighbour to swap
			// with.
			if (selIndex > -1 && selIndex < mListBoxLeagues.Items.Count - 1) {
				object tempObject = mListBoxLeagues.Items[selIndex];
				mListBoxLeagues.Items[selIndex] = mListBoxLeagues.Items[selIndex+1];
				mListBoxLeagues.Items[selIndex+1] = tempObject;
				mListBoxLeagues.SelectedIndex = selIndex+1;
			}
		}

		protected override void OnClosing(CancelEventArgs e) {
			int i = 0;

			// The list box was filled from these same names, so entry i overwrites name i and only
			// the order can differ.
			foreach (string str  in mListBoxLeagues.Items) {
				mAppState.LeagueNames[i++] = str;
			}

			base.OnClosing (e);
		}

		private void FillLeagueListBox() {
			foreach (string str in mAppState.LeagueNames) {
				mListBoxLeagues.Items.Add(str);
			}
		}


		#endregion

	}
}
