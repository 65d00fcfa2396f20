/*
 * Abstract tab page holding the shared AppState, the fonts, brushes and pens used for painting,
 * and an off-screen bitmap that derived pages draw into before copying it to the screen. Derived
 * pages supply BuildGui and InitPage, call CreateOffscreenBitmap at the start of each paint, and
 * align text with DrawStringRight and DrawStringCenter.
 */
using System.Drawing;
using System.Windows.Forms;
using GalroVik.TeamStats.Controls;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.UI {
	public abstract class PageBase : TabPage {
		#region variables

		// fonts used when painting on tabpages
		protected static readonly Font cMainFont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);

		// brushes/pens used when painting
		protected static readonly SolidBrush cLabelBrush = new SolidBrush(Color.Black);
		protected static readonly SolidBrush cDataBrush = new SolidBrush(Color.Blue);
		protected static readonly Pen cLabelPen = new Pen(Color.Black);
		protected static readonly Pen cDataPen = new Pen(Color.Blue);

		protected AppState mAppState;
		/// <summary>
		/// Set by derived BuildGui implementations so that their controls are created only once.
		/// </summary>
		protected bool mIsGuiBuilt = false;
		protected Bitmap mOffscreenBitmap;
		protected Graphics mOffscreenGraphics;
		#endregion

		#region constructors

		protected PageBase(AppState appState) {
			mAppState = appState;
		}

		#endregion


		#region methods
		public abstract void BuildGui();
		public abstract void InitPage();

		protected void CreateOffscreenBitmap() {
			CreateOffscreenBitmap(Height);
		}

		/// <summary>
		/// The first call fixes the bitmap's size from the current Width and the given height.
		/// Later calls reuse that bitmap and only clear it to white.
		/// </summary>
		protected void CreateOffscreenBitmap(int height) {
			if (mOffscreenGraphics == null) {
				mOffscreenBitmap = new Bitmap(Width, height);
				mOffscreenGraphics = Graphics.FromImage(mOffscreenBitmap);
			}
	  
			mOffscreenGraphics.Clear(Color.White);
		}

		/// <summary>
		/// x is the right edge: a string 40 pixels wide drawn with x=100 starts at x=60.
		/// </summary>
		protected void DrawStringRight(Graphics g, string s, Font font, Brush brush, int x, int y) {
			int strWidth = (int)g.MeasureString(s, font).Width;
			g.DrawString(s, font, brush, x - strWidth, y);
		}
		
		/// <summary>
		/// x is the centre: a 41.7-pixel string is truncated to 41, halved to 20, and starts at
		/// x=80 when x=100.
		/// </summary>
		protected void DrawStringCenter(Graphics g, string s, Font font, Brush brush, int x, int y) {
			int strWidth = (int)g.MeasureString(s, font).Width;			
			g.DrawString(s, font, brush, x - (strWidth/2), y);
		}

		#endregion

	}
}
