/*
 * Drives the export option views and the dialogs they open through a DialogDriver, then checks
 * what ends up in each view. In each test, a control change inside Run opens a dialog, and the
 * handlers passed after it fill or answer that dialog in turn. The results are read back through
 * GetFilterOptions or the view's public fields. Refused input shows a message box, and a Note
 * handler dismisses it. The tests compare the texts collected in m_objDriver.Messages, in order,
 * against ResourceFile constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MailMigrationWizard.View;
using SYSLocalLibrary;
using Xunit;

namespace MailMigrationWizard.Tests
{
    public class ExportOptionsTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every Fact, so each test gets its own driver and
        /// message list.
        /// </summary>
        private readonly DialogDriver m_objDriver = new DialogDriver();

        public ExportOptionsTests()
        {
            // Views, dialogs and the expected message texts all read ResourceFile, so its manager
            // must be set before any view is built.
            ResourceFile.ResourceStrManager = new ClassResourceManager();
        }

        [Fact]
        public void MailFilterDatesLandInTheViewAndAWrongRangeIsRefused()
        {
            ExportToPST objView = new ExportToPST();
            // Checking the mail-filter button opens the MailFilters dialog. The date window given
            // here starts before it ends, so OK is accepted and both bounds are copied into the
            // view.
            m_objDriver.Run(() => objView.rdBtnMailFilters.Checked = true, f =>
            {
                MailFilters objFilter = (MailFilters)f;
                objFilter.chkBoxIncldDate.Checked = true;
                objFilter.dtEmailFrom.Value = new DateTime(2020, 1, 1);
                objFilter.dtEmailTo.Value = new DateTime(2021, 6, 30);
                DialogDriver.Ok(f);
            });
            // Only the date part of each bound is compared, so any time of day the view attaches
            // does not affect the test.
            FilterOptions objOptions = objView.GetFilterOptions();
            Assert.True(objOptions.EmailDateFilter);
            Assert.Equal(new DateTime(2020, 1, 1), objOptions.EmailFrom.Date);
            Assert.Equal(new DateTime(2021, 6, 30), objOptions.EmailTo.Date);

            ExportToOffice365 objOffice365 = new ExportToOffice365();
            // This time the start lies after the end. The test expects OK to be refused with
            // INVALID_EMAIL_FILTER, Note to dismiss that message, and the still-open dialog to be
            // cancelled.
            m_objDriver.Run(() => objOffice365.rdBtnMailFilters.Checked = true, f =>
            {
                MailFilters objFilter = (MailFilters)f;
                objFilter.chkBoxIncldDate.Checked = true;
                objFilter.dtEmailFrom.Value = new DateTime(2022, 1, 1);
                objFilter.dtEmailTo.Value = new DateTime(2021, 1, 1);
                DialogDriver.Ok(f);
            }, m_objDriver.Note, DialogDriver.Cancel);
            Assert.Equal(new[] { ResourceFile.INVALID_EMAIL_FILTER }, m_objDriver.Messages);
            // Cancelling is expected to untick the button and leave the date filter off, so a
            // refused range never reaches the options.
            Assert.False(objOffice365.rdBtnMailFilters.Checked);
            Assert.False(objOffice365.GetFilterOptions().EmailDateFilter);
        }

        [Fact]
        public void AdvancedSettingsLandInTheView()
        {
            // A GUID file name under the temp folder keeps repeated or parallel runs from sharing
            // a CSV.
            string strCSV = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // A header row and one name,address pair; the view is expected to skip the header and
            // turn the pair into one CSVDictionary entry.
            File.WriteAllText(strCSV, "Name,Address\nAnna Smith,anna@contoso.com\n");
            // One fill routine serves both pages, so the PST and Exchange views must drive the
            // same AdvanceSettings controls.
            Action<Form> objFill = f =>
            {
                AdvanceSettings objAdv = (AdvanceSettings)f;
                objAdv.chkBoxHTMLFormatting.Checked = true;
                objAdv.chkBoxSetSMTP.Checked = true;
                // Index 0 picks the first SMTP format; only SetSMTP is asserted, not which format
                // was chosen.
                objAdv.cmbBoxSMTPFormat.SelectedIndex = 0;
                objAdv.txtBoxDomainName.Text = "contoso.com";
                objAdv.txtBoxCSVFilePath.Text = strCSV;
                objAdv.chkBoxFolderMapping.Checked = true;
                // The folder chosen here is paired with the new name typed below, giving the
                // Inbox-to-Archive mapping checked later.
                objAdv.cmbBoxFolderList.SelectedItem = "Inbox";
                objAdv.txtBoxChngFoldName.Text = "Archive";
                objAdv.chkBoxIncldFold.Checked = true;
                // A single include row, expected back as the only entry of IncludeFolderList.
                objAdv.dtGridVwIncdFold.Rows.Add("Inbox");
                DialogDriver.Ok(f);
            };

            ExportToPST objView = new ExportToPST();
            m_objDriver.Run(() => objView.chkAdvSettings.Checked = true, objFill);
            FilterOptions objOptions = objView.GetFilterOptions();
            Assert.True(objOptions.HTMLFormatting && objOptions.SetSMTP && objOptions.AddCSV && objOptions.FolderMapping && objOptions.bIsIncludeFold);
            Assert.Equal("contoso.com", objOptions.DomainName);
            Assert.Equal("anna@contoso.com", objOptions.CSVDictionary["Anna Smith"]);
            Assert.Equal("Archive", objOptions.objMapFoldDictionary["Inbox"]);
            Assert.Equal(new List<string> { "Inbox" }, objOptions.IncludeFolderList);

            ExportToExchange objExchange = new ExportToExchange();
            // The Exchange page opens the same dialog from chkAdvOptions and exposes its results
            // through its own fields instead of GetFilterOptions.
            m_objDriver.Run(() => objExchange.chkAdvOptions.Checked = true, objFill);
            Assert.Equal(new List<string> { "Inbox" }, objExchange.m_IncludeFoldList);
            Assert.Equal("anna@contoso.com", objExchange.CSVDictionary["Anna Smith"]);
        }

        [Fact]
        public void AdvancedSettingsReadOnlyTheLastCSVAndReportOneThatCannotBeOpened()
        {
            string strFirst = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            string strSecond = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(strFirst, "Name,Address\nAnna Smith,anna@contoso.com\n");
            File.WriteAllText(strSecond, "Name,Address\nBob Jones,bob@contoso.com\n");
            // Opens the dialog once per CSV, unticking and reticking the box so that each pass
            // raises it anew. Only the second file's key is expected afterwards, so a newly chosen
            // CSV replaces the dictionary rather than adding to it.
            void ChooseBothCSVFiles(ExportOptionsView p_objView, CheckBox p_chkAdvanced)
            {
                foreach (string strCSV in new[] { strFirst, strSecond })
                    m_objDriver.Run(() => { p_chkAdvanced.Checked = false; p_chkAdvanced.Checked = true; },
                        f => { ((AdvanceSettings)f).txtBoxCSVFilePath.Text = strCSV; DialogDriver.Ok(f); });
                Assert.Equal(new[] { "Bob Jones" }, p_objView.CSVDictionary.Keys);
            }
            ExportToPST objPST = new ExportToPST();
            ChooseBothCSVFiles(objPST, objPST.chkAdvSettings);
            ExportToExchange objExchange = new ExportToExchange();
            ChooseBothCSVFiles(objExchange, objExchange.chkAdvOptions);

            ExportToOffice365 objOffice365 = new ExportToOffice365();
            // FileShare.None holds the first CSV open exclusively, so the view cannot read it; the
            // test expects INVALID_ADVANCE_SETTINGS instead of an exception. The using block
            // releases the file once Run returns.
            using (new FileStream(strFirst, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                m_objDriver.Run(() => objOffice365.chkAdvOptions.Checked = true,
                    f => { ((AdvanceSettings)f).txtBoxCSVFilePath.Text = strFirst; DialogDriver.Ok(f); }, m_objDriver.Note);
            Assert.Equal(new[] { ResourceFile.INVALID_ADVANCE_SETTINGS }, m_objDriver.Messages);
        }

        [Fact]
        public void AdvancedSettingsRefuseWrongInputAndCancelUnchecksThem()
        {
            ExportToPST objView = new ExportToPST();
            // Captured by the first handler so that later handlers, which run against the same
            // dialog after each refused OK, can keep editing it.
            AdvanceSettings objAdv = null;
            // Each OK is expected to fail on exactly one check: SMTP on without a format, no
            // domain, a bare domain name, a CSV path that does not exist, mapping on without a
            // folder, a folder without a new name, and include on with no rows. Each handler
            // repairs one failure and exposes the next, so the order of the checks matters.
            m_objDriver.Run(() => objView.chkAdvSettings.Checked = true,
                f => { objAdv = (AdvanceSettings)f; objAdv.chkBoxSetSMTP.Checked = true; DialogDriver.Ok(f); }, m_objDriver.Note,
                f => { objAdv.cmbBoxSMTPFormat.SelectedIndex = 0; DialogDriver.Ok(f); }, m_objDriver.Note,
                f => { objAdv.txtBoxDomainName.Text = "contoso"; DialogDriver.Ok(f); }, m_objDriver.Note,
                f => { objAdv.txtBoxDomainName.Text = "contoso.com"; objAdv.txtBoxCSVFilePath.Text = "/no/such/file.csv"; DialogDriver.Ok(f); }, m_objDriver.Note,
                f => { objAdv.txtBoxCSVFilePath.Text = ""; objAdv.chkBoxFolderMapping.Checked = true; DialogDriver.Ok(f); }, m_objDriver.Note,
                f => { objAdv.cmbBoxFolderList.SelectedIndex = 0; DialogDriver.Ok(f); }, m_objDriver.Note,
                f => { objAdv.chkBoxFolderMapping.Checked = false; objAdv.chkBoxIncldFold.Checked = true; DialogDriver.Ok(f); }, m_objDriver.Note,
                DialogDriver.Cancel);
            Assert.Equal(new[] { ResourceFile.SELECT_SMTP_FORMAT, ResourceFile.ENTER_DOMAIN_NAME, ResourceFile.ENTER_VALID_DOMAIN_NAME,
                ResourceFile.SELECT_VALID_CSV_FILE, ResourceFile.SELECT_FOLDER_FOR_MAPPING, ResourceFile.ENTER_MAPPED_FOLDER,
                ResourceFile.ENTER_INCLUDE_FOLDER_LIST }, m_objDriver.Messages);
            // Cancelling after all these refusals leaves the box unticked and SetSMTP off, so none
            // of the partial input reaches the view.
            Assert.False(objView.chkAdvSettings.Checked);
            Assert.False(objView.GetFilterOptions().SetSMTP);
        }

        [Fact]
        public void DuplicateContactFieldsNeedOneAndLandInTheView()
        {
            ExportToOffice365 objView = new ExportToOffice365();
            // The first handler unticks the full-name, address and mobile boxes, and the first OK
            // is refused. The second handler ticks two other fields, and that OK is accepted.
            m_objDriver.Run(() => objView.chkBoxExcldDupContacts.Checked = true, f =>
            {
                DupContactsFields objDup = (DupContactsFields)f;
                objDup.chkBoxFullName.Checked = objDup.chkBoxMailAddr.Checked = objDup.chkBoxMobileNo.Checked = false;
                DialogDriver.Ok(f);
            }, m_objDriver.Note, f =>
            {
                ((DupContactsFields)f).chkBoxJobTitle.Checked = true;
                ((DupContactsFields)f).chkBoxBussinessPhNo.Checked = true;
                DialogDriver.Ok(f);
            });
            Assert.Equal(new[] { ResourceFile.SELECT_ATLEAST_ONE_DUPLICATE_CONTACT }, m_objDriver.Messages);
            Assert.True(objView.GetFilterOptions().IsExcludDupContacts);
            // The view keeps field names rather than checkbox texts, and the test expects them in
            // this order.
            Assert.Equal(new object[] { "JobTitle", "BusinessTelephoneNumber" }, objView.m_objDupContFields.ToArray());
        }

        [Fact]
        public void ViewsCheckTheirInputs()
        {
            ExportToPST objPST = new ExportToPST();
            // Each failing ValidateOptions call runs inside Run so that Note can answer its
            // message box. The final passing call shows none and needs no driver.
            m_objDriver.Run(() => Assert.False(objPST.ValidateOptions()), m_objDriver.Note);
            objPST.txtDestPath.Text = Path.GetTempPath();
            objPST.chkSplitPST.Checked = true;
            m_objDriver.Run(() => Assert.False(objPST.ValidateOptions()), m_objDriver.Note);
            objPST.chkSplitPST.Checked = false;
            // With every item type unticked, SELECT_ATLEAST_ONE_OPTION is expected; ticking mails
            // alone then makes the PST options valid.
            objPST.chkMails.Checked = objPST.chkContacts.Checked = objPST.chkCalendars.Checked = objPST.chkTasks.Checked = objPST.chkJournals.Checked = false;
            m_objDriver.Run(() => Assert.False(objPST.ValidateOptions()), m_objDriver.Note);
            objPST.chkMails.Checked = true;
            Assert.True(objPST.ValidateOptions());

            ExportToOffice365 objOffice365 = new ExportToOffice365();
            // One source file gives one row in m_objSelNSFDataTable, and that row has no user id
            // yet.
            objOffice365.SetSourceFiles(new[] { "/data/Inbox.mbx" });
            m_objDriver.Run(() => Assert.False(objOffice365.ValidateOptions()), m_objDriver.Note);
            // A user id with no password is refused for missing credentials. Turning on
            // impersonation then asks for an admin id and password instead.
            objOffice365.m_objSelNSFDataTable.Rows[0]["UserId"] = "anna@contoso.com";
            m_objDriver.Run(() => Assert.False(objOffice365.ValidateOptions()), m_objDriver.Note);
            objOffice365.chkUserImpersonation.Checked = true;
            m_objDriver.Run(() => Assert.False(objOffice365.ValidateOptions()), m_objDriver.Note);

            ExportToExchange objExchange = new ExportToExchange();
            objExchange.SetSourceFiles(new[] { "/data/Inbox.mbx" });
            m_objDriver.Run(() => Assert.False(objExchange.ValidateOptions()), m_objDriver.Note);
            // Once any version is chosen at index 2, the next refusal is for missing admin
            // credentials. After server, admin id and password are filled, the refusal is for the
            // mailbox each source needs.
            objExchange.cmbExchangeVersion.SelectedIndex = 2;
            m_objDriver.Run(() => Assert.False(objExchange.ValidateOptions()), m_objDriver.Note);
            objExchange.txtServerName.Text = "exch2010.contoso.local";
            objExchange.txtAdminUserID.Text = "administrator";
            objExchange.txtAdminPassword.Text = "secret";
            m_objDriver.Run(() => Assert.False(objExchange.ValidateOptions()), m_objDriver.Note);

            // All three views share one driver, so the messages from every view accumulate in call
            // order.
            Assert.Equal(new[] { ResourceFile.SELECT_VALID_DESTINATION_PATH, ResourceFile.ENTER_SPLIT_VALUE, ResourceFile.SELECT_ATLEAST_ONE_OPTION,
                ResourceFile.ENTER_OFFICE365_USERID_TO_NSF, ResourceFile.ENTER_OFFICE365_CRED_TO_NSF, ResourceFile.ENTER_OFFICE365_ADMINID_PASS,
                ResourceFile.SELECT_EXCHANGE_VERSION, ResourceFile.EXCH_ADMIN_CREDENTIAL_NOT_SUBMIT, ResourceFile.ENTER_EXCHMAILBOX_TO_NSF }, m_objDriver.Messages);
        }
    }
}
