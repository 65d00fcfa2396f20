namespace GalroVik.TeamStats.Controls
{
	/// <summary>
	/// The project's date picker for a match date.
	/// </summary>
	public class DateTimePicker : System.Windows.Forms.DateTimePicker
	{
	}
}
