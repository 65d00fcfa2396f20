/*
 * Turns the form's parameters and a semicolon-separated match file into a League plus team and
 * match lists, then writes them as a binary league file. LoadData must run first. It validates the
 * parameters, reads teams and matches through LeagueSKVFile, applies bonus points, fills the
 * League header fields and collects warnings. GetDefaultFilename and Save then use the state it
 * left. Fatal problems are thrown as exceptions, while non-fatal ones accumulate in
 * mWarningMessage.
 */
using System.IO;
using System.Collections;
using System.Collections.Specialized;

using GalroVik.TeamStats.Core;

namespace GalroVik.TSCreate
{
	public class TSFile
	{
        /// <summary>
        /// These widths match the character counts LeagueBinaryFile reserves for league and team
        /// names.
        /// </summary>
        public const int cLeagueNameLength = 16;
        public const int cTeamNameLength = 10;

        private League mLeague;
        private ArrayList mArrTeams;
        private ArrayList mArrMatches;

        /// <summary>
        /// Each warning is followed by '|', e.g. 'A|B|'; the Warnings property splits them back
        /// apart.
        /// </summary>
        private string mWarningMessage = "";
		
        public TSFile()
        {}

        public string[] Warnings
        {
            get 
            {
                // 'A|B|' loses its final '|' and splits into {'A','B'}; with no warnings an empty
                // array is returned rather than {''}.
                if (mWarningMessage != "")
                    return mWarningMessage.TrimEnd('|').Split('|');
                else
                    return new string[0];
            }
        }

        /// <summary>
        /// Any parse failure, including null, empty text or overflow, yields the default; e.g. an
        /// empty win box gives 3.
        /// </summary>
        private int StringToInt(string s, int defaultValue)
        {
            try
            {
                return int.Parse(s);
            }
            catch
            {
                return defaultValue;
            }
        }

        private void ValidateParams(NameValueCollection props)
        {
            if (props["matchfile"] == null || props["matchfile"].Trim().Length == 0)
            {
                throw new System.ArgumentException("You must specify a match file.");
            }

            if (props["leaguename"] == null || props["leaguename"].Trim().Length == 0)
            {
                throw new System.ArgumentException("You must specify a league name.");
            }
            
            // Checked after trimming, so surrounding spaces don't count toward the 16.
            if (props["leaguename"].Trim().Length > cLeagueNameLength)
            {
                throw new System.ArgumentException("The league name cannot be longer than " + cLeagueNameLength + " characters.");
            }
        }

        private NameValueCollection GetPointParams(NameValueCollection props)
        {
            NameValueCollection pointParams = new NameValueCollection();

            foreach(string s in props.AllKeys)
            {
                if (s.StartsWith("points"))
                {
                    // Each 'points…' value must look like 'TeamName;N'; the part before ';'
                    // becomes the key, and a value without ';' throws.
                    string[] vals = props[s].Split(';');
                    pointParams.Add(vals[0], vals[1]);
                }
            }

            return pointParams;
        }

        public void LoadData(NameValueCollection props)
        {
            ValidateParams(props);

            LeagueSKVFile file = new LeagueSKVFile(props["matchfile"]);

            mArrTeams = file.LoadTeams(null);
            mArrMatches = file.LoadMatches(null);
            NameValueCollection pointParams = GetPointParams(props);

            // Counted after parsing, so the limit applies to the distinct team names found in the
            // file.
            if (mArrTeams.Count < 2 || mArrTeams.Count > 32)
            {
                throw new System.ArgumentException("The league can contain between 2 and 32 teams. This league contains " + mArrTeams.Count + " teams.");
            }

            foreach(Team team in mArrTeams)
            {
                if (team.Name.Length > cTeamNameLength)
                {
                    // Only a warning; the name is kept in full here, e.g. 'Northampton' (11
                    // characters) is reported as 'Northampto'.
                    mWarningMessage += team.Name + " will be truncated to " + team.Name.Substring(0, cTeamNameLength) + "|";
                }

                foreach(string s in pointParams.AllKeys)
                {
                    if (s == team.Name)
                    {
                        // Matched by exact name; a non-numeric value gives 0 bonus points.
                        team.BonusPoints = StringToInt(pointParams[s], 0);
                    }
                }
            }

            mLeague = new League();
            mLeague.Name = props["leaguename"].Trim();
            mLeague.WinPoints = StringToInt(props["winpoints"], 3);
            mLeague.DrawPoints = StringToInt(props["drawpoints"], 1);
            mLeague.LossPoints = StringToInt(props["losspoints"], 0);
            mLeague.TableLines = 0;

            int tableLine;
            tableLine = StringToInt(props["line1"], 0);
            // Position p sets bit p-1, so line1=3 and line2=5 give 4|16 = 20; a position of 0, a
            // blank box or one above the team count is ignored.
            if (tableLine > 0 && tableLine <= mArrTeams.Count) mLeague.TableLines |= (long)System.Math.Pow(2, tableLine - 1);
            tableLine = StringToInt(props["line2"], 0);
            if (tableLine > 0 && tableLine <= mArrTeams.Count) mLeague.TableLines |= (long)System.Math.Pow(2, tableLine - 1);
            tableLine = StringToInt(props["line3"], 0);
            if (tableLine > 0 && tableLine <= mArrTeams.Count) mLeague.TableLines |= (long)System.Math.Pow(2, tableLine - 1);
            tableLine = StringToInt(props["line4"], 0);
            if (tableLine > 0 && tableLine <= mArrTeams.Count) mLeague.TableLines |= (long)System.Math.Pow(2, tableLine - 1);

            mLeague.TableSort = (TableSortMethod)StringToInt(props["tablesort"], 0);
            mLeague.TeamCount = mArrTeams.Count;
            mLeague.MatchCount = mArrMatches.Count;
            mLeague.PlayedMatchCount = 0;
            mLeague.RoundCount = 1;

            // The bounds start outside any real year so the first match sets both.
            int fromYear = 9999;
            int toYear = 0;
            // RoundCount ends as the highest round, at least 1; PlayedMatchCount counts matches
            // that have goals.
            foreach (Match match in mArrMatches)
            {
                if (match.Round > mLeague.RoundCount)
                    mLeague.RoundCount = match.Round;

                if (match.Date.Year < fromYear)
                    fromYear = match.Date.Year;

                if (match.Date.Year > toYear)
                    toYear = match.Date.Year;

                if (match.IsPlayed)
                    mLeague.PlayedMatchCount++;
            }

            // A season over two calendar years is stored as its first year plus IsSplit: matches
            // in 2004 and 2005 give Year 2004 and IsSplit true. With no matches, Year stays 9999
            // and IsSplit is true.
            mLeague.Year = fromYear;
            mLeague.IsSplit = (fromYear != toYear);
        }

        public string GetDefaultFilename()
        {
            string filename = null;

            if (mLeague != null)
            {
                // Only the file-name part is kept, e.g. 'Liga0405.ts', without the program
                // directory CreateFullFilename adds; before LoadData the result is null.
                string fullfile = LeagueBinaryFile.CreateFullFilename(mLeague.Name, mLeague.Year, mLeague.IsSplit);
                filename = Path.GetFileName(fullfile);
            }
            
            return filename;
        }

        /// <summary>
        /// Uses the bare default name, so the path resolves against the current directory.
        /// </summary>
        public void Save()
        {
            Save(GetDefaultFilename());
        }

        public void Save(string filename)
        {
            // The header goes first; team and match records are then placed at offsets derived
            // from the header size and TeamCount.
            LeagueBinaryFile leagueFile = new LeagueBinaryFile(filename);
            leagueFile.SaveHeader(mLeague);
            leagueFile.SaveTeams(mLeague, mArrTeams);
            leagueFile.SaveMatches(mLeague, mArrMatches);
        }
	}
}
