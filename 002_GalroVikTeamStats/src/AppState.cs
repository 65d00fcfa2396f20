using System;
using System.Collections;
using System.IO;
using System.Xml;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.Util;

namespace GalroVik.TeamStats
{
	/// <summary>
	/// The application's state, shared by the main form, its pages and the dialogs. The current
	/// league and season, the user's league order and the Live Update download list are kept in
	/// the settings file beside the program.
	/// </summary>
	public class AppState
	{
		private const string cSettingsFilename = "settings.xml";

		private static AppState sInstance = new AppState();

		private string mCurrentLeagueName;
		private string mCurrentSeason;
		private string mCurrentFilename;
		private string[] mLeagueNames = new string[0];
		private IList mDownloadLeagueList = new ArrayList();
		private IList mAvailableLeagueList;
		private LeagueViewMode mMode = LeagueViewMode.Table;
		private string mLiveUpdateLog = "";

		private AppState()
		{
		}

		public static AppState Instance
		{
			get { return sInstance; }
		}

		public string CurrentLeagueName
		{
			get { return mCurrentLeagueName; }
			set { mCurrentLeagueName = value; }
		}

		public string CurrentSeason
		{
			get { return mCurrentSeason; }
			set { mCurrentSeason = value; }
		}

		public string CurrentFilename
		{
			get { return mCurrentFilename; }
			set { mCurrentFilename = value; }
		}

		/// <summary>
		/// Read from the file on every call, so each caller gets its own team list to sort.
		/// </summary>
		public League CurrentLeague
		{
			get { return new League(new LeagueBinaryFile(mCurrentFilename)); }
		}

		public string[] LeagueNames
		{
			get { return mLeagueNames; }
			set { mLeagueNames = value; }
		}

		/// <summary>
		/// Ids (ints) of the leagues that Live Update downloads.
		/// </summary>
		public IList DownloadLeagueList
		{
			get { return mDownloadLeagueList; }
		}

		public IList AvailableLeagueList
		{
			get { return mAvailableLeagueList; }
			set { mAvailableLeagueList = value; }
		}

		public LeagueViewMode Mode
		{
			get { return mMode; }
			set { mMode = value; }
		}

		public string LiveUpdateLog
		{
			get { return mLiveUpdateLog; }
			set { mLiveUpdateLog = value; }
		}

		public void LiveUpdate_Log(object sender, string message)
		{
			lock (this)
			{
				mLiveUpdateLog += message;
			}
		}

		private string SettingsFullpath
		{
			get { return Path.Combine(Utils.AppDirectory, cSettingsFilename); }
		}

		/// <summary>
		/// Without a settings file every value keeps its empty default.
		/// </summary>
		public void Load()
		{
			mCurrentLeagueName = null;
			mCurrentSeason = null;
			mLeagueNames = new string[0];
			mDownloadLeagueList.Clear();
			if (!File.Exists(SettingsFullpath))
			{
				return;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(SettingsFullpath);
			XmlElement root = doc.DocumentElement;

			mCurrentLeagueName = root["currentleague"].InnerText;
			mCurrentSeason = root["currentseason"].InnerText;

			XmlNodeList leagues = root["leaguenames"].GetElementsByTagName("league");
			mLeagueNames = new string[leagues.Count];
			for (int i = 0; i < leagues.Count; i++)
			{
				mLeagueNames[i] = leagues[i].InnerText;
			}

			foreach (XmlNode node in root["downloadleagues"].GetElementsByTagName("id"))
			{
				mDownloadLeagueList.Add(Int32.Parse(node.InnerText));
			}
		}

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("settings");
			doc.AppendChild(root);

			AddElement(root, "currentleague", mCurrentLeagueName);
			AddElement(root, "currentseason", mCurrentSeason);

			XmlElement leagues = AddElement(root, "leaguenames", null);
			foreach (string name in mLeagueNames)
			{
				AddElement(leagues, "league", name);
			}

			XmlElement ids = AddElement(root, "downloadleagues", null);
			foreach (int id in mDownloadLeagueList)
			{
				AddElement(ids, "id", id.ToString());
			}

			doc.Save(SettingsFullpath);
		}

		private XmlElement AddElement(XmlElement parent, string name, string text)
		{
			XmlElement element = parent.OwnerDocument.CreateElement(name);
			if (text != null)
			{
				element.InnerText = text;
			}
			parent.AppendChild(element);
			return element;
		}
	}
}
