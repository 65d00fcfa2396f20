/*
 * Looks up localized strings and numbers in one shared language.xml in the application directory,
 * organised as section elements that hold item elements. Load must run before lookups. Until then
 * every lookup falls back to its default.
 */
using System;
using System.Xml;
using System.IO;

namespace GalroVik.TeamStats.Util
{
	public class Language
	{
		const string cLanguageFilename = "language.xml";

		private static Language sInstance = new Language();

		private XmlDocument mLangDoc;

		private Language()
		{
		}

		public static Language GetInstance()
		{
			return sInstance;
		}

		public void Load()
		{
			mLangDoc = new XmlDocument();
			mLangDoc.Load(Path.Combine(Utils.AppDirectory, cLanguageFilename));
		}

		/// <summary>
		/// A missing section or item makes the node list return null, which leads to the caught
		/// NullReferenceException and a null result. A document that was never loaded ends the same
		/// way.
		/// </summary>
		public object GetValue(string section, string item)
		{
			try {
				XmlElement sectionElement = (XmlElement) mLangDoc.GetElementsByTagName(section)[0];
				return sectionElement.GetElementsByTagName(item)[0].InnerText;
			}
			catch (NullReferenceException) {
				return null;
			}
		}

		public static string GetString(string section, string item)
		{
			object ret = sInstance.GetValue(section, item);
			if (ret == null) {
				// Missing text shows up as the item key between dashes, for example "-ok-",
				// instead of failing.
				return "-" + item + "-";
			}
			else {
				return (string) ret;
			}
		}

		public static int GetNumber(string section, string item)
		{
			object ret = sInstance.GetValue(section, item);
			if (ret == null) {
				return 0;
			}
			else {
				// A missing number gives 0, but text that is not an integer throws
				// FormatException.
				return Int32.Parse((string) ret);
			}
		}
	}
}
