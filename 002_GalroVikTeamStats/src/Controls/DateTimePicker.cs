using System;

namespace GalroVik.TeamStats.Controls
{
	/// <summary>
	/// The project's date picker for a match date. It shows day and month, as the match list
	/// does, to fit the narrow date column. CloseUp is raised when the drop-down calendar gives the
	/// focus back, as Mono's picker never raises it itself.
	/// </summary>
	public class DateTimePicker : System.Windows.Forms.DateTimePicker
	{
		private bool mIsDroppedDown;

		public DateTimePicker()
		{
			Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			CustomFormat = "d/M";
			DropDown += new EventHandler(DateTimePicker_DropDown);
		}

		/// <summary>
		/// Mono raises DropDown without calling OnDropDown, so the picker listens to the event.
		/// </summary>
		private void DateTimePicker_DropDown(object sender, EventArgs e)
		{
			mIsDroppedDown = true;
		}

		protected override void OnCloseUp(EventArgs e)
		{
			mIsDroppedDown = false;
			base.OnCloseUp(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (mIsDroppedDown)
			{
				OnCloseUp(e);
			}
		}
	}
}
