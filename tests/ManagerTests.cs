/*
 * Runs Manager directly on mbox files made by TestMailbox, then checks the written mbox, the two
 * CSV reports and the progress events. Each test builds a fresh TestMailbox, so its source and
 * output live in a folder of its own. Results are read right after Run or StartMigration returns,
 * which relies on the migration having finished by then. The last test only queries the writer
 * lookup through MMWriterManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MailMigrationWizard.Classes;
using MailMigrationWizard.Model;
using Xunit;

namespace MailMigrationWizard.Tests
{
    public class ManagerTests
    {
        /// <summary>
        /// The Temp folder next to the built assembly. The first test expects no .eml files left
        /// there once a migration ends.
        /// </summary>
        private static string TempFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Manager).Assembly.Location), "Temp"); }
        }

        [Fact]
        public void MigratesAnMboxFileToMboxWithItsReports()
        {
            TestMailbox objBox = new TestMailbox();
            string strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2021, 2021);

            objBox.Run(Target.MBOX, objBox.Params(strSource, TestMailbox.AllMail()));

            // Output goes into a folder named after the source without its extension, holding a
            // .mbox file of the same name.
            string strMbox = Path.Combine(objBox.Dest, "Inbox", "Inbox.mbox");
            Assert.Equal(new[] { "Subject 1", "Subject 2", "Subject 3" }, TestMailbox.Subjects(TestMailbox.ReadMbox(strMbox)));
            // The body line that reads ">From" in the source is expected as ">>From" in the
            // output, one quoting level added on write.
            Assert.Contains("\n>>From here on the body.", File.ReadAllText(strMbox));
            // The folder report holds one row for Inbox with 3, 3 and 0, and the fail report holds
            // only its header.
            Assert.Equal(new[] { "Inbox,3,3,0" }, objBox.ReportRows(false));
            Assert.Empty(objBox.ReportRows(true));
            // FinalRepMails updates carry a running count, one per message, and the last
            // percentage reported is 100.
            Assert.Equal(new[] { 1, 2, 3 }, objBox.MailCounts);
            Assert.Equal(100, objBox.Percentages.Last());
            Assert.True(objBox.SizeInMB > 0);
            Assert.Empty(Directory.GetFiles(TempFolder, "*.eml"));
        }

        [Fact]
        public void DemoVersionExportsTwentyFiveMails()
        {
            TestMailbox objBox = new TestMailbox();
            // Thirty messages go in, but only 25 are expected in the output; the cap comes from
            // the Manager that NewManager builds.
            string strSource = objBox.MakeMbox("Big.mbx", Enumerable.Repeat(2020, 30).ToArray());

            objBox.Run(Target.MBOX, objBox.Params(strSource, TestMailbox.AllMail()));

            Assert.Equal(25, TestMailbox.ReadMbox(Path.Combine(objBox.Dest, "Big", "Big.mbox")).Count);
        }

        [Fact]
        public void ReaderAppliesTheMailFilterOptions()
        {
            TestMailbox objBox = new TestMailbox();
            string strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2021, 2023);
            string strMbox = Path.Combine(objBox.Dest, "Inbox", "Inbox.mbox");

            FilterOptions objNoMail = TestMailbox.AllMail();
            // With mail unselected, the output mbox still exists but is empty, and the folder
            // report has no data rows.
            objNoMail.MailSelected = false;
            objBox.Run(Target.MBOX, objBox.Params(strSource, objNoMail));
            Assert.Empty(TestMailbox.ReadMbox(strMbox));
            Assert.Empty(objBox.ReportRows(false));

            objBox = new TestMailbox();
            strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2021, 2023);
            strMbox = Path.Combine(objBox.Dest, "Inbox", "Inbox.mbox");
            FilterOptions objDates = TestMailbox.AllMail();
            // The source years straddle this window, so only the second message falls inside it
            // and is kept.
            objDates.EmailDateFilter = true;
            objDates.EmailFrom = new DateTime(2020, 1, 1);
            objDates.EmailTo = new DateTime(2022, 12, 31);
            objBox.Run(Target.MBOX, objBox.Params(strSource, objDates));
            Assert.Equal(new[] { "Subject 2" }, TestMailbox.Subjects(TestMailbox.ReadMbox(strMbox)));

            objBox = new TestMailbox();
            strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2021);
            strMbox = Path.Combine(objBox.Dest, "Inbox", "Inbox.mbox");
            FilterOptions objInclude = TestMailbox.AllMail();
            objInclude.bIsIncludeFold = true;
            // An include list that names only a different folder leaves Inbox with no messages.
            objInclude.IncludeFolderList = new List<string> { "Sent" };
            objBox.Run(Target.MBOX, objBox.Params(strSource, objInclude));
            Assert.Empty(TestMailbox.ReadMbox(strMbox));

            objBox = new TestMailbox();
            strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2021);
            FilterOptions objMapping = TestMailbox.AllMail();
            objMapping.FolderMapping = true;
            // Mapping changes the folder name shown in the report row from Inbox to Archive.
            objMapping.objMapFoldDictionary = new Dictionary<string, string> { { "Inbox", "Archive" } };
            objBox.Run(Target.MBOX, objBox.Params(strSource, objMapping));
            Assert.Equal(new[] { "Archive,2,2,0" }, objBox.ReportRows(false));

            objBox = new TestMailbox();
            strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2021);
            ExportThreadParams objHierarchy = objBox.Params(strSource, TestMailbox.AllMail());
            // With the hierarchy kept, the report row is named by the source file name, extension
            // included.
            objHierarchy.m_ISMaintainFolderHierarchy = true;
            objBox.Run(Target.MBOX, objHierarchy);
            Assert.Equal(new[] { "Inbox.mbx,2,2,0" }, objBox.ReportRows(false));
        }

        [Fact]
        public void StopAndMissingSourceEndTheMigration()
        {
            TestMailbox objBox = new TestMailbox();
            string strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2020, 2021, 2022);
            Manager objManager = objBox.NewManager(Target.MBOX);
            // The handler stops the reader from inside the event at the first update whose count
            // is 2, so exactly two of the four messages are written.
            objManager.eUpdateCount += (iCount, strColumn, strUser, lSeconds) => { if (iCount == 2) objManager.StopReader(); };
            objManager.StartMigration(objBox.Params(strSource, TestMailbox.AllMail()));
            Assert.Equal(2, TestMailbox.ReadMbox(Path.Combine(objBox.Dest, "Inbox", "Inbox.mbox")).Count);

            objBox = new TestMailbox();
            // A source path that does not exist ends the run without creating anything under Dest.
            objBox.Run(Target.MBOX, objBox.Params(Path.Combine(objBox.Folder, "Gone.mbx"), TestMailbox.AllMail()));
            Assert.Empty(Directory.GetFileSystemEntries(objBox.Dest));
        }

        [Fact]
        public void WriterIsFoundByNameAndByNameAndVersion()
        {
            MMWriterManager objWriterMgr = new MMWriterManager();
            string strClass, strDll;
            // The lookup is expected to find the class and dll names from the lower-case name
            // alone.
            objWriterMgr.GetClassNameFromWriterXMLFile("mbox", out strClass, out strDll);
            Assert.Equal("TORTEZA.Writer.MBOXWriter", strClass);
            Assert.Equal("MailMigrationWizard.exe", strDll);
            // For the upper-case name paired with this version, the test expects an empty class
            // name.
            objWriterMgr.GetClassNameFromWriterXMLFile("MBOX", out strClass, out strDll, "Exchange_Server_2003");
            Assert.Equal("", strClass);
        }
    }
}
