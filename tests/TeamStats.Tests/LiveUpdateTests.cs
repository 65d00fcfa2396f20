using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GalroVik.TeamStats.Core;
using GalroVik.TeamStats.LiveUpdate;
using GalroVik.TeamStats.UI;
using Xunit;

namespace GalroVik.TeamStats.Tests
{
	/// <summary>
	/// Starts the league data server stand-in from stubs/ on a free port, and points the
	/// program at it with http_proxy, as the README does.
	/// </summary>
	public class LeagueServerFixture : IDisposable
	{
		private Process mServer;

		/// <summary>
		/// A port on this machine where nothing listens.
		/// </summary>
		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public LeagueServerFixture()
		{
			int port = FreePort();

			string exe = Path.GetFullPath(Path.Combine(Run.TestDirectory, "../../../../stubs/LeagueServer/bin/Debug/LeagueServer.exe"));
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + port);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			mServer = Process.Start(info);
			while (!mServer.StandardOutput.ReadLine().StartsWith("League server on port"))
			{
			}
			// The request lines it prints go on being read, so its output never fills up.
			Thread reader = new Thread(delegate() { mServer.StandardOutput.ReadToEnd(); });
			reader.IsBackground = true;
			reader.Start();
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
			// Forms opened without the main form find their texts loaded, as the main form does.
			Util.Language.GetInstance().Load();
		}

		public void Dispose()
		{
			mServer.Kill();
		}
	}

	/// <summary>
	/// A server on this machine, reached as the program's proxy, that gives every request the
	/// same XML reply a delay after the request came.
	/// </summary>
	class FixedReplyServer
	{
		public int Requests;
		public int Answered;
		public readonly IWebProxy Proxy;

		public FixedReplyServer(string xml, int delay)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Proxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			byte[] reply = Encoding.UTF8.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/xml\r\nConnection: close\r\n\r\n" + xml);
			Thread thread = new Thread(delegate()
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					{
						StreamReader reader = new StreamReader(client.GetStream());
						while (!string.IsNullOrEmpty(reader.ReadLine()))
						{
						}
						Requests++;
						Thread.Sleep(delay);
						client.GetStream().Write(reply, 0, reply.Length);
						Answered++;
					}
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}
	}

	public class LiveUpdateTests : IClassFixture<LeagueServerFixture>
	{
		static MainForm Start()
		{
			MainForm form = new MainForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		static void Settings(params int[] downloadList)
		{
			AppState.Instance.Load();
			foreach (int id in downloadList)
				AppState.Instance.DownloadLeagueList.Add(id);
			AppState.Instance.Save();
		}

		/// <summary>
		/// The check boxes of the select form, once its list is there.
		/// </summary>
		static CheckBox[] ListedLeagues(LiveUpdateSelectForm dialog)
		{
			Ui.WaitFor(delegate { return Ui.Field<Panel>(dialog, "mScrollPanelLeagues").Visible; });
			return Ui.Field<CheckBox[]>(dialog, "mCheckBoxLeague");
		}

		static void TickAndClose(LiveUpdateSelectForm dialog, params int[] boxes)
		{
			CheckBox[] checkBoxes = ListedLeagues(dialog);
			foreach (int box in boxes)
				checkBoxes[box].Checked = true;
			dialog.DialogResult = DialogResult.OK;
		}

		static object[] ComboLeagues(MainForm form)
		{
			return Ui.Items(Ui.Field<ComboBox>(form, "mComboBoxLeague").Items);
		}

		[Fact]
		public void SelectLeaguesShowsTheCurrentLeaguesAndKeepsTheTickedOnes()
		{
			Tests.Leagues.Clean();
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.WhenShown<LiveUpdateSelectForm>(delegate(LiveUpdateSelectForm dialog)
				{
					CheckBox[] boxes = ListedLeagues(dialog);
					Assert.Equal("England - Premier 2004-05", boxes[0].Text);
					Assert.Equal("Spain - Liga 2005", boxes[1].Text);
					Assert.Equal("Italy - Serie A 2005", boxes[2].Text);
					// The list's windows belong to the UI thread, which paints them.
					Assert.False(Ui.Field<Panel>(dialog, "mScrollPanelLeagues").InvokeRequired);
					Assert.False(boxes[2].InvokeRequired);
					TickAndClose(dialog, 0, 2);
				});
				Ui.Click(form, "mMenuItemSelectLeagues");
				Assert.True(new LeagueListManager().IsLocalActiveListAvailable());

				// Opened again, the form lists the saved list with the ticks kept.
				Ui.WhenShown<LiveUpdateSelectForm>(delegate(LiveUpdateSelectForm dialog)
				{
					CheckBox[] boxes = ListedLeagues(dialog);
					Assert.Equal(3, Ui.Field<Panel>(dialog, "mScrollPanelLeagues").Controls.Count);
					Assert.False(boxes[2].InvokeRequired);
					Assert.True(boxes[0].Checked && boxes[2].Checked);
					TickAndClose(dialog, 1);
				});
				ShowSlowly(new LiveUpdateSelectForm());
				form.Close();
			});
			AppState.Instance.Load();
			Assert.Equal(new object[] { 1, 3, 4 }, Ui.Items(AppState.Instance.DownloadLeagueList));
		}

		/// <summary>
		/// Shows a dialog as the menu does, on a device slow enough that a list read from the
		/// saved file is ready while the dialog is still getting its window.
		/// </summary>
		static void ShowSlowly(Form dialog)
		{
			bool held = false;
			dialog.VisibleChanged += delegate
			{
				if (!held)
				{
					held = true;
					Thread.Sleep(500);
				}
			};
			dialog.ShowDialog();
		}

		[Fact]
		public void DownloadSelectedFetchesTheSelectedLeaguesAndOffersTheNewOnes()
		{
			Tests.Leagues.Clean();
			Settings(1, 3);
			// The last sync saw the English and Spanish leagues only.
			File.WriteAllText(Path.Combine(Tests.Leagues.AppDir, "lastsyncactiveleagues.xml"),
				"<leagues><league id=\"1\"><name>Premier 2004-05</name><country>England</country></league>" +
				"<league id=\"3\"><name>Liga 2005</name><country>Spain</country></league></leagues>");
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.WhenShown<LiveUpdateSelectForm>(delegate(LiveUpdateSelectForm dialog)
				{
					Assert.Single(ListedLeagues(dialog));
					TickAndClose(dialog, 0);
				});
				// A tap on the middle of the toolbar's button, where its image shows.
				ToolBar toolBar = Ui.Field<ToolBar>(form, "mToolBar");
				MouseEventArgs tap = new MouseEventArgs(MouseButtons.Left, 1, toolBar.ButtonSize.Width / 2, toolBar.ButtonSize.Height / 2, 0);
				Ui.Call(toolBar, "OnMouseDown", tap);
				Ui.Call(toolBar, "OnMouseUp", tap);
				Assert.Equal(new object[] { "Liga", "Premier", "Serie A" }, Sorted(ComboLeagues(form)));
				form.Close();
			});
			Assert.Equal(new object[] { 1, 3, 4 }, Ui.Items(AppState.Instance.DownloadLeagueList));
		}

		static object[] Sorted(object[] items)
		{
			Array.Sort(items);
			return items;
		}

		[Fact]
		public void DownloadThisLeagueFetchesTheCurrentLeagueAgainOrFindsItIsNotHeld()
		{
			Tests.Leagues.Clean();
			// The server's Liga 2005 has four teams; the shown one two.
			Tests.Leagues.Make("Liga", 2005, false, new string[] { "Betis", "Sevilla" }, "1;2005-03-05;1;2;5;0");
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.Click(form, "mMenuItemDownloadThisLeague");
				Assert.True(form.Visible);
				TablePage page = Ui.Field<TablePage>(form, "mTabPageTable");
				Ui.Paint(page);
				ArrayList teams = Ui.Field<Table>(page, "mTable").TeamList;
				Assert.Equal(4, teams.Count);
				Assert.Equal("Barcelona", ((TableTeam)teams[0]).Name);
				Assert.Equal(6, ((TableTeam)teams[0]).Points);
				form.Close();

				League notHeld = Tests.Leagues.Make("Local", 2026, false, new string[] { "A", "B" });
				LiveUpdateDownloadForm download = new LiveUpdateDownloadForm(notHeld);
				download.ShowDialog();
				Assert.Equal(LiveUpdateDownloadForm.FormResult.LeagueNotFound, download.Result);
			});
		}

		[Fact]
		public void ArchiveShowsTheServersTreeAndDownloadsTheTickedLeagues()
		{
			Tests.Leagues.Clean();
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.WhenShown<LiveUpdateArchiveForm>(delegate(LiveUpdateArchiveForm dialog)
				{
					TreeView tree = Ui.Field<TreeView>(dialog, "mTreeView");
					Ui.WaitFor(delegate { return tree.Visible; });
					Assert.False(tree.InvokeRequired);
					Assert.Equal(3, tree.Nodes.Count);
					TreeNode england = tree.Nodes[0];
					Assert.Equal("England", england.Text);
					Assert.Equal("Premier 2003-04", england.Nodes[1].Text);

					// A tap on a group ticks its leagues and the count follows.
					england.Checked = true;
					Ui.Call(dialog, "TreeView_AfterCheck", tree, new TreeViewEventArgs(england, TreeViewAction.ByMouse));
					Assert.True(england.Nodes[1].Checked);
					Assert.Equal("2 league(s) selected", Ui.Field<Label>(dialog, "mLabelLeagueCount").Text);

					foreach (Control control in dialog.Controls)
						if (control is Button && control.Text == "Download")
							((Button)control).PerformClick();
				});
				Ui.Click(form, "mMenuItemDownloadArchive");
				Assert.Equal(new object[] { "Premier" }, ComboLeagues(form));
				Assert.Equal(new object[] { "2004-05", "2003-04" }, Ui.Items(Ui.Field<ComboBox>(form, "mComboBoxSeason").Items));

				// Opened again, the form shows the saved tree.
				Ui.WhenShown<LiveUpdateArchiveForm>(delegate(LiveUpdateArchiveForm dialog)
				{
					TreeView tree = Ui.Field<TreeView>(dialog, "mTreeView");
					Ui.WaitFor(delegate { return tree.Visible; });
					Assert.False(tree.InvokeRequired);
					Assert.Equal(3, tree.Nodes.Count);
					dialog.DialogResult = DialogResult.Cancel;
				});
				ShowSlowly(new LiveUpdateArchiveForm());
				form.Close();
			});
		}

		[Fact]
		public void LogShowsTheLastRunWithALinePerLeague()
		{
			Tests.Leagues.Clean();
			Settings(3, 4);
			Ui.Run(delegate
			{
				MainForm form = Start();
				Ui.Click(form, "mMenuItemDownloadSelected");
				string log = null;
				Ui.WhenShown<LiveUpdateLogForm>(delegate(LiveUpdateLogForm dialog)
				{
					foreach (Control control in dialog.Controls)
						if (control is TextBox)
							log = control.Text;
					dialog.DialogResult = DialogResult.OK;
				});
				Ui.Click(form, "mMenuItemLog");
				Assert.Contains("Liga05.ts...OK\r\nSerie A05.ts...OK\r\n", log);
				Assert.Contains("Live Update finished", log);
				form.Close();
			});
		}

		/// <summary>
		/// Runs the forms with the program's requests sent through the given proxy.
		/// </summary>
		static void RunThrough(IWebProxy through, ThreadStart body)
		{
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			WebRequest.DefaultWebProxy = through;
			try
			{
				Ui.Run(body);
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
			}
		}

		/// <summary>
		/// Opens the select and archive forms; each shows the no-connection text in place of its
		/// list.
		/// </summary>
		static void ListsSayNoConnection()
		{
			foreach (Form form in new Form[] { new LiveUpdateSelectForm(), new LiveUpdateArchiveForm() })
			{
				form.Show();
				TextBox info = Ui.Field<TextBox>(form, "mTextBoxInfo");
				Ui.WaitFor(delegate { return info.Text.StartsWith("No connection"); });
				Assert.Equal("No connection to the Live Update server.", info.Text);
				form.Close();
			}
		}

		[Fact]
		public void WithoutTheServerDownloadsReportNoConnectionAndTheListsSaySo()
		{
			Tests.Leagues.Clean();
			// Nothing listens at the proxy's port; without a proxy the server's name is not found.
			foreach (IWebProxy noServer in new IWebProxy[] { new WebProxy("http://127.0.0.1:" + LeagueServerFixture.FreePort()), new WebProxy() })
			{
				RunThrough(noServer, delegate
				{
					LiveUpdateDownloadForm download = new LiveUpdateDownloadForm(new object[] { 1 }, true);
					download.ShowDialog();
					Assert.Equal(LiveUpdateDownloadForm.FormResult.NoConnection, download.Result);
					ListsSayNoConnection();
				});
			}
		}

		[Fact]
		public void AServerThatAnswersNoListEndsTheDownloadAndTheListsSaySo()
		{
			Tests.Leagues.Clean();
			RunThrough(new FixedReplyServer("<leagues><league id=\"1\">", 0).Proxy, delegate
			{
				LiveUpdateDownloadForm download = new LiveUpdateDownloadForm(new object[] { 1 }, true);
				ArrayList threads = new ArrayList();
				Ui.Field<Label>(download, "mStatusLabel").TextChanged += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
				download.ShowDialog();
				Assert.Equal(LiveUpdateDownloadForm.FormResult.Ok, download.Result);
				Assert.Contains("Checking for new leagues...failed", AppState.Instance.LiveUpdateLog);
				// Every step's text came on the UI thread.
				Assert.Equal(5, threads.Count);
				foreach (int thread in threads)
					Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
				ListsSayNoConnection();
			});
		}

		[Fact]
		public void SelectLeaguesClosedBeforeItsListComesLeavesTheProgramRunning()
		{
			Tests.Leagues.Clean();
			FixedReplyServer slow = new FixedReplyServer("<leagues><league id=\"3\"><name>Liga 2005</name><country>Spain</country></league></leagues>", 300);
			RunThrough(slow.Proxy, delegate
			{
				LiveUpdateSelectForm select = new LiveUpdateSelectForm();
				select.Show();
				Ui.WaitFor(delegate { return slow.Requests > 0; });
				select.Close();
				Ui.WaitFor(delegate { return slow.Answered == 2; });
				Thread.Sleep(500);
				Assert.True(new LeagueListManager().IsLocalActiveListAvailable());
			});
		}

		[Fact]
		public void EarlierLiveUpdateFormListsTheLeaguesOnceFromTheUiThread()
		{
			Tests.Leagues.Clean();
			IList available = new ArrayList();
			foreach (string name in new string[] { "Liga 2005", "Serie A 2005" })
			{
				Util.DownloadableLeague league = new Util.DownloadableLeague();
				league.Id = available.Count + 3;
				league.Name = name;
				available.Add(league);
			}
			AppState.Instance.AvailableLeagueList = available;
			try
			{
				Ui.Run(delegate
				{
					LiveUpdateForm form = new LiveUpdateForm();
					form.Show();
					Panel panel = Ui.Field<Panel>(form, "mScrollPanelLeagues");
					Ui.WaitFor(delegate { return panel.Visible; });
					// Activated again, as when the user comes back to it.
					Ui.Call(form, "OnActivated", EventArgs.Empty);
					for (DateTime end = DateTime.Now.AddMilliseconds(500); DateTime.Now < end; Thread.Sleep(20))
						Application.DoEvents();
					Assert.Equal(2, panel.Controls.Count);
					Assert.False(panel.InvokeRequired);
					Assert.False(panel.Controls[1].InvokeRequired);
					form.Close();
				});
			}
			finally
			{
				AppState.Instance.AvailableLeagueList = null;
			}
		}
	}
}
