/*
 * Runs league-list work against a remote server on background threads and reports back through two
 * events. A shared base class holds the cancel and running flags and passes log text and state
 * changes to subscribers, so both events need a handler before a worker runs. One worker probes
 * the server and signals whether it answered. The other compares the league list stored at the
 * last check with a fresh download, keeps the new entries and signals when done. Active and
 * archive lists come from local XML copies created under eight hours ago, or else are fetched and
 * saved over those copies.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats.LiveUpdate
{
	public abstract class LiveUpdateAsyncBase
	{
		protected bool mCancelPending;
		/// <summary>
		/// Guards the Async starters so a call made while a worker runs starts no new thread; the
		/// worker sets and clears it itself.
		/// </summary>
		protected bool mIsThreadRunning = false;

		public event LogEventHandler Log;
		public event LiveUpdateEventHandler LiveUpdateStateChanged;

		public LiveUpdateAsyncBase()
		{
		}

		public void CancelAsyncDownload()
		{
			// Only raises the flag; no running thread is stopped here.
			mCancelPending = true;
		}

		protected void FireLiveUpdateStateChanged(LiveUpdateEvent liveUpdateEvent)
		{
			// Raised on the worker thread, so handlers that touch Windows Forms controls must
			// marshal to the UI thread themselves.
			LiveUpdateStateChanged(this, liveUpdateEvent);
		}

		protected void LogMsg(string s)
		{
			Log(this, s);
		}

		protected void LogLine(string s)
		{
			// Appends a CR LF pair so each message ends its own line in the log text.
			LogMsg(s + "\r\n");
		}
	}

	public class ConnectionTester : LiveUpdateAsyncBase
	{
		public ConnectionTester()
		{
		}

		public void TestConnectionAsync()
		{
			if (!mIsThreadRunning)
			{
				Thread thread = new Thread(new ThreadStart(TestConnection));
				thread.Start();
			}
		}

		private void TestConnection()
		{
			mIsThreadRunning = true;
			if (IsConnectionAvailable())
			{
				FireLiveUpdateStateChanged(LiveUpdateEvent.ConnectionOk);
			}
			else
			{
				LogLine(Language.GetString("liveupdate", "noconnection2"));
				FireLiveUpdateStateChanged(LiveUpdateEvent.NoConnection);
			}
			// Cleared only after the event fires, so a handler that calls TestConnectionAsync
			// again still sees the flag set and starts nothing.
			mIsThreadRunning = false;
		}

		public bool IsConnectionAvailable()
		{
			HttpWebRequest request = null;
			HttpWebResponse response = null;
			// Starts true, so a normal response leaves it true and only a WebException can change
			// it.
			bool available = true;
			try
			{
				try
				{
					request = (HttpWebRequest)WebRequest.Create("http://www.leaguedata.example");
					// 30000 ms, so the probe waits at most thirty seconds for the response.
					request.Timeout = 30000;
					response = (HttpWebResponse)request.GetResponse();
				}
				catch (WebException ex)
				{
					// Only an HTTP error status shows that the server answered; a failed connect or
					// name lookup, a timeout or any other web failure reports it as unreachable.
					available = ex.Status == WebExceptionStatus.ProtocolError;
				}
			}
			finally
			{
				// Closing releases the connection; response stays null when GetResponse threw.
				if (response != null)
				{
					response.Close();
				}
			}
			return available;
		}
	}

	public class LeagueListManager : LiveUpdateAsyncBase
	{
		private const string cActiveListUrl = "http://www.leaguedata.example/soccerdb/export/liveupdateleagues.php";
		private const string cArchiveListUrl = "http://www.leaguedata.example/soccerdb/export/completegrouplist.php";
		private const string cActiveListFilename = "activeleagues.xml";
		private const string cArchiveListFilename = "archiveleagues.xml";
		private const string cLastSyncActiveListFilename = "lastsyncactiveleagues.xml";

		private IList mAddedLeagueList;

		public LeagueListManager()
		{
		}

		public IList AddedLeagueList
		{
			get { return mAddedLeagueList; }
		}

		private string ActiveFullpath
		{
			get { return Path.Combine(Utils.AppDirectory, cActiveListFilename); }
		}

		private string ArchiveFullpath
		{
			get { return Path.Combine(Utils.AppDirectory, cArchiveListFilename); }
		}

		public void CheckForNewLeaguesAsync()
		{
			if (!mIsThreadRunning)
			{
				Thread thread = new Thread(new ThreadStart(CheckForNewLeagues));
				thread.Start();
			}
		}

		private void CheckForNewLeagues()
		{
			mIsThreadRunning = true;
			LogMsg(Language.GetString("liveupdate", "checkingnew"));
			string lastSyncPath = Path.Combine(Utils.AppDirectory, cLastSyncActiveListFilename);
			// A list that cannot be had or read is logged and counts as no new leagues, so the
			// finished event still comes and the download goes on.
			try
			{
				// A missing last-sync file gives an empty document and so an empty old list, which
				// CreateAddedLeagueList treats as nothing added.
				IList oldList = ParseActiveXml(GetLocalXml(lastSyncPath));
				// The download is saved over the last-sync file, so the next check compares
				// against this list.
				IList newList = ParseActiveXml(GetRemoteXml(cActiveListUrl, lastSyncPath));
				mAddedLeagueList = CreateAddedLeagueList(oldList, newList);
				LogLine(Language.GetString("liveupdate", "done"));
			}
			catch (Exception ex)
			{
				mAddedLeagueList = new ArrayList();
				LogLine(Language.GetString("liveupdate", "failed") + " - " + ex.Message);
			}
			if (mAddedLeagueList.Count > 0)
			{
				LogLine(string.Format(Language.GetString("liveupdate", "newleaguesfound"), mAddedLeagueList.Count) + "\r\n");
			}
			else
			{
				LogLine(Language.GetString("liveupdate", "nonewleaguesfound") + "\r\n");
			}
			// Fired after mAddedLeagueList is set, so handlers can read AddedLeagueList.
			FireLiveUpdateStateChanged(LiveUpdateEvent.CheckForNewLeaguesFinished);
			mIsThreadRunning = false;
		}

		public bool IsLocalActiveListAvailable()
		{
			if (File.Exists(ActiveFullpath))
			{
				// Freshness goes by creation time: a copy created 7 hours ago is reused, one
				// created 9 hours ago is fetched again.
				return File.GetCreationTime(ActiveFullpath).AddHours(8d) > DateTime.Now;
			}
			return false;
		}

		public IList GetActiveList()
		{
			// A download also overwrites the local copy, which then counts as fresh for later
			// calls.
			XmlDocument xmlDoc = IsLocalActiveListAvailable() ? GetLocalXml(ActiveFullpath) : GetRemoteXml(cActiveListUrl, ActiveFullpath);
			return ParseActiveXml(xmlDoc);
		}

		public bool IsLocalArchiveListAvailable()
		{
			if (File.Exists(ArchiveFullpath))
			{
				return File.GetCreationTime(ArchiveFullpath).AddHours(8d) > DateTime.Now;
			}
			return false;
		}

		public IList GetArchiveList()
		{
			XmlDocument xmlDoc = IsLocalArchiveListAvailable() ? GetLocalXml(ArchiveFullpath) : GetRemoteXml(cArchiveListUrl, ArchiveFullpath);
			return ParseArchiveXml(xmlDoc);
		}

		public void DeleteLocalFiles()
		{
			File.Delete(ActiveFullpath);
			File.Delete(ArchiveFullpath);
		}

		private XmlDocument GetLocalXml(string filename)
		{
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, Load fetches no external DTDs or entities that the file names.
			xmlDoc.XmlResolver = null;
			// An absent file yields an empty document, which parses to an empty list.
			if (File.Exists(filename))
			{
				using (FileStream stream = new FileStream(filename, FileMode.Open))
				{
					xmlDoc.Load(stream);
				}
			}
			return xmlDoc;
		}

		private XmlDocument GetRemoteXml(string url, string filename)
		{
			XmlDocument xmlDoc = Utils.DownloadXmlDocument(url);
			// A null filename skips writing a local copy.
			if (filename != null)
			{
				using (FileStream stream = new FileStream(filename, FileMode.Create))
				{
					xmlDoc.Save(stream);
				}
			}
			return xmlDoc;
		}

		private IList ParseActiveXml(XmlDocument xmlDoc)
		{
			IList list = new ArrayList();
			// Each league element needs an integer id attribute and name and country child
			// elements; a missing or non-numeric one throws.
			foreach (XmlNode node in xmlDoc.GetElementsByTagName("league"))
			{
				DownloadableLeague league = new DownloadableLeague();
				league.Id = int.Parse(node.Attributes["id"].Value);
				league.Name = node["name"].InnerText;
				league.Country = node["country"].InnerText;
				list.Add(league);
			}
			return list;
		}

		private IList ParseArchiveXml(XmlDocument xmlDoc)
		{
			IList list = new ArrayList();
			ProcessArchiveNode(xmlDoc.DocumentElement, list, null);
			return list;
		}

		/// <summary>
		/// Walks the archive tree depth first and makes a TreeNode for every element, labelled by
		/// its name attribute; top-level elements go into nodeList and deeper ones under their
		/// parent's node, so nodeList holds only roots.
		/// </summary>
		private void ProcessArchiveNode(XmlNode node, IList nodeList, TreeNode parentTreeNode)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.NodeType == XmlNodeType.Element)
				{
					TreeNode treeNode = new TreeNode(childNode.Attributes["name"].Value);
					// HasChildNodes also counts text, so only an element with no child nodes at
					// all is a leaf and gets its id as Tag, with 0 passed as the fallback.
					if (!childNode.HasChildNodes)
					{
						treeNode.Tag = Utils.StringToInt32(childNode.Attributes["id"].Value, 0);
					}
					if (parentTreeNode == null)
					{
						nodeList.Add(treeNode);
					}
					else
					{
						parentTreeNode.Nodes.Add(treeNode);
					}
					ProcessArchiveNode(childNode, nodeList, treeNode);
				}
			}
		}

		/// <summary>
		/// Keeps the leagues in newList that oldList lacks, as judged by Contains and so by
		/// DownloadableLeague equality; with a null or empty old list it returns nothing, so a
		/// first check reports no new leagues rather than all of them.
		/// </summary>
		private IList CreateAddedLeagueList(IList oldList, IList newList)
		{
			IList addedList = new ArrayList();
			if (oldList != null && oldList.Count > 0 && newList != null)
			{
				foreach (DownloadableLeague league in newList)
				{
					if (!oldList.Contains(league))
					{
						addedList.Add(league);
					}
				}
			}
			return addedList;
		}
	}

	public class LeagueNotFoundException : Exception
	{
		public LeagueNotFoundException()
		{
		}

		public LeagueNotFoundException(string message) : base(message)
		{
		}
	}
}
