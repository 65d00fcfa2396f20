/*
 * Downloads league files over HTTP on a background thread and saves them in the application
 * directory. A run covers either a list of league IDs or one league looked up by name and year.
 * Both paths use DownloadLeagueFile, which appends client details to the URL, checks that the
 * response is a league file and names it, and writes it to a part file before moving it into
 * place. Progress goes to the log, and state events are fired for each league and at the end. A
 * new run starts only while no run is flagged as running.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.LiveUpdate
{
	public struct DownloadableLeague
	{
		/// <summary>
		/// Only Id is compared, so two entries with the same Id are equal whatever their name or
		/// country.
		/// </summary>
		public override bool Equals(object obj)
		{
			return Id == ((DownloadableLeague) obj).Id;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		public int Id;
		public string Name;
		public string Country;
	}

	public class LeagueDownloader : LiveUpdateAsyncBase
	{
		const string cLeagueBaseUrl = "http://www.leagues.example/soccerdb/util/ppccreate.php";

		private IList mLeagueList;		// of Integers (IDs of leagues to download)

		private League mLeague;			// League to download, we parse it to a URL

		public LeagueDownloader()
		{
		}

		/// <summary>
		/// The list is stored by reference and enumerated on the new thread. Clearing the cancel
		/// flag first stops an earlier cancel request from ending this run at once.
		/// </summary>
		public void DownloadLeaguesAsync(IList leagueList)
		{
			if (!mIsThreadRunning) {
				mCancelPending = false;
				mLeagueList = leagueList;
				Thread t = new Thread(new ThreadStart(DownloadLeagues));
				t.Start();
			}
		}

		public void DownloadLeagueAsync(League league)
		{
			if (!mIsThreadRunning) {
				mCancelPending = false;
				mLeague = league;
				Thread t = new Thread(new ThreadStart(DownloadLeague));
				t.Start();
			}
		}

		private void DownloadLeagues()
		{
			mIsThreadRunning = true;
			LogLine(Language.GetString("liveupdate", "downloadingleagues"));
			bool bAnyError = false;

			// A failed league is logged and the loop moves on to the next ID. LeagueDownloaded
			// fires after every ID, whether it succeeded or not.
			foreach (int leagueId in mLeagueList) {
				// Cancellation is checked only between leagues, so a download already under way
				// runs to its end.
				if (mCancelPending) {
					LogLine(Language.GetString("liveupdate", "downloadcancelled"));
					break;
				}

				// For example, ID 42 gives the base URL plus "?id=42". DownloadLeagueFile then
				// adds the client parameters, which begin with "&".
				string url = cLeagueBaseUrl + "?id=" + leagueId;
				try {
					string filename = DownloadLeagueFile(url);
					LogLine(filename + "..." + Language.GetString("liveupdate", "ok"));
				}
				catch (WebException ex) {
					bAnyError = true;
					LogLine(url + "..." + Language.GetString("liveupdate", "failed") + " - " + ex.Status.ToString());
				}
				catch (Exception ex) {
					bAnyError = true;
					LogLine(url + "..." + Language.GetString("liveupdate", "failed") + " - " + ex.Message);
				}

				FireLiveUpdateStateChanged(LiveUpdateEvent.LeagueDownloaded);
			}

			if (bAnyError) {
				LogLine("\r\n" + Language.GetString("liveupdate", "errors"));
			}

			FireLiveUpdateStateChanged(LiveUpdateEvent.Finished);
			mIsThreadRunning = false;
		}

		private void DownloadLeague()
		{
			mIsThreadRunning = true;
			LogLine(Language.GetString("liveupdate", "downloadingleague"));

			// The league name is escaped because it may contain spaces or "&". The year is
			// appended as it is.
			string urlString = String.Format("{0}?name={1}&year={2}", cLeagueBaseUrl, Uri.EscapeDataString(mLeague.Name), mLeague.Year);
			try {
				string filename = DownloadLeagueFile(urlString);
				LogLine(filename + "..." + Language.GetString("liveupdate", "ok"));
			}
			catch (WebException ex) {
				LogLine(urlString + "..." + Language.GetString("liveupdate", "failed") + " - " + ex.Status.ToString());
			}
			catch (LeagueNotFoundException ex) {
				LogLine(urlString + "..." + Language.GetString("liveupdate", "failed") + " - " + ex.Message);
				FireLiveUpdateStateChanged(LiveUpdateEvent.LeagueNotFound);
			}
			catch (Exception ex) {
				LogLine(urlString + "..." + Language.GetString("liveupdate", "failed") + " - " + ex.Message);
			}

			FireLiveUpdateStateChanged(LiveUpdateEvent.LeagueDownloaded);
			FireLiveUpdateStateChanged(LiveUpdateEvent.Finished);
			mIsThreadRunning = false;
		}

		/// <summary>
		/// Returns the saved file name. It throws LeagueNotFoundException when GetFilename finds no
		/// usable name. Web and file errors pass to the caller, which logs them.
		/// </summary>
		private string DownloadLeagueFile(string url)
		{
			HttpWebRequest req = null;
			HttpWebResponse resp = null;
			BinaryReader reader = null;
			BinaryWriter writer = null;

			string filename = null;
			try {
				// GetQueryString starts with "&", so the URL must already carry a "?" parameter.
				url += GetQueryString();
			
				req = (HttpWebRequest) WebRequest.Create(url);
				// The timeout is in milliseconds, so this is 30 seconds.
				req.Timeout = 30000;

				resp = (HttpWebResponse) req.GetResponse();
				reader = new BinaryReader(resp.GetResponseStream());

				filename = GetFilename(resp);
				if (filename == null) {
					throw new LeagueNotFoundException(Language.GetString("liveupdate", "invalidfile"));
				}

				string outfile = Path.Combine(Utils.AppDirectory, filename);
				// Written to a part file that then takes the place of any existing file of the same
				// name, so a page repainting meanwhile never reads a half-written league.
				string partfile = outfile + ".part";
				writer = new BinaryWriter(new FileStream(partfile, FileMode.Create, FileAccess.Write, FileShare.None));

				byte[] buffer = new byte[256];
				// Copies the body in 256-byte chunks until Read returns 0 at the end of the
				// stream.
				int bytesRead = reader.Read(buffer, 0, 256);
				while (bytesRead > 0) {
					writer.Write(buffer, 0, bytesRead);
					bytesRead = reader.Read(buffer, 0, 256);
				}
				// The part file is opened with FileShare.None and must be closed before it can be
				// replaced or moved. The finally block closes it again on paths where an exception
				// skipped this line.
				writer.Close();
				// File.Replace needs an existing destination, so a league saved for the first time
				// is moved into place instead.
				if (File.Exists(outfile)) {
					File.Replace(partfile, outfile, null);
				} else {
					File.Move(partfile, outfile);
				}
			}
			finally {
				if (writer != null) {
					writer.Close();
				}
				if (resp != null) {
					resp.Close();
				}
			}

			return filename;
		}

		/// <summary>
		/// Only responses whose content type starts with the league file type are accepted. For
		/// "attachment; filename=\"x.tsl\"" the second ";" part is split at "=", and quotes and
		/// spaces are trimmed, giving x.tsl. Path.GetFileName keeps only the last path segment, so
		/// the file lands in the application directory. An empty name, "." or ".." gives null.
		/// </summary>
		private string GetFilename(HttpWebResponse response)
		{
			string filename = null;

			if (response.ContentType.StartsWith("application/x-teamstats")) {
				string header = response.Headers["Content-Disposition"];
				string[] headers = header.Split(';');
				string[] fname = headers[1].Split('=');
				filename = Path.GetFileName(fname[1].Trim(" \"".ToCharArray()));
				if (filename.Length == 0 || filename == "." || filename == "..") {
					filename = null;
				}
			}

			return filename;
		}

		/// <summary>
		/// Reports the application's live-update version, the device ID (empty when it cannot be
		/// read), the OS major, minor and build numbers, and all four parts of the CLR version.
		/// </summary>
		private string GetQueryString()
		{
			Version clrVersion = Environment.Version;
			Version osVersion = Environment.OSVersion.Version;
			return String.Format("&tsVersion={0}&deviceId={1}&osVersion={2}.{3}.{4}&clrVersion={5}.{6}.{7}.{8}",
				MainForm.cLiveUpdateVersion,
				Utils.GetDeviceID(),
				osVersion.Major, osVersion.Minor, osVersion.Build,
				clrVersion.Major, clrVersion.Minor, clrVersion.Build, clrVersion.Revision);
		}
	}
}
