/*
 * Defines the two display formats, long and short, for a date-time picker control.
 */
using System.Windows.Forms;

using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.Controls
{
	public enum DateTimePickerFormat
	{
		Long,
		Short
	}
}
