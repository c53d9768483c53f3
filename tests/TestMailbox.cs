/*
 * Writes small mbox sources into a private temp folder, runs Manager on them and turns what it
 * writes back into plain values for assertions. Params and NewManager build the run inputs and
 * event hooks, and Run ties the two together. Event results gather into MailCounts, Percentages
 * and SizeInMB while Manager runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MailMigrationWizard.Classes;
using MailMigrationWizard.Model;
using MimeKit;
using SYSLocalLibrary;

namespace MailMigrationWizard.Tests
{
    /// <summary>
    /// Makes mbox files and runs Manager on them as the second step does.
    /// </summary>
    internal class TestMailbox
    {
        /// <summary>
        /// The GUID suffix gives each instance its own folder, so tests never see each other's
        /// files; Dest sits inside it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mmw-" + Guid.NewGuid().ToString("N"));
        public string Dest { get { return Path.Combine(Folder, "Dest"); } }
        public readonly List<int> MailCounts = new List<int>();
        public readonly List<int> Percentages = new List<int>();
        /// <summary>
        /// Stays at -1 until a file-record event arrives, so a test can tell whether one fired.
        /// </summary>
        public float SizeInMB = -1;
        /// <summary>
        /// Number of padding characters added to every message after the first, enough to give the
        /// output a non-zero size.
        /// </summary>
        public int PaddingLength = 1000;

        public TestMailbox()
        {
            // Manager and the ResourceFile constants read by tests need the resource manager set
            // first.
            ResourceFile.ResourceStrManager = new ClassResourceManager();
            Directory.CreateDirectory(Dest);
        }

        /// <summary>
        /// Writes an mbox file of messages "Subject 1".. dated in the given years; the first body holds a quoted "From " line.
        /// </summary>
        public string MakeMbox(string p_strName, params int[] p_iArrYears)
        {
            StringBuilder objBuilder = new StringBuilder();
            for (int i = 0; i < p_iArrYears.Length; i++)
            {
                // The "From " separator line opens each message and repeats the year of its Date
                // header.
                objBuilder.Append("From sender@example.com Mon Jan  1 00:00:00 " + p_iArrYears[i] + "\n");
                objBuilder.Append("From: sender@example.com\nTo: user@example.com\nSubject: Subject " + (i + 1) + "\n");
                objBuilder.Append("Date: Tue, 15 Jan " + p_iArrYears[i] + " 10:00:00 +0000\nMessage-Id: <" + (i + 1) + "@example.com>\n\n");
                // Messages after the first get a padding block, and a blank line ends every
                // message before the next separator.
                objBuilder.Append(i == 0 ? ">From here on the body.\nLine two.\n\n" : "Body " + (i + 1) + ".\n" + Padding(i) + "\n\n");
            }
            string strPath = Path.Combine(Folder, p_strName);
            File.WriteAllText(strPath, objBuilder.ToString());
            return strPath;
        }

        private string Padding(int p_iSeed)
        {
            // Seeding with the message index makes the padding identical on every run. With i % 76
            // == 0, a newline follows every 75 letters, so 1000 characters hold 13 line breaks.
            Random objRandom = new Random(p_iSeed);
            StringBuilder objBuilder = new StringBuilder();
            for (int i = 1; i <= PaddingLength; i++)
                objBuilder.Append(i % 76 == 0 ? '\n' : (char)('a' + objRandom.Next(26)));
            return objBuilder.ToString();
        }

        public static FilterOptions AllMail()
        {
            FilterOptions objOptions = new FilterOptions();
            // Only MailSelected is set; every other filter keeps the defaults of a new
            // FilterOptions.
            objOptions.MailSelected = true;
            return objOptions;
        }

        public ExportThreadParams Params(string p_strSource, FilterOptions p_objOptions)
        {
            ExportThreadParams objParams = new ExportThreadParams();
            objParams.SourceFilePath = p_strSource;
            objParams.DestFolderPath = Dest;
            objParams.FilterOptions = p_objOptions;
            return objParams;
        }

        public Manager NewManager(Target p_objTarget)
        {
            Manager objManager = new Manager(Source.NSF, p_objTarget, true);
            // Only updates for the FinalRepMails column are kept, which gives the running mail
            // count.
            objManager.eUpdateCount += (iCount, strColumn, strUser, lSeconds) => { if (strColumn == "FinalRepMails") MailCounts.Add(iCount); };
            objManager.eUpdatePercentage += (iPercent, strUser, lSeconds) => Percentages.Add(iPercent);
            // Every file-record event overwrites the size, so after a run it holds the last value
            // reported.
            objManager.eUpdateFileRecord += (strPath, lSeconds, fSize) => SizeInMB = fSize;
            return objManager;
        }

        public Manager Run(Target p_objTarget, ExportThreadParams p_objParams)
        {
            Manager objManager = NewManager(p_objTarget);
            objManager.StartMigration(p_objParams);
            return objManager;
        }

        public static List<MimeMessage> ReadMbox(string p_strPath)
        {
            List<MimeMessage> objMessages = new List<MimeMessage>();
            using (FileStream objStream = File.OpenRead(p_strPath))
            {
                // An empty file yields no messages without the parser being started.
                if (objStream.Length == 0)
                    return objMessages;
                MimeParser objParser = new MimeParser(objStream, MimeFormat.Mbox);
                while (!objParser.IsEndOfStream)
                    objMessages.Add(objParser.ParseMessage());
            }
            return objMessages;
        }

        public static List<string> Subjects(IEnumerable<MimeMessage> p_objMessages)
        {
            return p_objMessages.Select(m => m.Subject).ToList();
        }

        /// <summary>
        /// The data rows of the folder report (or, with p_bFail, of the fail report) written in Dest.
        /// </summary>
        public string[] ReportRows(bool p_bFail)
        {
            // Single throws unless exactly one CSV in Dest matches, so Dest must hold one folder
            // report and one fail report. Skip(1) drops the header row.
            string strFile = Directory.GetFiles(Dest, "*.csv").Single(f => f.EndsWith("_FailReport.csv") == p_bFail);
            return File.ReadAllLines(strFile).Skip(1).ToArray();
        }
    }
}
