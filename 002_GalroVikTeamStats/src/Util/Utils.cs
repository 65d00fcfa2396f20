/*
 * Static helpers shared across the application. They give the application directory, fixed-size
 * UTF-8 buffers, integer parsing with a default, embedded icons, cross-thread calls to UI controls
 * and XML downloads. They also read a device ID through a kernel I/O control call into
 * coredll.dll; any failure there yields an empty string.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

namespace GalroVik.TeamStats.Util
{
	public class Utils
	{
		#region App stuff
		static int FILE_DEVICE_HAL = 0x0101;
		static int FILE_ANY_ACCESS = 0;
		static int METHOD_BUFFERED = 0;
		#endregion
        
		#region P/Invoke declarations
		/// <summary>
		/// Built in the usual control-code layout: device type shifted 16, access shifted 14,
		/// function number 21 shifted 2, then the method.
		/// </summary>
		static int IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14)  | ((21) << 2) | (METHOD_BUFFERED);
        
		[DllImport("coredll.dll", SetLastError=true)]
		private static extern bool KernelIoControl(int dwIoControlCode, IntPtr lpInBuf,
			int nInBufSize, byte[] lpOutBuf, int nOutBufSize, ref int lpBytesReturned);
		#endregion

		public static string AppDirectory
		{
			get {
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			}
		}

		/// <summary>
		/// Truncates to length characters and copies the UTF-8 bytes into a zero-filled buffer of
		/// length * 4 bytes. That leaves room for multi-byte characters. For example, "abc" with
		/// length 2 gives "ab": 2 bytes, then 6 zero bytes.
		/// </summary>
		public static byte[] GetUtf8Bytes(string s, int length)
		{
			if (s.Length > length) {
				s = s.Substring(0, length);
			}

			byte[] tmp = new UTF8Encoding().GetBytes(s);
			byte[] ret = new byte[length * 4];
			tmp.CopyTo(ret, 0);
			return ret;
		}

		/// <summary>
		/// Only FormatException falls back to the default, so an out-of-range number still throws
		/// OverflowException.
		/// </summary>
		public static int StringToInt32(string s, int defaultValue)
		{
			try {
				return Convert.ToInt32(s);
			}
			catch (FormatException) {
				return defaultValue;
			}
		}

		public static Icon LoadEmbeddedIcon(string name, int width, int height)
		{
			Icon ic = null;
			Stream s = null;

			try {
				// The stream is closed in the finally block once the icon has been built from it.
				s = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
				ic = new Icon(s, width, height);
			}
			finally {
				if (s != null) {
					s.Close();
				}
			}

			return ic;
		}

		/// <summary>
		/// Runs the handler on the control's UI thread. A control whose form was closed meanwhile
		/// has no window left to invoke on, and the handler is dropped.
		/// </summary>
		public static void InvokeIfOpen(Control control, EventHandler handler)
		{
			try {
				control.Invoke(handler);
			}
			catch (InvalidOperationException) {
			}
		}

		/// <summary>
		/// Waits up to 30 seconds. The response is closed after the XML has been read, and any
		/// error passes to the caller.
		/// </summary>
		public static XmlDocument DownloadXmlDocument(string url)
		{
			HttpWebRequest req = null;
			HttpWebResponse resp = null;

			try {
				req = (HttpWebRequest) HttpWebRequest.Create(url);
				req.Timeout = 30000;
				resp = (HttpWebResponse) req.GetResponse();

				XmlDocument doc = new XmlDocument();
				doc.Load(resp.GetResponseStream());

				return doc;
			}
			finally {
				if (resp != null) {
					resp.Close();
				}
			}
		}

		public static string GetDeviceID()
		{
			string output;

			try {
				int nBytes = 0x100;
				byte[] outputBytes = new byte[nBytes];

				outputBytes[0] = 0;
				outputBytes[1] = 1;

				int lpBytesReturned = 0;
				// The return value is not checked. Offsets that point outside the buffer raise an
				// exception, which the catch turns into an empty ID.
				KernelIoControl(
					IOCTL_HAL_GET_DEVICEID, 
					IntPtr.Zero, 
					0, 
					outputBytes, 
					nBytes,
					ref lpBytesReturned);

				// Get offsets into data array for device ID parts
				int dwPresetIDOffset = BitConverter.ToInt32(outputBytes, 4);
				int dwPresetIDOffset2 = BitConverter.ToInt32(outputBytes, 0x0c);
				int dwPresetIDSize = BitConverter.ToInt32(outputBytes, 0x10);

				// Create the actual device ID pieces
				StringBuilder sb = new StringBuilder();
				// The first part prints 4, 2, 2 and 2 bytes from the first offset as hex groups
				// separated by dashes. The loop then adds each byte of the second range as two hex
				// digits.
				sb.Append(string.Format("{0:X8}-{1:X4}-{2:X4}-{3:X4}-", 
					BitConverter.ToInt32(outputBytes, dwPresetIDOffset), 
					BitConverter.ToInt16(outputBytes, dwPresetIDOffset + 4),
					BitConverter.ToInt16(outputBytes, dwPresetIDOffset + 6),
					BitConverter.ToInt16(outputBytes, dwPresetIDOffset + 8)));

				for (int i=dwPresetIDOffset2; i < dwPresetIDOffset2 + dwPresetIDSize; i++) {
					sb.Append(string.Format("{0:X2}", outputBytes[i]));
				}
            
				output = sb.ToString();
			}
			catch (Exception) {
				// Any failure, including a missing coredll.dll, gives an empty ID. GetQueryString
				// then sends it as deviceId.
				output = "";
			}

			return output;
		}
	}
}
