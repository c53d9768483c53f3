/*
 * Runs MainForm through complete wizard sessions on the UI thread, using a DialogDriver to answer
 * message boxes. The tests check the final report grid, the files written and the messages shown.
 * Export clicks Next and keeps the message loop turning until the export thread ends, so grid
 * updates sent from that thread are applied before the assertions read them. The last test starts
 * the built program in a separate process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MailMigrationWizard.View;
using Xunit;

namespace MailMigrationWizard.Tests
{
    public class WizardTests
    {
        /// <summary>
        /// Both fields are created anew for every Fact, so messages and temp files belong to a
        /// single test.
        /// </summary>
        private readonly DialogDriver m_objDriver = new DialogDriver();
        private readonly TestMailbox m_objBox = new TestMailbox();

        /// <summary>
        /// Goes on from the options page and pumps messages until the export thread ends.
        /// </summary>
        private static void Export(MainForm p_objForm)
        {
            p_objForm.btnNext.PerformClick();
            // Report updates from the export thread reach the grid on the UI thread, as the first
            // test checks, so the loop must keep pumping; a plain Join would leave them waiting.
            while (p_objForm.m_objSecondStep.m_objExportThread != null && p_objForm.m_objSecondStep.m_objExportThread.IsAlive)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // One more pump applies any updates posted just before the thread ended.
            Application.DoEvents();
        }

        /// <summary>
        /// Types p_strText into the grid's cell as a user does; the row stays current.
        /// </summary>
        private static void TypeIntoCell(DataGridView p_objGrid, string p_strColumn, string p_strText)
        {
            // Setting the current cell and calling BeginEdit shows the editing control. Its text
            // is set without ending the edit, and the view is expected to pick up the typed value
            // when Next is clicked.
            p_objGrid.CurrentCell = p_objGrid[p_strColumn, 0];
            p_objGrid.BeginEdit(true);
            p_objGrid.EditingControl.Text = p_strText;
        }

        private static DataGridViewRow ReportRow(MainForm p_objForm)
        {
            // Single fails the test unless the report grid holds exactly one row.
            return p_objForm.m_objSecondStep.m_objExpReport.dtGrdVwFinalReport.Rows.Cast<DataGridViewRow>().Single();
        }

        [Fact]
        public void FullRunsToMboxAndPSTShowTheirReport()
        {
            string strSource = m_objBox.MakeMbox("Inbox.mbx", 2019, 2020, 2021);
            MainForm objForm = new MainForm(strSource, "nsf");
            objForm.Show();
            DataGridView objGrid = objForm.m_objSecondStep.m_objExpReport.dtGrdVwFinalReport;
            bool bChangedOffItsThread = false;
            // Records whether any cell change ran off the grid's thread; the assertion below
            // expects none did.
            objGrid.CellValueChanged += (s, e) => bChangedOffItsThread |= objGrid.InvokeRequired;
            m_objDriver.Run(() =>
            {
                // Target index 1 produces the mbox read back below, and index 0 later produces a
                // .pst. Both take their destination from the m_objExportToPST page.
                objForm.m_rdBtnTargets[1].Checked = true;
                objForm.btnNext.PerformClick();
                objForm.m_objExportToPST.txtDestPath.Text = m_objBox.Dest;
                Export(objForm);
            }, m_objDriver.Note, m_objDriver.Note);
            DataGridViewRow objRow = ReportRow(objForm);
            Assert.Equal(3, objRow.Cells["FinalRepMails"].Value);
            Assert.EndsWith(" MB", (string)objRow.Cells["FinalRepSize"].Value);
            // The duration is shown in hours and minutes, and a test run stays within the first
            // minute.
            Assert.StartsWith("00 hrs: 00 mins:", (string)objRow.Cells["FinalRepDuration"].Value);
            Assert.Equal("Completed", objRow.Cells["FinalReportStatus"].Value);
            Assert.Equal(100, objForm.m_objSecondStep.m_objExpReport.FinalProgress.Value);
            Assert.Equal("100 %", objForm.m_objSecondStep.m_objExpReport.lblPercent.Text);
            Assert.Equal(3, TestMailbox.ReadMbox(Path.Combine(m_objBox.Dest, "Inbox", "Inbox.mbox")).Count);
            Assert.False(bChangedOffItsThread);

            m_objDriver.Run(() => objForm.m_objSecondStep.btnSaveReport.PerformClick(), m_objDriver.Note);
            string strReport = Directory.GetFiles(m_objBox.Dest, "Export_Report_*.csv").Single();
            // The saved row starts with the source path, then 3 and four zeros, and ends with the
            // status.
            Assert.StartsWith(strSource + ",3,0,0,0,0,", File.ReadAllLines(strReport)[1]);
            Assert.EndsWith(",Completed", File.ReadAllLines(strReport)[1]);

            m_objDriver.Run(() =>
            {
                // OK asks whether to export more files; Yes returns to the target choice, and the
                // second run again shows the demo notice and the completion message.
                objForm.m_objSecondStep.btnOk.PerformClick();
                objForm.m_rdBtnTargets[0].Checked = true;
                objForm.btnNext.PerformClick();
                Export(objForm);
            }, m_objDriver.Answer(DialogResult.Yes), m_objDriver.Note, m_objDriver.Note);
            Assert.Equal("Completed", ReportRow(objForm).Cells["FinalReportStatus"].Value);
            Assert.True(File.Exists(Path.Combine(m_objBox.Dest, "Inbox.pst")));

            // Answering No to the same question is expected to close and dispose the form.
            m_objDriver.Run(() => objForm.m_objSecondStep.btnOk.PerformClick(), m_objDriver.Answer(DialogResult.No));
            Assert.True(objForm.IsDisposed);
            Assert.Equal(new[] { ResourceFile.DEMO_VERSION_LIMITATION, ResourceFile.MIGRATION_COMPLETED_SUCCESSFULLY, ResourceFile.REPORT_SAVED_SUCCESSFULLY,
                ResourceFile.EXPORT_MORE_NSF_FILES, ResourceFile.DEMO_VERSION_LIMITATION, ResourceFile.MIGRATION_COMPLETED_SUCCESSFULLY, ResourceFile.EXPORT_MORE_NSF_FILES }, m_objDriver.Messages);
        }

        [Fact]
        public void ExchangeAndOffice365RunsTypedIntoTheGridsLandInTheirMailboxes()
        {
            // The test expects these targets to leave each message as an .eml file under a
            // Mailboxes folder beside the assembly, in a server, user and folder path. Old output
            // is deleted first so the counts start at zero.
            string strServer = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "Mailboxes");
            string strExchange = Path.Combine(strServer, "exch.wizard.local", "fay@contoso.local", "Inbox");
            string strOffice365 = Path.Combine(strServer, "outlook.office365.com", "gus@contoso.com", "Inbox");
            foreach (string strFolder in new[] { strExchange, strOffice365 })
                if (Directory.Exists(strFolder))
                    Directory.Delete(strFolder, true);
            MainForm objForm = new MainForm(m_objBox.MakeMbox("Inbox.mbx", 2019, 2020), "NSF");
            objForm.Show();
            m_objDriver.Run(() =>
            {
                // Index 3 leads to the Exchange page and index 2 to the Office 365 page, as the
                // views read after each click show.
                objForm.m_rdBtnTargets[3].Checked = true;
                objForm.btnNext.PerformClick();
                ExportToExchange objExchange = objForm.m_objExportToExchange;
                objExchange.cmbExchangeVersion.SelectedItem = "Exchange_Server_2010";
                objExchange.txtServerName.Text = "exch.wizard.local";
                objExchange.txtAdminUserID.Text = "administrator";
                objExchange.txtAdminPassword.Text = "secret";
                TypeIntoCell(objExchange.dtGrdVwMailboxes, "UserId", "fay@contoso.local");
                Export(objForm);
                objForm.m_objSecondStep.btnOk.PerformClick();
                objForm.m_rdBtnTargets[2].Checked = true;
                objForm.btnNext.PerformClick();
                ExportToOffice365 objOffice365 = objForm.m_objExportToOffice365;
                TypeIntoCell(objOffice365.dtGrdVwUsers, "UserId", "gus@contoso.com");
                TypeIntoCell(objOffice365.dtGrdVwUsers, "Password", "secret");
                Export(objForm);
            }, m_objDriver.Note, m_objDriver.Note, m_objDriver.Answer(DialogResult.Yes), m_objDriver.Note, m_objDriver.Note);
            Assert.Equal(2, Directory.GetFiles(strExchange, "*.eml").Length);
            Assert.Equal(2, Directory.GetFiles(strOffice365, "*.eml").Length);
            Assert.Equal(ResourceFile.MIGRATION_COMPLETED_SUCCESSFULLY, m_objDriver.Messages.Last());
            objForm.Close();
        }

        [Fact]
        public void StopAsksAndMarksTheRowStopped()
        {
            MainForm objForm = new MainForm(m_objBox.MakeMbox("Inbox.mbx", 2019, 2020), "NSF");
            objForm.Show();
            DataGridView objGrid = objForm.m_objSecondStep.m_objExpReport.dtGrdVwFinalReport;
            // Stop is clicked from inside the grid event as soon as the row shows Exporting, so
            // the run is still going; the Yes handler confirms the stop question.
            objGrid.CellValueChanged += (s, e) =>
            {
                if (objGrid.Columns[e.ColumnIndex].Name == "FinalReportStatus" && "Exporting".Equals(objGrid[e.ColumnIndex, e.RowIndex].Value))
                    objForm.m_objSecondStep.btnStop.PerformClick();
            };
            m_objDriver.Run(() =>
            {
                objForm.m_rdBtnTargets[1].Checked = true;
                objForm.btnNext.PerformClick();
                objForm.m_objExportToPST.txtDestPath.Text = m_objBox.Dest;
                Export(objForm);
            }, m_objDriver.Note, m_objDriver.Answer(DialogResult.Yes));
            Assert.Equal("Stopped", ReportRow(objForm).Cells["FinalReportStatus"].Value);
            // After a stop, OK is expected to be enabled again.
            Assert.True(objForm.m_objSecondStep.btnOk.Enabled);
            Assert.Equal(new[] { ResourceFile.DEMO_VERSION_LIMITATION, ResourceFile.STOP_EXPORTING_PROCESS }, m_objDriver.Messages);
            objForm.Close();
        }

        [Fact]
        public void DeletedSourceEndsWithTheRowInError()
        {
            string strSource = m_objBox.MakeMbox("Inbox.mbx", 2019);
            MainForm objForm = new MainForm(strSource, "NSF");
            objForm.Show();
            // The source is deleted after the form has listed it, so the failure shows up during
            // the export rather than as a refusal at Next.
            File.Delete(strSource);
            m_objDriver.Run(() =>
            {
                objForm.btnNext.PerformClick();
                objForm.m_objExportToPST.txtDestPath.Text = m_objBox.Dest;
                Export(objForm);
            }, m_objDriver.Note, m_objDriver.Note);
            Assert.Equal("Error", ReportRow(objForm).Cells["FinalReportStatus"].Value);
            Assert.Equal(new[] { ResourceFile.DEMO_VERSION_LIMITATION, ResourceFile.UNABLE_TO_EXPORT_NSF_FILES }, m_objDriver.Messages);
            objForm.Close();
        }

        [Fact]
        public void SourceListAddsFilesAndFoldersAndRemovesThem()
        {
            string strFirst = m_objBox.MakeMbox("Inbox.mbx", 2019);
            string strSecond = m_objBox.MakeMbox("Sent.mbx", 2019);
            string strTree = Path.Combine(m_objBox.Folder, "Tree");
            Directory.CreateDirectory(Path.Combine(strTree, "Sub"));
            // The folder holds files the scan should take: a .mbx starting with Return-Path, an
            // .emlx starting with a number line, and an mbox copy with no extension in a
            // subfolder. It also holds an .eml copy and a text file that the scan should skip.
            File.Copy(strFirst, Path.Combine(strTree, "Sub", "Archive"));
            File.WriteAllText(Path.Combine(strTree, "Drafts.mbx"), "Return-Path: <a@example.com>\nFrom: a@example.com\n\nBody\n");
            File.WriteAllText(Path.Combine(strTree, "Note.emlx"), "123\nFrom: a@example.com\n\nBody\n");
            File.Copy(strFirst, Path.Combine(strTree, "Copy.eml"));
            File.WriteAllText(Path.Combine(strTree, "Notes.txt"), "Not a mailbox, just some notes.\n");
            MainForm objForm = new MainForm(strFirst, "NSF");
            objForm.Show();
            NSFSourceView objView = objForm.m_objSourceView;
            Assert.Equal(strFirst, objView.NSFGridView.Rows[0].Cells[0].Value);

            m_objDriver.Run(() => objView.btnAddFiles.PerformClick(), DialogDriver.ChooseFiles(strSecond));
            // Adding the same file a second time is refused with NSF_FILE_ALREADY_ADDED.
            m_objDriver.Run(() => objView.btnAddFiles.PerformClick(), DialogDriver.ChooseFiles(strSecond), m_objDriver.Note);
            m_objDriver.Run(() => objView.btnAddFolder.PerformClick(), DialogDriver.ChooseFolder(strTree));
            // Paths are compared after an ordinal sort, so the grid's own row order does not
            // matter.
            Assert.Equal(new[] { strFirst, strSecond, Path.Combine(strTree, "Drafts.mbx"), Path.Combine(strTree, "Note.emlx"), Path.Combine(strTree, "Sub", "Archive") },
                objView.NSFGridView.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).OrderBy(p => p, StringComparer.Ordinal));

            m_objDriver.Run(() => objView.btnNamesFile.PerformClick(), DialogDriver.ChooseFiles(strSecond));
            Assert.Equal(strSecond, MessageClass.strNamesFilePath);

            objView.NSFGridView.ClearSelection();
            // Only the selected second row, the second file, is removed.
            objView.NSFGridView.Rows[1].Selected = true;
            objView.btnRemove.PerformClick();
            Assert.DoesNotContain(objView.NSFGridView.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[0].Value == strSecond);
            objView.NSFGridView.SelectAll();
            objView.btnRemove.PerformClick();
            Assert.Equal(0, objView.NSFGridView.Rows.Count);
            // With the list empty, Remove is disabled and Next asks for a source file.
            Assert.False(objView.btnRemove.Enabled);
            m_objDriver.Run(() => objForm.btnNext.PerformClick(), m_objDriver.Note);
            Assert.Equal(new[] { ResourceFile.NSF_FILE_ALREADY_ADDED, ResourceFile.SELECT_NSF_FILE }, m_objDriver.Messages);
            objForm.Close();
        }

        [Fact]
        public void Office365RunWithoutPasswordIsRefused()
        {
            MainForm objForm = new MainForm(m_objBox.MakeMbox("Inbox.mbx", 2019), "NSF");
            objForm.Show();
            objForm.m_rdBtnTargets[2].Checked = true;
            objForm.btnNext.PerformClick();
            TypeIntoCell(objForm.m_objExportToOffice365.dtGrdVwUsers, "UserId", "anna@contoso.com");
            // Only a user id was typed, so Next is refused and no export thread is created.
            m_objDriver.Run(() => objForm.btnNext.PerformClick(), m_objDriver.Note);
            Assert.Null(objForm.m_objSecondStep.m_objExportThread);
            Assert.Equal(new[] { ResourceFile.ENTER_OFFICE365_CRED_TO_NSF }, m_objDriver.Messages);
            objForm.Close();
        }

        [Fact]
        public void ProgramExitsWithoutTwoArguments()
        {
            // Runs the built program under mono with a single argument and expects it to exit with
            // code 0 within 30 seconds.
            ProcessStartInfo objStart = new ProcessStartInfo("mono", "\"" + typeof(MainForm).Assembly.Location + "\" only-one");
            objStart.UseShellExecute = false;
            using (Process objProcess = Process.Start(objStart))
            {
                Assert.True(objProcess.WaitForExit(30000));
                Assert.Equal(0, objProcess.ExitCode);
            }
        }
    }
}
