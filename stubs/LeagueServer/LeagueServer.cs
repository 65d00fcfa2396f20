// Stand-in for the Live Update league data server (www.leaguedata.example, www.leagues.example).
// At start it makes its league files with TSCreateCmd from the match and parameter files in data/,
// then answers on http://*:PORT/ what TeamStats asks for through http_proxy=http://127.0.0.1:PORT:
//   /                                        the connection test
//   /soccerdb/export/liveupdateleagues.php   the active leagues of data/leagues.xml
//   /soccerdb/export/completegrouplist.php   every league, grouped by country
//   /soccerdb/util/ppccreate.php?id=N or ?name=NAME&year=YEAR   a league file
// Usage: mono LeagueServer.exe [PORT]   (8631 when none is given)
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using GalroVik.TeamStats.Core;

namespace GalroVik.TeamStats.Stubs
{
	class LeagueServer
	{
		class HeldLeague
		{
			public int Id;
			public string Country;
			public bool Active;
			public string Filename;
			public League League;
		}

		static ArrayList sLeagues = new ArrayList();

		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8631;
			string home = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			MakeLeagues(Path.Combine(home, "data"), Path.Combine(home, "files"));

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://*:" + port + "/");
			listener.Start();
			Console.WriteLine("League server on port " + port + ", " + sLeagues.Count + " leagues");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Answer(context.Request, context.Response);
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
				}
				context.Response.Close();
			}
		}

		/// <summary>
		/// Runs TSCreateCmd on each league's parameter file in a folder of its own, and reads the
		/// header of the league file it writes there.
		/// </summary>
		static void MakeLeagues(string dataDir, string filesDir)
		{
			string tsCreateCmd = Path.Combine(Path.GetDirectoryName(dataDir), "TSCreateCmd.exe");
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(dataDir, "leagues.xml"));
			foreach (XmlElement element in doc.GetElementsByTagName("league"))
			{
				HeldLeague held = new HeldLeague();
				held.Id = int.Parse(element.GetAttribute("id"));
				held.Country = element.GetAttribute("country");
				held.Active = element.GetAttribute("active") == "true";

				string dir = Path.Combine(filesDir, held.Id.ToString());
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
				Directory.CreateDirectory(dir);
				string parameters = Path.Combine(dataDir, element.GetAttribute("params"));
				// TSCreateCmd reads the match file and writes the league file in its working folder.
				foreach (string line in File.ReadAllLines(parameters))
				{
					if (line.StartsWith("matchfile="))
						File.Copy(Path.Combine(dataDir, line.Substring(10).Trim()), Path.Combine(dir, line.Substring(10).Trim()));
				}
				Environment.CurrentDirectory = dir;
				AppDomain.CurrentDomain.ExecuteAssembly(tsCreateCmd, new string[] { parameters });

				held.Filename = Directory.GetFiles(dir, "*.ts")[0];
				held.League = new League(new LeagueBinaryFile(held.Filename));
				sLeagues.Add(held);
			}
		}

		static void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			string path = request.Url.AbsolutePath;
			Console.WriteLine(request.HttpMethod + " " + request.Url);
			if (path == "/soccerdb/export/liveupdateleagues.php")
			{
				StringBuilder xml = new StringBuilder("<leagues>");
				foreach (HeldLeague held in sLeagues)
				{
					if (held.Active)
						xml.AppendFormat("<league id=\"{0}\"><name>{1}</name><country>{2}</country></league>",
							held.Id, Escape(held.League.FullName), Escape(held.Country));
				}
				Send(response, "text/xml", Encoding.UTF8.GetBytes(xml.Append("</leagues>").ToString()));
			}
			else if (path == "/soccerdb/export/completegrouplist.php")
			{
				Send(response, "text/xml", Encoding.UTF8.GetBytes(GroupList()));
			}
			else if (path == "/soccerdb/util/ppccreate.php")
			{
				HeldLeague held = Find(request.QueryString["id"], request.QueryString["name"], request.QueryString["year"]);
				if (held == null)
				{
					Send(response, "text/plain", Encoding.UTF8.GetBytes("No such league."));
					return;
				}
				response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(held.Filename) + "\"");
				Send(response, "application/x-teamstats", File.ReadAllBytes(held.Filename));
			}
			else if (path == "/")
			{
				Send(response, "text/plain", Encoding.UTF8.GetBytes("League server stand-in"));
			}
			else
			{
				response.StatusCode = 404;
			}
		}

		/// <summary>
		/// Countries are the groups, in the order they first come; their leagues are the leaves.
		/// </summary>
		static string GroupList()
		{
			ArrayList countries = new ArrayList();
			foreach (HeldLeague held in sLeagues)
			{
				if (!countries.Contains(held.Country))
					countries.Add(held.Country);
			}

			StringBuilder xml = new StringBuilder("<grouplist>");
			foreach (string country in countries)
			{
				xml.AppendFormat("<group name=\"{0}\">", Escape(country));
				foreach (HeldLeague held in sLeagues)
				{
					if (held.Country == country)
						xml.AppendFormat("<league name=\"{0}\" id=\"{1}\"/>", Escape(held.League.FullName), held.Id);
				}
				xml.Append("</group>");
			}
			return xml.Append("</grouplist>").ToString();
		}

		static HeldLeague Find(string id, string name, string year)
		{
			foreach (HeldLeague held in sLeagues)
			{
				if (id != null ? held.Id.ToString() == id
					: held.League.Name == name && held.League.Year.ToString() == year)
					return held;
			}
			return null;
		}

		static void Send(HttpListenerResponse response, string contentType, byte[] body)
		{
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}

		static string Escape(string s)
		{
			return System.Security.SecurityElement.Escape(s);
		}
	}
}
