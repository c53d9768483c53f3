/*
 * Tests that mail from generated mbox sources reaches each export target: PST files, Office 365
 * mailboxes and Exchange mailboxes. Each test builds a TestMailbox, runs it against a target, then
 * inspects the result on disk. PST output is read as a zip archive of .eml entries. Server output
 * is read as per-mailbox folders placed next to the Manager assembly. One test also checks the
 * fail report when writing breaks part-way through, and another checks how a writer class is
 * looked up by target name and version.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using MailMigrationWizard.Classes;
using MailMigrationWizard.Model;
using TORTEZA.ADExchangeManager;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace MailMigrationWizard.Tests
{
    public class WriterTests
    {
        /// <summary>
        /// Deletes any leftover folder for this server and mailbox so that later counts come only
        /// from the current run; the path is returned even though the folder no longer exists.
        /// </summary>
        private static string Mailbox(string p_strServer, string p_strMailbox)
        {
            string strPath = Path.Combine(Path.GetDirectoryName(typeof(Manager).Assembly.Location), "Mailboxes", p_strServer, p_strMailbox);
            if (Directory.Exists(strPath))
                Directory.Delete(strPath, true);
            return strPath;
        }

        private static int ItemCount(string p_strFolder)
        {
            // Returns 0 when the folder was never created, so a missing mailbox reads as zero
            // items rather than throwing.
            return Directory.Exists(p_strFolder) ? Directory.GetFiles(p_strFolder, "*.eml").Length : 0;
        }

        private static string[] PSTEntries(string p_strPath)
        {
            // A missing file yields no entries, which lets callers sum optional split parts such
            // as a third split file without checking whether it exists.
            if (!File.Exists(p_strPath))
                return new string[0];
            using (ZipArchive objPST = ZipFile.OpenRead(p_strPath))
                return objPST.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray();
        }

        /// <summary>
        /// Also used for the Exchange target; callers add the server, version and account on top of
        /// these admin credentials.
        /// </summary>
        private static ExportThreadParams Office365(TestMailbox p_objBox, string p_strSource, string p_strUser, string p_strPassword)
        {
            ExportThreadParams objParams = p_objBox.Params(p_strSource, TestMailbox.AllMail());
            objParams.m_objExchUsrCredentials = new ExchangeUserCredentials();
            objParams.m_objExchUsrCredentials.UserAdmin = new Credentials(p_strUser, p_strPassword);
            return objParams;
        }

        [Fact]
        public void PSTHoldsEveryMessageAndSplitsAtItsLimit()
        {
            TestMailbox objBox = new TestMailbox();
            string strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2020, 2021);
            objBox.Run(Target.PST, objBox.Params(strSource, TestMailbox.AllMail()));
            Assert.Equal(new[] { "Inbox/1.eml", "Inbox/2.eml", "Inbox/3.eml" }, PSTEntries(Path.Combine(objBox.Dest, "Inbox.pst")));

            // A second run into the same destination must leave the first file alone and write
            // Inbox(1).pst beside it.
            objBox.Run(Target.PST, objBox.Params(strSource, TestMailbox.AllMail()));
            Assert.True(File.Exists(Path.Combine(objBox.Dest, "Inbox(1).pst")));

            objBox = new TestMailbox();
            // Ten messages of roughly 200000 bytes each come to about 2 MB, so a 1 MB limit forces
            // at least one split.
            objBox.PaddingLength = 200000;
            strSource = objBox.MakeMbox("Big.mbx", 2019, 2019, 2019, 2019, 2019, 2019, 2019, 2019, 2019, 2019);
            FilterOptions objSplit = TestMailbox.AllMail();
            objSplit.ISSplitPST = true;
            objSplit.SplitType = "MB";
            // With SplitType "MB", a limit of 1 caps each part at 1048576 bytes, the bound checked
            // on Big.pst below.
            objSplit.Splitlimit = 1;
            objBox.Run(Target.PST, objBox.Params(strSource, objSplit));
            int iFirst = PSTEntries(Path.Combine(objBox.Dest, "Big.pst")).Length;
            int iSecond = PSTEntries(Path.Combine(objBox.Dest, "Big(1).pst")).Length;
            Assert.True(iFirst > 0 && iSecond > 0);
            // The third part may or may not exist; either way, all ten messages must appear
            // exactly once across the parts.
            Assert.Equal(10, iFirst + iSecond + PSTEntries(Path.Combine(objBox.Dest, "Big(2).pst")).Length);
            Assert.True(new FileInfo(Path.Combine(objBox.Dest, "Big.pst")).Length <= 1048576);
        }

        [Fact]
        public void Office365LandsTheMessagesInTheRightMailbox()
        {
            TestMailbox objBox = new TestMailbox();
            string strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2020);
            string strOwn = Mailbox("outlook.office365.com", "anna@contoso.com");
            objBox.Run(Target.OFFICE365, Office365(objBox, strSource, "anna@contoso.com", "secret"));
            Assert.Equal(2, ItemCount(Path.Combine(strOwn, "Inbox")));

            string strImpersonated = Mailbox("outlook.office365.com", "ben@contoso.com");
            ExportThreadParams objParams = Office365(objBox, strSource, "admin@contoso.com", "secret");
            // With impersonation, the items go to the mailbox named by SamAccountName, and nothing
            // is created under the signed-in admin's own mailbox.
            objParams.m_ISOffice365UserImpersonation = true;
            objParams.m_objExchUsrCredentials.SamAccountName = "ben@contoso.com";
            objBox.Run(Target.OFFICE365, objParams);
            Assert.Equal(2, ItemCount(Path.Combine(strImpersonated, "Inbox")));
            Assert.False(Directory.Exists(Mailbox("outlook.office365.com", "admin@contoso.com")));

            objBox = new TestMailbox();
            string strRefused = Mailbox("outlook.office365.com", "carl@contoso.com");
            // An empty password must leave no mailbox folder and an empty destination.
            objBox.Run(Target.OFFICE365, Office365(objBox, strSource, "carl@contoso.com", ""));
            Assert.False(Directory.Exists(strRefused));
            Assert.Empty(Directory.GetFileSystemEntries(objBox.Dest));
        }

        [Fact]
        public void ExchangeLandsTheMessagesInTheMailboxOnTheServer()
        {
            TestMailbox objBox = new TestMailbox();
            string strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2020);
            string strMailbox = Mailbox("exch2010.contoso.local", "dora@contoso.local");
            ExportThreadParams objParams = Office365(objBox, strSource, "administrator", "secret");
            objParams.m_objExchUsrCredentials.ExchangeVersion = ExchangeVer.Exchange_Server_2010;
            objParams.m_objExchUsrCredentials.exchServerName = "exch2010.contoso.local";
            objParams.m_objExchUsrCredentials.SamAccountName = "dora@contoso.local";
            objBox.Run(Target.EXCHANGE, objParams);
            Assert.Equal(2, ItemCount(Path.Combine(strMailbox, "Inbox")));

            string strMailbox2003 = Mailbox("exch2003.contoso.local", "jsmith@contoso.local");
            objParams = Office365(objBox, strSource, "administrator", "secret");
            objParams.m_objExchUsrCredentials.ExchangeVersion = ExchangeVer.Exchange_Server_2003;
            // Only an account name is given here, and no server name is set, yet the items are
            // expected under the 2003 host's folder for the full address.
            objParams.m_objExchUsrCredentials.SamAccountName = "jsmith";
            objBox.Run(Target.EXCHANGE, objParams);
            Assert.Equal(2, ItemCount(Path.Combine(strMailbox2003, "Inbox")));
        }

        [Fact]
        public void FailedItemIsCountedAndNamedInTheFailReport()
        {
            TestMailbox objBox = new TestMailbox();
            string strSource = objBox.MakeMbox("Inbox.mbx", 2019, 2020, 2021);
            string strInbox = Path.Combine(Mailbox("outlook.office365.com", "eva@contoso.com"), "Inbox");
            Manager objManager = objBox.NewManager(Target.OFFICE365);
            // The handler replaces the Inbox folder with a plain file of the same name, so every
            // write after the first count update fails.
            objManager.eUpdateCount += (iCount, strColumn, strUser, lSeconds) =>
            {
                Directory.Delete(strInbox, true);
                File.WriteAllText(strInbox, "");
            };
            objManager.StartMigration(Office365(objBox, strSource, "eva@contoso.com", "secret"));

            // Three items are seen in the folder; the first is written before the break, and
            // Subject 2 and Subject 3 are listed as failed.
            Assert.Equal(new[] { "Inbox,3,1,2" }, objBox.ReportRows(false));
            Assert.Equal(new[] { "Inbox,Subject 2,Writing Failed", "Inbox,Subject 3,Writing Failed" }, objBox.ReportRows(true));
        }

        [Fact]
        public void ExchangeWriterIsFoundByNameAndVersion()
        {
            string strClass, strDll;
            // The writer class is resolved from the target name together with the version string.
            new MMWriterManager().GetClassNameFromWriterXMLFile("EXCHANGE", out strClass, out strDll, "Exchange_Server_2003");
            Assert.Equal("TORTEZA.Writer.ExchangeWriter", strClass);
        }
    }
}
