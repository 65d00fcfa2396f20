/*
 * Shows a dialog for creating a new league or editing the current one, then checks the input and
 * writes it to the league's store. The constructor stores the mode and shared app state, and
 * InitializeComponent lays out the controls. LeagueForm_Load fills them with either defaults or
 * the current league's values. When the dialog closes with OK, LeagueForm_Closing calls
 * ValidateAndSave, which can keep the dialog open. On success, SelectedLeagueName and
 * SelectedSeason expose what was saved. The four table-line combos are rebuilt from a team count
 * and their selections are packed into a bitmask.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI
{
	public class LeagueForm : Form
	{
		private MainMenu mMainMenu1;

		private Label mLabelLeagueName;
		private TextBox mTextBoxLeagueName;
		private Label mLabelSeason;
		private NumericUpDown mNumericUpDownSeason;
		private CheckBox mCheckBoxIsSplit;
		private Label mLabelTeamCount;
		private TextBox mTextBoxTeamCount;
		private Label mLabelWinPoints;
		private TextBox mTextBoxWinPoints;
		private Label mLabelDrawPoints;
		private TextBox mTextBoxDrawPoints;
		private Label mLabelLossPoints;
		private TextBox mTextBoxLossPoints;
		private Label mLabelTableSort;
		private ComboBox mComboBoxTableSort;
		private Label mLabelTableLines;
		private ComboBox mComboBoxLine1;
		private ComboBox mComboBoxLine3;
		private ComboBox mComboBoxLine2;
		private ComboBox mComboBoxLine4;
		private Button mButtonOK;
		private Button mButtonCancel;

		/// <summary>
		/// Chooses between the New and Edit paths in both LeagueForm_Load and ValidateAndSave.
		/// </summary>
		private LeagueFormMode mMode;
		/// <summary>
		/// Shared state: in Edit mode it supplies CurrentLeague, and its CurrentFilename is updated
		/// after a rename.
		/// </summary>
		private AppState mAppState;
		/// <summary>
		/// The input panel is enabled during Load only on tall enough screens, and disabled again
		/// once a close is allowed to proceed.
		/// </summary>
		private InputPanel mSip;
		/// <summary>
		/// Both selection fields stay unset unless ValidateAndSave succeeds, so a cancelled dialog
		/// leaves them null.
		/// </summary>
		private string mSelectedLeagueName;
		private string mSelectedSeason;

		/// <summary>
		/// The mode and state must be stored before Load runs, because Load reads them to decide
		/// which values to show.
		/// </summary>
		public LeagueForm (LeagueFormMode mode, AppState appState)
		{
			this.mMode = mode;
			this.mAppState = appState;
			this.mSip = new InputPanel ();
			InitializeComponent ();
		}

		/// <summary>
		/// Builds the controls in code, measuring each label's text so the control next to it
		/// starts 2 pixels past the label's right edge. The Graphics object exists only for these
		/// measurements and is disposed at the end.
		/// </summary>
		private void InitializeComponent ()
		{
			Graphics g = this.CreateGraphics ();

			this.mMainMenu1 = new System.Windows.Forms.MainMenu ();
			this.mLabelLeagueName = new System.Windows.Forms.Label ();
			this.mTextBoxLeagueName = new System.Windows.Forms.TextBox ();
			this.mLabelSeason = new System.Windows.Forms.Label ();
			this.mNumericUpDownSeason = new System.Windows.Forms.NumericUpDown ();
			this.mCheckBoxIsSplit = new System.Windows.Forms.CheckBox ();
			this.mLabelTeamCount = new System.Windows.Forms.Label ();
			this.mTextBoxTeamCount = new System.Windows.Forms.TextBox ();
			this.mLabelWinPoints = new System.Windows.Forms.Label ();
			this.mTextBoxWinPoints = new System.Windows.Forms.TextBox ();
			this.mTextBoxDrawPoints = new System.Windows.Forms.TextBox ();
			this.mLabelDrawPoints = new System.Windows.Forms.Label ();
			this.mTextBoxLossPoints = new System.Windows.Forms.TextBox ();
			this.mLabelLossPoints = new System.Windows.Forms.Label ();
			this.mLabelTableLines = new System.Windows.Forms.Label ();
			this.mComboBoxTableSort = new System.Windows.Forms.ComboBox ();
			this.mLabelTableSort = new System.Windows.Forms.Label ();
			this.mComboBoxLine1 = new System.Windows.Forms.ComboBox ();
			this.mComboBoxLine3 = new System.Windows.Forms.ComboBox ();
			this.mComboBoxLine2 = new System.Windows.Forms.ComboBox ();
			this.mComboBoxLine4 = new System.Windows.Forms.ComboBox ();
			this.mButtonOK = new System.Windows.Forms.Button ();
			this.mButtonCancel = new System.Windows.Forms.Button ();
			// 
			// mLabelLeagueName
			// 
			this.mLabelLeagueName.Parent = this;
			this.mLabelLeagueName.Text = Language.GetString ("leagueform", "leaguename");
			// The measured width is padded by 2 pixels so the text is not clipped. The same
			// pattern is repeated for every label below.
			int textWidth = (int) g.MeasureString (this.mLabelLeagueName.Text, this.mLabelLeagueName.Font).Width + 2;
			this.mLabelLeagueName.Bounds = new Rectangle (2, 4, textWidth, 16);
			// 
			// mTextBoxLeagueName
			// 
			this.mTextBoxLeagueName.Parent = this;
			// Stretches the name box from just after its label to 4 pixels short of the client
			// area's right edge. The combo for table sorting uses the same sizing.
			this.mTextBoxLeagueName.Bounds = new Rectangle (this.mLabelLeagueName.Right + 2, 1, this.ClientSize.Width - 4 - (mLabelLeagueName.Right + 2), 20);
			this.mTextBoxLeagueName.MaxLength = 16;
			this.mTextBoxLeagueName.Text = "";
			// 
			// mLabelSeason
			// 
			this.mLabelSeason.Parent = this;
			this.mLabelSeason.Text = Language.GetString ("leagueform", "season");
			textWidth = (int) g.MeasureString (this.mLabelSeason.Text, this.mLabelSeason.Font).Width + 2;
			this.mLabelSeason.Bounds = new Rectangle (2, 28, textWidth, 16);
			// 
			// mNumericUpDownSeason
			// 
			this.mNumericUpDownSeason.Parent = this;
			// The season can only be changed with the arrows because the control is read-only, and
			// it stays within 1000 to 9999.
			this.mNumericUpDownSeason.Bounds = new Rectangle (this.mLabelSeason.Right + 2, 25, 69, 20);
			this.mNumericUpDownSeason.Maximum = 9999;
			this.mNumericUpDownSeason.Minimum = 1000;
			this.mNumericUpDownSeason.ReadOnly = true;
			this.mNumericUpDownSeason.Value = 1000;
			// 
			// mCheckBoxIsSplit
			// 
			this.mCheckBoxIsSplit.Parent = this;
			this.mCheckBoxIsSplit.Bounds = new Rectangle (4, 49, 230, 16);
			this.mCheckBoxIsSplit.Text = Language.GetString ("leagueform", "split");
			// 
			// mLabelTeamCount
			// 
			this.mLabelTeamCount.Parent = this;
			this.mLabelTeamCount.Text = Language.GetString ("leagueform", "numberofteams");
			textWidth = (int) g.MeasureString (this.mLabelTeamCount.Text, this.mLabelTeamCount.Font).Width + 2;
			this.mLabelTeamCount.Bounds = new Rectangle (2, 69, textWidth, 14);
			// 
			// mTextBoxTeamCount
			// 
			this.mTextBoxTeamCount.Parent = this;
			// Two characters and digit-only keys limit the count to 0 to 99. ValidateAndSave then
			// narrows it to 2 to 32. Each change of the text rebuilds the table-line combos.
			this.mTextBoxTeamCount.Bounds = new Rectangle (this.mLabelTeamCount.Right + 2, 66, 24, 20);
			this.mTextBoxTeamCount.MaxLength = 2;
			this.mTextBoxTeamCount.Text = "";
			this.mTextBoxTeamCount.KeyPress += new KeyPressEventHandler (this.TextBoxNumeric_KeyPress);
			this.mTextBoxTeamCount.TextChanged += new EventHandler (this.TextBoxTeamCount_TextChanged);
			// 
			// mLabelWinPoints
			// 
			this.mLabelWinPoints.Parent = this;
			this.mLabelWinPoints.Text = Language.GetString ("leagueform", "pointswin");
			textWidth = (int) g.MeasureString (this.mLabelWinPoints.Text, this.mLabelWinPoints.Font).Width + 2;
			this.mLabelWinPoints.Bounds = new Rectangle (2, 92, textWidth, 16);
			// 
			// mTextBoxWinPoints
			// 
			this.mTextBoxWinPoints.Parent = this;
			this.mTextBoxWinPoints.Bounds = new Rectangle (this.mLabelWinPoints.Right + 2, 89, 24, 20);
			this.mTextBoxWinPoints.MaxLength = 2;
			this.mTextBoxWinPoints.Text = "";
			this.mTextBoxWinPoints.KeyPress += new KeyPressEventHandler (this.TextBoxNumeric_KeyPress);
			// 
			// mLabelDrawPoints
			// 
			this.mLabelDrawPoints.Parent = this;
			this.mLabelDrawPoints.Text = Language.GetString ("leagueform", "pointsdraw");
			textWidth = (int) g.MeasureString (this.mLabelDrawPoints.Text, this.mLabelDrawPoints.Font).Width + 2;
			this.mLabelDrawPoints.Bounds = new Rectangle (this.mTextBoxWinPoints.Right + 2, 92, textWidth, 16);
			// 
			// mTextBoxDrawPoints
			// 
			this.mTextBoxDrawPoints.Parent = this;
			this.mTextBoxDrawPoints.Bounds = new Rectangle (this.mLabelDrawPoints.Right + 2, 89, 24, 20);
			this.mTextBoxDrawPoints.MaxLength = 2;
			this.mTextBoxDrawPoints.Text = "";
			this.mTextBoxDrawPoints.KeyPress += new KeyPressEventHandler (this.TextBoxNumeric_KeyPress);
			// 
			// mLabelLossPoints
			// 
			this.mLabelLossPoints.Parent = this;
			this.mLabelLossPoints.Text = Language.GetString ("leagueform", "pointsloss");
			textWidth = (int) g.MeasureString (this.mLabelLossPoints.Text, this.mLabelLossPoints.Font).Width + 2;
			this.mLabelLossPoints.Bounds = new Rectangle (this.mTextBoxDrawPoints.Right + 2, 92, textWidth, 16);
			// 
			// mTextBoxLossPoints
			// 
			this.mTextBoxLossPoints.Parent = this;
			this.mTextBoxLossPoints.Bounds = new Rectangle (this.mLabelLossPoints.Right + 2, 89, 24, 20);
			this.mTextBoxLossPoints.MaxLength = 2;
			this.mTextBoxLossPoints.Text = "";
			this.mTextBoxLossPoints.KeyPress += new KeyPressEventHandler (this.TextBoxNumeric_KeyPress);
			// 
			// mLabelTableSort
			// 
			this.mLabelTableSort.Parent = this;
			this.mLabelTableSort.Text = Language.GetString ("leagueform", "sorttable");
			textWidth = (int) g.MeasureString (this.mLabelTableSort.Text, this.mLabelTableSort.Font).Width + 2;
			this.mLabelTableSort.Bounds = new Rectangle (2, 117, textWidth, 15);
			// 
			// mComboBoxTableSort
			// 
			this.mComboBoxTableSort.Parent = this;
			this.mComboBoxTableSort.Bounds = new Rectangle (this.mLabelTableSort.Right + 2, 114, this.ClientSize.Width - 4 - (mLabelTableSort.Right + 2), 21);
			// The order of these entries matters: ValidateAndSave casts the selected index
			// straight to TableSortMethod, and Load does the reverse, so index 0 is the first
			// method.
			this.mComboBoxTableSort.Items.Add (Language.GetString ("leagueform", "goaldiffgoals"));
			this.mComboBoxTableSort.Items.Add (Language.GetString ("leagueform", "goaldiffwins"));
			this.mComboBoxTableSort.Items.Add (Language.GetString ("leagueform", "winsgoaldiff"));
			this.mComboBoxTableSort.Items.Add (Language.GetString ("leagueform", "winsgoals"));
			this.mComboBoxTableSort.Items.Add (Language.GetString ("leagueform", "goalsgoaldiff"));
			this.mComboBoxTableSort.Items.Add (Language.GetString ("leagueform", "goalswins"));
			// 
			// mLabelTableLines
			// 
			this.mLabelTableLines.Parent = this;
			this.mLabelTableLines.Text = Language.GetString ("leagueform", "lines");
			textWidth = (int) g.MeasureString (this.mLabelTableLines.Text, this.mLabelTableLines.Font).Width + 2;
			this.mLabelTableLines.Bounds = new Rectangle (2, 142, textWidth, 16);
			// 
			// mComboBoxLine1
			// 
			this.mComboBoxLine1.Parent = this;
			// The four line combos sit side by side, each 32 pixels wide with a 2-pixel gap. Their
			// items come from FillTableLineCombos rather than from here.
			this.mComboBoxLine1.Bounds = new Rectangle (this.mLabelTableLines.Right + 2, 139, 32, 21);
			// 
			// mComboBoxLine2
			// 
			this.mComboBoxLine2.Parent = this;
			this.mComboBoxLine2.Bounds = new Rectangle (this.mComboBoxLine1.Right + 2, 139, 32, 21);
			// 
			// mComboBoxLine3
			// 
			this.mComboBoxLine3.Parent = this;
			this.mComboBoxLine3.Bounds = new Rectangle (this.mComboBoxLine2.Right + 2, 139, 32, 21);
			// 
			// mComboBoxLine4
			// 
			this.mComboBoxLine4.Parent = this;
			this.mComboBoxLine4.Bounds = new Rectangle (this.mComboBoxLine3.Right + 2, 139, 32, 21);
			// 
			// mButtonOK
			// 
			this.mButtonOK.Parent = this;
			this.mButtonOK.Text = Language.GetString ("leagueform", "ok");
			this.mButtonOK.Font = MainForm.cButtonFont;
			this.mButtonOK.Bounds = new Rectangle (8, 165, 60, 20);
			this.mButtonOK.DialogResult = DialogResult.OK;
			// 
			// mButtonCancel
			// 
			this.mButtonCancel.Parent = this;
			this.mButtonCancel.Text = Language.GetString ("leagueform", "cancel");
			this.mButtonCancel.Font = MainForm.cButtonFont;
			this.mButtonCancel.Bounds = new Rectangle (76, 165, 60, 20);
			this.mButtonCancel.DialogResult = DialogResult.Cancel;
			// 
			// LeagueForm
			// 
			this.ClientSize = new System.Drawing.Size (240, 192);
			this.Menu = this.mMainMenu1;
			this.Text = "LeagueForm";
			this.Closing += new System.ComponentModel.CancelEventHandler (this.LeagueForm_Closing);
			this.Load += new System.EventHandler (this.LeagueForm_Load);
			// Because the form's result starts as OK, any close that does not come from the Cancel
			// button goes through validation in LeagueForm_Closing.
			this.DialogResult = DialogResult.OK;
			g.Dispose ();
		}

		public string SelectedLeagueName
		{
			get { return mSelectedLeagueName; }
		}

		public string SelectedSeason
		{
			get { return mSelectedSeason; }
		}

		/// <summary>
		/// Fills the controls when the dialog opens. In Edit mode it copies the current league's
		/// values; in New mode it sets the season to the current year, enables the split option,
		/// and uses points of 3, 1 and 0.
		/// </summary>
		private void LeagueForm_Load (object sender, EventArgs e)
		{
			if (mMode == LeagueFormMode.Edit)
			{
				this.Text = Language.GetString ("leagueform", "titleedit");
				League league = mAppState.CurrentLeague;

				this.mTextBoxLeagueName.Text = league.Name;
				this.mNumericUpDownSeason.Value = league.Year;
				this.mCheckBoxIsSplit.Checked = league.IsSplit;
				this.mTextBoxWinPoints.Text = league.WinPoints.ToString ();
				this.mTextBoxDrawPoints.Text = league.DrawPoints.ToString ();
				this.mTextBoxLossPoints.Text = league.LossPoints.ToString ();
				this.mComboBoxTableSort.SelectedIndex = (int) league.TableSort;
				// The combos must be filled before their selections are set, because
				// FillTableLineCombos resets every selection to index 0.
				FillTableLineCombos (league.TeamCount);
				int[] tblLines = league.GetTableLines ();
				// Each stored value is used directly as an item index. Since item 0 is "-" and
				// item n is team n, a stored value of 3 selects team 3. Any missing entries fall
				// back to "-".
				this.mComboBoxLine1.SelectedIndex = (tblLines.Length > 0 ? tblLines [0] : 0);
				this.mComboBoxLine2.SelectedIndex = (tblLines.Length > 1 ? tblLines [1] : 0);
				this.mComboBoxLine3.SelectedIndex = (tblLines.Length > 2 ? tblLines [2] : 0);
				this.mComboBoxLine4.SelectedIndex = (tblLines.Length > 3 ? tblLines [3] : 0);
				// hide the number of teams control -
				// the team count of an existing league can't be changed here
				this.mLabelTeamCount.Hide ();
				this.mTextBoxTeamCount.Hide ();
			}
			else
			{
				this.Text = Language.GetString ("leagueform", "titlenew");
				// In New mode FillTableLineCombos runs with 0 teams, so each combo holds only "-"
				// until a team count is typed.
				this.mNumericUpDownSeason.Value = DateTime.Now.Year;
				this.mCheckBoxIsSplit.Checked = true;
				this.mTextBoxWinPoints.Text = "3";
				this.mTextBoxDrawPoints.Text = "1";
				this.mTextBoxLossPoints.Text = "0";
				this.mComboBoxTableSort.SelectedIndex = 0;
				FillTableLineCombos (0);
			}
			// enable SIP if screen is large enough to display
			if (Screen.PrimaryScreen.WorkingArea.Height >= 294)
			{
				// The 294-pixel threshold for the working area decides whether the on-screen
				// keyboard is turned on.
				this.mSip.Enabled = true;
			}
			this.mTextBoxLeagueName.Focus ();
		}

		/// <summary>
		/// Only an OK result triggers validation. If ValidateAndSave returns false, the close is
		/// cancelled and the dialog stays open with focus on the field at fault. The input panel is
		/// switched off only when the dialog actually closes.
		/// </summary>
		private void LeagueForm_Closing (object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				e.Cancel = !ValidateAndSave ();
			}
			if (!e.Cancel)
			{
				this.mSip.Enabled = false;
			}
		}

		/// <summary>
		/// Text that can't be parsed, including an empty box, is read as 0 teams, which leaves only
		/// "-" in each combo.
		/// </summary>
		private void TextBoxTeamCount_TextChanged (object sender, EventArgs e)
		{
			int teamCount = Utils.StringToInt32 (this.mTextBoxTeamCount.Text, 0);
			FillTableLineCombos (teamCount);
		}

		/// <summary>
		/// Swallows every key except digits and backspace (char 8). Pasted text is not filtered
		/// here.
		/// </summary>
		private void TextBoxNumeric_KeyPress (object sender, KeyPressEventArgs e)
		{
			if (!Char.IsDigit (e.KeyChar) && e.KeyChar != (char) 8)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Rebuilds all four combos as "-" followed by the numbers 1 through teamCount, and resets
		/// each one to "-". For example, a count of 12 gives 13 items with indexes 0 to 12, where
		/// index k stands for team k. Any selections made earlier are lost.
		/// </summary>
		private void FillTableLineCombos (int teamCount)
		{
			// clear out
			this.mComboBoxLine1.Items.Clear ();
			this.mComboBoxLine2.Items.Clear ();
			this.mComboBoxLine3.Items.Clear ();
			this.mComboBoxLine4.Items.Clear ();
			// add empty items
			this.mComboBoxLine1.Items.Add ("-");
			this.mComboBoxLine2.Items.Add ("-");
			this.mComboBoxLine3.Items.Add ("-");
			this.mComboBoxLine4.Items.Add ("-");
			this.mComboBoxLine1.SelectedIndex = 0;
			this.mComboBoxLine2.SelectedIndex = 0;
			this.mComboBoxLine3.SelectedIndex = 0;
			this.mComboBoxLine4.SelectedIndex = 0;
			// add new items
			for (int i = 0; i < teamCount; i++)
			{
				this.mComboBoxLine1.Items.Add (i + 1);
				this.mComboBoxLine2.Items.Add (i + 1);
				this.mComboBoxLine3.Items.Add (i + 1);
				this.mComboBoxLine4.Items.Add (i + 1);
			}
		}

		/// <summary>
		/// The name becomes part of a file name, so this rejects characters the platform forbids in
		/// paths. It also rejects path, directory and volume separators and the wildcards '*' and
		/// '?', which InvalidPathChars may not include.
		/// </summary>
		private bool ValidateLeagueName (string name)
		{
			char[] invalidChars = {
				Path.PathSeparator,
				Path.VolumeSeparatorChar,
				Path.AltDirectorySeparatorChar,
				Path.DirectorySeparatorChar,
				'*', '?'};
			return name.IndexOfAny (Path.InvalidPathChars) == -1 && name.IndexOfAny (invalidChars) == -1;
		}

		/// <summary>
		/// Checks the input in a fixed order (name present, name characters, then team count and
		/// name availability for New, or the rename for Edit). On the first failure it shows a
		/// message, focuses the field at fault and returns false before anything is written. Only
		/// after every check passes does it copy the values into the league and save.
		/// </summary>
		private bool ValidateAndSave ()
		{
			// don't allow empty or filename-unfriendly league names
			if (this.mTextBoxLeagueName.Text.Trim ().Length == 0)
			{
				MessageBox.Show (Language.GetString ("leagueform", "musthavename"), "Guru Meditation");
				this.mTextBoxLeagueName.Focus ();
				return false;
			}
			if (!ValidateLeagueName (this.mTextBoxLeagueName.Text.Trim ()))
			{
				MessageBox.Show (Language.GetString ("leagueform", "invalidchars"), "Guru Meditation");
				this.mTextBoxLeagueName.Focus ();
				return false;
			}
			// don't allow league names/pairs that are already in use
			string filename = LeagueBinaryFile.CreateFullFilename (this.mTextBoxLeagueName.Text.Trim (),
				(int) this.mNumericUpDownSeason.Value, this.mCheckBoxIsSplit.Checked);
			League league;
			if (this.mMode == LeagueFormMode.New)
			{
				int teamCount = Utils.StringToInt32 (this.mTextBoxTeamCount.Text, 0);
				// The range check happens before the file-name check, so a bad count is reported
				// even if the name is also taken.
				if (teamCount < 2 || teamCount > 32)
				{
					MessageBox.Show (Language.GetString ("leagueform", "invalidteams"), "Guru Meditation");
					this.mTextBoxTeamCount.Focus ();
					return false;
				}
				if (LeagueBinaryFile.IsFilenameAvailable (filename))
				{
					league = new League ();
					// A new league gets its store attached before any values are assigned or
					// saved.
					league.LeagueStore = new LeagueBinaryFile (filename);
				}
				else
				{
					MessageBox.Show (Language.GetString ("leagueform", "namealreadyused"), "Guru Meditation");
					this.mTextBoxLeagueName.Focus ();
					return false;
				}
			}
			else
			{
				league = this.mAppState.CurrentLeague;
				try
				{
					((LeagueBinaryFile) league.LeagueStore).Rename (filename);
				}
				catch (IOException)
				{
					MessageBox.Show (Language.GetString ("leagueform", "namealreadyused"), "Guru Meditation");
					this.mTextBoxLeagueName.Focus ();
					return false;
				}
				// The pages repaint as the dialog closes, before the main form rescans the files.
				this.mAppState.CurrentFilename = filename;
			}
			// save new values
			league.Name = this.mTextBoxLeagueName.Text.Trim ();
			league.Year = (int) this.mNumericUpDownSeason.Value;
			league.IsSplit = this.mCheckBoxIsSplit.Checked;
			league.WinPoints = Utils.StringToInt32 (this.mTextBoxWinPoints.Text, 0);
			league.DrawPoints = Utils.StringToInt32 (this.mTextBoxDrawPoints.Text, 0);
			league.LossPoints = Utils.StringToInt32 (this.mTextBoxLossPoints.Text, 0);
			league.TableSort = (TableSortMethod) this.mComboBoxTableSort.SelectedIndex;
			// Turns each combo selection into a bit: index 0 ("-") adds nothing, and index k sets
			// bit k-1. For example, choosing teams 1, 4 and 4 with "-" gives 1|8|8|0 = 9.
			// Duplicate choices merge into one bit, and team 32 gives 2^31, which still fits in a
			// long.
			league.TableLines =
				(this.mComboBoxLine1.SelectedIndex == 0 ? 0L : (long) Math.Pow (2.0, (this.mComboBoxLine1.SelectedIndex - 1))) |
				(this.mComboBoxLine2.SelectedIndex == 0 ? 0L : (long) Math.Pow (2.0, (this.mComboBoxLine2.SelectedIndex - 1))) |
				(this.mComboBoxLine3.SelectedIndex == 0 ? 0L : (long) Math.Pow (2.0, (this.mComboBoxLine3.SelectedIndex - 1))) |
				(this.mComboBoxLine4.SelectedIndex == 0 ? 0L : (long) Math.Pow (2.0, (this.mComboBoxLine4.SelectedIndex - 1)));
			// AddTeams runs only after the first Save, and only for a new league. An edited league
			// keeps its existing teams.
			league.Save ();
			if (this.mMode == LeagueFormMode.New)
			{
				league.AddTeams (Convert.ToInt32 (this.mTextBoxTeamCount.Text));
			}
			// These values are read back from the league after saving, so they reflect the trimmed
			// name and the league's own Season value.
			this.mSelectedLeagueName = league.Name;
			this.mSelectedSeason = league.Season;
			return true;
		}
	}
}
