/*
 * Builds a fixed-size about dialog showing the version, a build date worked out from the assembly
 * version, license text, and the OS and runtime versions, with an OK button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

namespace GalroVik.TeamStats.UI
{
	/// <summary>
	/// About form
	/// </summary>
	public class AboutForm : Form
	{
		public AboutForm()
		{
			InitializeComponent();
		}
			
		private void InitializeComponent()
		{
			int formHeight = Screen.PrimaryScreen.WorkingArea.Height;
			
			Label labelVersion = new Label();
			labelVersion.Parent = this;
			labelVersion.Font = new Font("Tahoma", 12, FontStyle.Bold);
			labelVersion.Bounds = new Rectangle(8,16,216,24);
			labelVersion.Text = MainForm.cVersion;

			Label labelBuildDate = new Label();
			labelBuildDate.Parent = this;
			labelBuildDate.Font = new Font("Tahoma", 8, FontStyle.Regular);
			labelBuildDate.Bounds = new Rectangle(8,38,216,16);
			labelBuildDate.Text = "Build date: " + GetBuildDate().ToString();

			Label labelCopyright = new Label();
			labelCopyright.Parent = this;
			labelCopyright.Bounds = new Rectangle(8,64,216,16);
			labelCopyright.Text = "Copyright (c) 2004-07 John Sample";

			Label labelLicense = new Label();
			labelLicense.Parent = this;
			labelLicense.Bounds = new Rectangle(8,82,232,36);
			labelLicense.Text = "TeamStats is distributed under the\nGNU General Public License";

			Label labelWebsite = new Label();
			labelWebsite.Parent = this;
			labelWebsite.Bounds = new Rectangle(8,82+42,216,16);
			labelWebsite.Text = "http://www.sportsoft.example/teamstats";

			Label labelEmail = new Label();
			labelEmail.Parent = this;
			labelEmail.Bounds = new Rectangle(8,82+42+16+2,216,16);
			labelEmail.Text = Util.Language.GetString("aboutform", "email") + " support@sportsoft.example";
			
			Label labelMoreInfo = new Label();
			labelMoreInfo.Parent = this;
			labelMoreInfo.Font = new Font("Tahoma", 8, FontStyle.Regular);
			labelMoreInfo.Bounds = new Rectangle(150,formHeight-41,90,24);
			labelMoreInfo.Text = GetVersionString();

			Button buttonOk = new Button();
			buttonOk.Parent = this;
			buttonOk.Font = MainForm.cButtonFont;
			buttonOk.Bounds = new Rectangle(8,formHeight-36,60,20);
			buttonOk.Text = Util.Language.GetString("aboutform", "ok");
			buttonOk.DialogResult = DialogResult.OK;


			FormBorderStyle = FormBorderStyle.FixedDialog;
			ClientSize = new Size(234, formHeight-6);
			Text = Util.Language.GetString("aboutform", "title") + " TeamStats";
		}

		private DateTime GetBuildDate()
		{
			Version version = Assembly.GetExecutingAssembly().GetName().Version; 
			DateTime buildDate = new DateTime(2000, 1, 1); 

			// Build is added as days to the start of 2000 and Revision as two-second steps, so
			// Build 10 and Revision 1800 add ten days and one hour.
			buildDate = buildDate.AddDays(version.Build); 
			buildDate = buildDate.AddSeconds(version.Revision * 2); 

			return buildDate;
		}

		private string GetVersionString()
		{
			Version clrVersion = Environment.Version;
			Version osVersion = Environment.OSVersion.Version;
		
			return String.Format("OS: {0}.{1}.{2}\r\nCLR: {3}.{4}.{5}.{6}", osVersion.Major, osVersion.Minor, osVersion.Build, clrVersion.Major, clrVersion.Minor, clrVersion.Build, clrVersion.Revision);
		}		
	}
}
