/*
 * Static helpers for fixed-size UTF-8 byte buffers and for integer parsing with a fallback value.
 */
using System;
using System.Text;

namespace GalroVik.TeamStats.Util
{
	public class Utils
	{
		public static byte[] GetUtf8Bytes(string s, int length)
		{
			if (s.Length > length)
				s = s.Substring(0, length);

			byte[] bytes = (new UTF8Encoding()).GetBytes(s);
			// Four bytes per character holds any UTF-8 encoding of the truncated text, and unused
			// tail bytes stay zero.
			byte[] fullBytes = new byte[4*length];
			bytes.CopyTo(fullBytes, 0);
			return fullBytes;
		}

		public static int StringToInt32(string s, int defaultValue)
		{
			try {
				return Convert.ToInt32(s);
			} catch (FormatException) {
				return defaultValue;
			}
		}
	}
}
