/*
 * Shows a dialog that draws the round numbers 1 to roundCount in a grid of ten per row and turns a
 * click on a number into a selected round. OnPaint lays out the labels with the same start and
 * step constants that OnMouseUp uses to map a pointer position back to a grid cell, so the two
 * must change together. A hit sets SelectedRound and sets DialogResult to OK, while the cancel
 * button returns Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

using GalroVik.TeamStats.Util;
namespace GalroVik.TeamStats.UI
{
	public class SelectRoundForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button mButtonCancel;

		private const int cXdelta = 22;
		private const int cYdelta = 22;
		private const int cXstart = 10;
		private const int cYstart = 25 ;
		private const int cRoundsPerRow = 10;

		private static readonly System.Drawing.Font cMainFont = new System.Drawing.Font("Microsoft Sans Serif", 10, System.Drawing.FontStyle.Regular);
		private static readonly System.Drawing.SolidBrush cLabelBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
		private static readonly System.Drawing.SolidBrush cDataBrush = new System.Drawing.SolidBrush(Color.Blue);

		private int mRoundCount;
		/// <summary>
		/// Stays -1 unless a click lands on a drawn round number.
		/// </summary>
		private int mSelectedRound = -1;

		public SelectRoundForm(int roundCount)
		{
			mRoundCount = roundCount;
			InitializeComponent();
		}

		/// <summary>
		/// The Cancel button is placed 36 pixels above the bottom of the screen's working area, not
		/// relative to the form's size.
		/// </summary>
		private void InitializeComponent()
		{
			int y; 
			y = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;

			this.mButtonCancel = new System.Windows.Forms.Button();

			//mButtonCancel
			mButtonCancel.Parent = this;
			mButtonCancel.Bounds = new System.Drawing.Rectangle(8, y - 36, 60, 20);
			mButtonCancel.Font = MainForm.cButtonFont;
			mButtonCancel.Text = Language.GetString("selectroundform", "cancel");
			mButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

			this.Text = Language.GetString("selectroundform", "title");
		}

		public int SelectedRound
		{
			get
			{ 
				return mSelectedRound; 
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.DrawString(Language.GetString("selectroundform", "selectroundheader"), cMainFont, cLabelBrush, 10, 5);

			int x = cXstart;
			int y = cYstart;

			for (int i = 0; i < mRoundCount; i++)
			{
				e.Graphics.DrawString((i + 1).ToString(), cMainFont, cDataBrush, x, y);

				// After every tenth label (i + 1 = 10, 20, ...) drawing wraps to the next row, so
				// round 11 is drawn at x = 10, y = 47.
				if (((i + 1) % cRoundsPerRow) == 0) 
				{
					x = cXstart;
					y += cYdelta;
				}
				else
				{
					x += cXdelta;
				}
			}
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
 
			if (e.X + 3 > cXstart && e.X + 3 < cXstart + cXdelta * cRoundsPerRow
					&& e.Y + 3 > cYstart )
			{
				// The 3-pixel shift widens each cell toward the upper left; a click at (50, 50)
				// gives x = (53 - 10) / 22 = 1 and y = (53 - 25) / 22 = 1, so round = 10 + 2 = 12.
				int x = (e.X + 3 - cXstart) / cXdelta;
				int y = (e.Y + 3 - cYstart) / cYdelta;
				int round = y * cRoundsPerRow + (x + 1);
				// Clicks on empty cells past the last round in a partial row are ignored and the
				// dialog stays open.
				if (round <= mRoundCount)
				{
					mSelectedRound = round;
					this.DialogResult = System.Windows.Forms.DialogResult.OK;
				}
			}
		}
	}
}
