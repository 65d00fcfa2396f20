/*
 * Checks that the two league makers write a league file that TeamStats' League opens. The console
 * maker is reached through the tscreatecmd alias and the forms maker through tscreate. Each test
 * makes a fresh folder holding the same match file and makes it the working folder, since
 * parameter files name the match file relatively and the form saves there. The console program
 * runs in process through its entry point, with console output captured. The form is driven
 * through Ui, as in the main form tests.
 */
extern alias tscreate;
extern alias tscreatecmd;

using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using GalroVik.TeamStats.Core;
using Xunit;
using CmdTSFile = tscreatecmd::GalroVik.TSCreate.TSFile;
using FormTSFile = tscreate::GalroVik.TSCreate.TSFile;
using TSCreateForm = tscreate::GalroVik.TSCreate.MainForm;

namespace GalroVik.TeamStats.Tests
{
	/// <summary>
	/// TSCreateCmd and TSCreate turn a match file into a league file that TeamStats opens.
	/// </summary>
	public class TSCreateTests
	{
		/// <summary>
		/// Teams are given by full name. Round 2 falls in 2006, giving a split 2005-06 season, and
		/// Hertha v Bayern has no goals.
		/// </summary>
		const string cMatches =
			"1;2005-08-14;Borussia Dortmund;Hertha;2;1\n" +
			"1;2005-08-14;Bayern;Werder;1;1\n" +
			"2;2006-01-21;Hertha;Bayern;;\n" +
			"2;2006-01-21;Werder;Borussia Dortmund;0;3\n";

		/// <summary>
		/// A folder holding the match file, made the working folder as a user's shell would be.
		/// </summary>
		static string Folder(string name)
		{
			string dir = Run.NewDirectory(name);
			File.WriteAllText(Path.Combine(dir, "matches.txt"), cMatches);
			// Relative paths in the parameter files, and the form's save, resolve against this
			// folder.
			Environment.CurrentDirectory = dir;
			return dir;
		}

		static string TSCreateCmd(params string[] args)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				// The arguments go in as the entry point's one string array; the console is
				// restored in finally even if the call throws.
				typeof(CmdTSFile).Assembly.EntryPoint.Invoke(null, new object[] { args });
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		static string Names(Table table)
		{
			string names = "";
			foreach (TableTeam team in table.TeamList)
				names += (names.Length > 0 ? " " : "") + team.Name + ":" + team.Points;
			return names;
		}

		[Fact]
		public void TSCreateCmdMakesALeagueFileThatTeamStatsOpens()
		{
			string dir = Folder("cmd");
			File.WriteAllText(Path.Combine(dir, "params.txt"),
				"matchfile=matches.txt\nleaguename=Bundes\nwinpoints=3\ndrawpoints=1\nlosspoints=0\n" +
				"tablesort=goaldiff_wins\nline1=1\nline2=3\npoints1=Hertha;2\n");

			string output = TSCreateCmd("params.txt");

			// Names are cut to ten characters, and each cut is reported.
			Assert.Contains("Borussia Dortmund will be truncated to Borussia D", output);
			Assert.Contains("Created Bundes0506.ts", output);
			League league = new League(new LeagueBinaryFile(Path.Combine(dir, "Bundes0506.ts")));
			Assert.Equal("Bundes 2005-06", league.FullName);
			Assert.Equal(TableSortMethod.GoalDiff_Wins, league.TableSort);
			Assert.Equal(new int[] { 1, 3 }, league.GetTableLines());
			// With 3 points a win and Hertha's 2 bonus: Borussia D has 6 from two wins and Hertha
			// 2. Bayern and Werder have 1 each, with Bayern ahead on goal difference, 0 against
			// -3.
			Assert.Equal("Borussia D:6 Hertha:2 Bayern:1 Werder:1", Names(new Table(league, true, true, true, -1)));
		}

		[Fact]
		public void TSCreateCmdReportsWhatIsMissing()
		{
			string dir = Folder("cmd-errors");
			// Without arguments, then without a league name, then without a match file, each error
			// follows the same heading.
			Assert.Contains("Guru meditation:\nParameter file not specified.", TSCreateCmd());

			File.WriteAllText(Path.Combine(dir, "noname.txt"), "matchfile=matches.txt\n");
			Assert.Contains("Guru meditation:\nYou must specify a league name.", TSCreateCmd("noname.txt"));

			File.WriteAllText(Path.Combine(dir, "nomatches.txt"), "leaguename=Bundes\n");
			Assert.Contains("Guru meditation:\nYou must specify a match file.", TSCreateCmd("nomatches.txt"));

			// Hertha plays itself, so the file holds one team, below the least of 2.
			File.WriteAllText(Path.Combine(dir, "one.txt"), "1;2005-08-14;Hertha;Hertha;1;1\n");
			File.WriteAllText(Path.Combine(dir, "oneteam.txt"), "matchfile=one.txt\nleaguename=Bundes\n");
			Assert.Contains("between 2 and 32 teams. This league contains 1 teams.", TSCreateCmd("oneteam.txt"));
			// None of the failing runs leaves a league file.
			Assert.Empty(Directory.GetFiles(dir, "*.ts"));
		}

		[Fact]
		public void TSCreateFormWritesTheLeagueFileWithTheChosenSortRule()
		{
			string dir = Folder("form");
			Ui.Run(delegate
			{
				TSCreateForm form = new TSCreateForm();
				form.Show();
				Ui.Field<TextBox>(form, "textBoxLeagueName").Text = "Bundes";
				Ui.Field<TextBox>(form, "textBoxMatchfile").Text = Path.Combine(dir, "matches.txt");
				Ui.Field<TextBox>(form, "textBoxLine1").Text = "2";
				ComboBox sort = Ui.Field<ComboBox>(form, "comboBoxTableSort");
				// Index 1 is goal difference, then wins, and is saved as GoalDiff_Wins.
				sort.SelectedIndex = 1;
				Assert.Equal("Goal difference, wins", sort.SelectedItem);

				// The warnings come first, then the save dialog, saving in the working folder under
				// the name it suggests.
				Ui.WhenShown<Form>(delegate(Form warnings)
				{
					Assert.Equal("Guru meditation", warnings.Text);
					// The save handler is set up inside the warnings handler, before the warnings
					// box closes, so it answers the next form shown.
					Ui.WhenShown<Form>(delegate(Form save)
					{
						foreach (Control control in save.Controls)
							if (control is Button && control.Text == "Save")
								((Button)control).PerformClick();
					});
					warnings.DialogResult = DialogResult.OK;
				});
				Ui.Click(form, "buttonCreate");
				form.Close();
			});
			League league = new League(new LeagueBinaryFile(Path.Combine(dir, "Bundes0506.ts")));
			Assert.Equal(TableSortMethod.GoalDiff_Wins, league.TableSort);
			Assert.Equal(new int[] { 2 }, league.GetTableLines());
		}

		[Fact]
		public void MatchFileParametersGiveTeamsResultsPointsLinesAndSeason()
		{
			string dir = Folder("rules");
			NameValueCollection props = new NameValueCollection();
			props.Add("matchfile", "matches.txt");
			props.Add("leaguename", "Bundes");
			// Only winpoints is given: draw and loss points come out as 1 and 0, and with no
			// tablesort the sort is GoalDiff_GoalsFor.
			props.Add("winpoints", "2");
			props.Add("line1", "4");
			props.Add("line2", "5");
			// Bayern, the third team to appear, gets -1, checked as GetTeam(2) below.
			props.Add("points1", "Bayern;-1");
			FormTSFile file = new FormTSFile();
			file.LoadData(props);
			Assert.Equal("Bundes0506.ts", file.GetDefaultFilename());
			file.Save(Path.Combine(dir, file.GetDefaultFilename()));

			League league = new League(new LeagueBinaryFile(Path.Combine(dir, "Bundes0506.ts")));
			Assert.True(league.IsSplit);
			Assert.Equal(2005, league.Year);
			Assert.Equal(2, league.RoundCount);
			Assert.Equal(4, league.MatchCount);
			// Three of the four matches have goals.
			Assert.Equal(3, league.PlayedMatchCount);
			Assert.Equal(new int[] { 2, 1, 0 }, new int[] { league.WinPoints, league.DrawPoints, league.LossPoints });
			// Line 5 is past the fourth team and marks nothing.
			Assert.Equal(new int[] { 4 }, league.GetTableLines());
			Assert.Equal(TableSortMethod.GoalDiff_GoalsFor, league.TableSort);

			// Teams are numbered as they first come; names are cut to ten characters.
			string[] names = { "Borussia D", "Hertha", "Bayern", "Werder" };
			for (int i = 0; i < names.Length; i++)
				Assert.Equal(names[i], league.GetTeam(i).Name);
			Assert.Equal(-1, league.GetTeam(2).BonusPoints);
			Match unplayed = (Match)league.GetMatches(false)[2];
			Assert.False(unplayed.IsPlayed);
			Assert.Equal("Hertha", unplayed.HomeTeamName);
			Assert.Equal(new DateTime(2006, 1, 21), unplayed.Date);
			// At 2 points a win: Borussia D 4, Werder 1 from its draw, then Bayern 1 - 1 = 0,
			// ahead of Hertha 0 on goal difference.
			Assert.Equal("Borussia D:4 Werder:1 Bayern:0 Hertha:0", Names(new Table(league, true, true, true, -1)));

			// One calendar year is no split season.
			File.WriteAllText(Path.Combine(dir, "matches.txt"), "1;2005-08-14;Bayern;Werder;1;1\n");
			file = new FormTSFile();
			// The same parameters read the rewritten file, whose one match in 2005 gives a
			// single-year name.
			file.LoadData(props);
			Assert.Equal("Bundes05.ts", file.GetDefaultFilename());
		}
	}
}
