/*
 * Gets the list of active leagues from an XML feed and downloads each selected league file over
 * HTTP into the application directory. GetActiveLeagueList turns each league element into a
 * DownloadableLeague value. DownloadLeagues walks AppState's selected ids, calls DownloadLeague
 * for each one, and reports progress and failures through the Log event. A response is saved only
 * if it has the teamstats content type, and its file name is taken from the Content-Disposition
 * header.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;

namespace GalroVik.TeamStats.Util
{
	public class LeagueDownloader
	{
        private const string cLeagueListUrl = "http://leagues.example/teamstats/activeleagues.php";
		private const string cLeagueBaseUrl = "http://leagues.example/tsppc/liveupdate.php?id=";

		public event LogEventHandler Log;

		public LeagueDownloader()
		{
		}

		public IList GetActiveLeagueList()
		{
			IList activeLeagueList = new ArrayList();
			XmlDocument doc = Utils.DownloadXmlDocument(LeagueDownloader.cLeagueListUrl);

			// Each league needs an integer id attribute plus name and country children; one
			// malformed entry throws and ends the whole parse.
			XmlNodeList leagues = doc.GetElementsByTagName("league");
			foreach(XmlNode leagueNode in leagues)
			{
				DownloadableLeague league = new DownloadableLeague();
				league.Id = Int32.Parse(leagueNode.Attributes["id"].Value);
				league.Name = leagueNode["name"].InnerText;
				league.Country = leagueNode["country"].InnerText;
				activeLeagueList.Add(league);
			}

			return activeLeagueList;
		}

		public bool DownloadLeagues()
		{
			LogLine(Language.GetString("liveupdate", "started") + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "\r\n");

			bool connectionAvailable = new LiveUpdate.ConnectionTester().IsConnectionAvailable();
			if (connectionAvailable)
			{
				bool errors = false;
				// A failing league does not stop the rest: each one is tried on its own, and a
				// failure only sets a flag that is logged once at the end.
				foreach (int id in AppState.Instance.DownloadLeagueList)
				{
					string url = LeagueDownloader.cLeagueBaseUrl + id;
					try
					{
						string fileName = this.DownloadLeague(url);
						LogLine(fileName + "..." + Language.GetString("liveupdate", "ok"));
					}
					catch (WebException ex)
					{
						errors = true;
						// For web failures the status is logged (for example Timeout) rather than
						// the exception message.
						LogLine(url + "..." + Language.GetString("liveupdate", "failed") + " - " + ex.Status.ToString());
					}
					catch(Exception ex)
					{
						errors = true;
						LogLine(url + "..." + Language.GetString("liveupdate", "failed") + " - " + ex.Message);
					}
				}

			    if (errors)
				    LogLine("\r\n" + Language.GetString("liveupdate", "errors"));
			}
			else
			{
				LogLine(Language.GetString("liveupdate", "noconnection2"));
			}
			
			// LogMsg is used instead of LogLine, so the closing line has no trailing newline.
			LogMsg("\r\n" + Language.GetString("liveupdate", "finished") + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString());

			// The result only reports whether a connection was found, not whether every download
			// succeeded.
			return connectionAvailable;
		}

		private string DownloadLeague(string url)
		{
			HttpWebRequest request = null;
			HttpWebResponse response = null;
			BinaryReader reader = null;
			BinaryWriter writer = null;
			string fileName = null;

			try
			{
				request = (HttpWebRequest)HttpWebRequest.Create(url);
				// 30000 ms, that is 30 seconds, for GetResponse.
				request.Timeout = 30000;
				
				request.UserAgent = this.GetUserAgent();

				response = (HttpWebResponse)request.GetResponse();
				reader = new BinaryReader(response.GetResponseStream());

				fileName = this.GetFilename(response);
				// The name is checked before the file is created, so a response with the wrong
				// content type leaves nothing on disk.
				if (fileName == null)
					throw new Exception(Language.GetString("liveupdate", "invalidfile"));
				string filePath = Path.Combine(Utils.AppDirectory, fileName);
			
				// FileMode.Create overwrites any existing file with the same name.
				writer = new BinaryWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None));

				byte[] buffer = new byte[256];
				int nrBytes = reader.Read(buffer, 0, buffer.Length);
				// The response is copied in 256-byte chunks until Read returns 0.
				while (nrBytes > 0)
				{
					writer.Write(buffer, 0, nrBytes);
					nrBytes = reader.Read(buffer, 0, buffer.Length);
				}
			}
			finally
			{
				// The writer and response are closed even when the copy throws; a partly written
				// file is left in place.
				if (writer != null)
					writer.Close();
				if (response != null)
					response.Close();
			}

			return fileName;
		}

		private string GetFilename(HttpWebResponse response)
		{
			string filename = null;
			if (response.ContentType.StartsWith("application/x-teamstats"))
			{
				string value = response.Headers["Content-Disposition"];
                // For example, attachment; filename="x.tsl" splits at ';' into two parts, the
                // second splits at '=' to give "x.tsl", and trimming spaces and quotes leaves
                // x.tsl.
                string[] dispositionFilename = value.Split(new char[] {';'});
				string[] splitFilename = dispositionFilename[1].Split(new char[] {'='});
				// Path.GetFileName drops any directory part, so the name is combined only with the
				// application directory.
				filename = Path.GetFileName(splitFilename[1].Trim(" \"".ToCharArray()));
				if (filename.Length == 0 || filename == "." || filename == "..")
					filename = null;
			}
			return filename;
		}

		private string GetUserAgent()
		{
			Version netCfVersion = Environment.Version;
			Version operatingSystemVersion = Environment.OSVersion.Version;
			// The user agent holds the app version, the live update version, the device id, the OS
			// version and the runtime version; both versions are written in
			// major.minor.revision.build order.
			return string.Format("{0} ({1}; {2}; {3}.{4}.{5}.{6}; {7}.{8}.{9}.{10})", MainForm.cVersion, MainForm.cLiveUpdateVersion, Utils.GetDeviceID(), operatingSystemVersion.Major, operatingSystemVersion.Minor, operatingSystemVersion.Revision, operatingSystemVersion.Build, netCfVersion.Major, netCfVersion.Minor, netCfVersion.Revision, netCfVersion.Build);
		}

		private void LogMsg(string s)
		{
			Log(this, s);
		}

		private void LogLine(string s)
		{
			LogMsg(s + "\r\n");
		}

		/// <summary>
		/// Receives each log fragment; line breaks are already included in the message.
		/// </summary>
		public delegate void LogEventHandler(object sender, string message);
	}

	public struct DownloadableLeague
	{
		public int Id;
		public string Name;
		public string Country;
        public bool Selected;
	}
}
