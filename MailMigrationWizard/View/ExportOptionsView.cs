/*
 * Holds the state shared by the export option views: item-type and filter check boxes, the mailbox
 * file table, and public fields that take the results of the filter and advanced dialogs.
 * Subclasses call AddCommonRows and AddFilterRows to lay out the rows and pass the actions that
 * open each dialog when its box becomes checked. ValidateOptions runs the subclass's
 * GetInvalidInputMessage, then requires an item type. GetFilterOptions joins each check box with
 * its dialog's result flag into one FilterOptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using log4net;
using SysFramework.Tools;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// What the export option views share: the item types, folder hierarchy, date filters,
    /// duplicate contacts and advanced settings, and the FilterOptions built from them.
    /// </summary>
    public class ExportOptionsView : UserControl
    {
        private const string CLASS_NAME = "ExportOptionsView";
        protected static ILog m_objLogFile = LogManager.GetLogger("ExportOptionsView");
        protected FlowLayoutPanel m_objColumn;

        public CheckBox chkMails = ViewLayout.NewCheckBox("Mails", true);
        public CheckBox chkContacts = ViewLayout.NewCheckBox("Contacts", true);
        public CheckBox chkCalendars = ViewLayout.NewCheckBox("Calendars", true);
        public CheckBox chkTasks = ViewLayout.NewCheckBox("Tasks", true);
        public CheckBox chkJournals = ViewLayout.NewCheckBox("Journals", true);
        public CheckBox chkMaintainFolderHierarchy = ViewLayout.NewCheckBox("Maintain folder hierarchy (one folder named after each mailbox file)", false);
        public CheckBox rdBtnMailFilters = ViewLayout.NewCheckBox("Mail date filter", false);
        public CheckBox rdBtnCalFilters = ViewLayout.NewCheckBox("Calendar date filter", false);
        public CheckBox rdBtnTaskFilters = ViewLayout.NewCheckBox("Task date filter", false);
        public CheckBox rdBtnJournalFilters = ViewLayout.NewCheckBox("Journal date filter", false);
        public CheckBox chkBoxExcldDupContacts = ViewLayout.NewCheckBox("Exclude duplicate contacts", false);
        protected CheckBox m_chkAdvanced = ViewLayout.NewCheckBox("Advanced settings", false);

        /// <summary>
        /// One row per mailbox file, with File, UserId and Password columns; SetSourceFiles fills
        /// File and leaves the other two empty.
        /// </summary>
        public DataTable m_objSelNSFDataTable = new DataTable();
        public bool m_IsDominoMailBoxSelected = false;

        /// <summary>
        /// Results of the date filter dialogs; GetFilterOptions uses a filter only when both the
        /// flag and its check box are set.
        /// </summary>
        public bool m_ISEmailFilter, m_ISCalFilter, m_ISTaskFilter, m_ISJournalFilter;
        public DateTime EmailFrom, EmailTo, CalFrom, CalTo, TaskFrom, TaskTo, JournalFrom, JournalTo;
        public bool m_ISDupContFields = false;
        public ArrayList m_objDupContFields = new ArrayList();

        /// <summary>
        /// m_ISAdvSettings gates all the advanced flags after it in GetFilterOptions.
        /// </summary>
        public bool m_ISAdvSettings, m_ISHTMLFormatting, m_ISInetHeader, m_ISAllDocs, m_ISRemoveEncryption, m_ISDockLink;
        public bool m_ISSetSMTP, m_ISAddCSV, m_ISFolderMapping, m_ISIncludeFoldList;
        public string m_StrSMTPFormat, m_StrDomainName, m_StrCSVFilePath;
        public Dictionary<string, string> CSVDictionary = new Dictionary<string, string>();
        public Dictionary<string, string> objMapFoldDictionary = new Dictionary<string, string>();
        public List<string> m_IncludeFoldList = new List<string>();

        public ExportOptionsView()
        {
            Dock = DockStyle.Fill;
            m_objSelNSFDataTable.Columns.Add("File");
            m_objSelNSFDataTable.Columns.Add("UserId");
            m_objSelNSFDataTable.Columns.Add("Password");
            m_objColumn = ViewLayout.Column(this);
        }

        /// <summary>
        /// Adds the item types and hierarchy rows, and opens p_objAdvanced when advanced settings is checked.
        /// </summary>
        protected void AddCommonRows(Action p_objAdvanced)
        {
            ViewLayout.AddRow(m_objColumn, ViewLayout.NewLabel("Export:"), chkMails, chkContacts, chkCalendars, chkTasks, chkJournals);
            ViewLayout.AddRow(m_objColumn, chkMaintainFolderHierarchy);
            ViewLayout.AddRow(m_objColumn, m_chkAdvanced);
            OpenWhenChecked(m_chkAdvanced, p_objAdvanced);
        }

        /// <summary>
        /// Adds the date filter and duplicate-contact rows; each opens its dialog when checked.
        /// </summary>
        protected void AddFilterRows(Action p_objMail, Action p_objCal, Action p_objTask, Action p_objJournal, Action p_objContacts)
        {
            ViewLayout.AddRow(m_objColumn, rdBtnMailFilters, rdBtnCalFilters, rdBtnTaskFilters, rdBtnJournalFilters);
            ViewLayout.AddRow(m_objColumn, chkBoxExcldDupContacts);
            OpenWhenChecked(rdBtnMailFilters, p_objMail);
            OpenWhenChecked(rdBtnCalFilters, p_objCal);
            OpenWhenChecked(rdBtnTaskFilters, p_objTask);
            OpenWhenChecked(rdBtnJournalFilters, p_objJournal);
            OpenWhenChecked(chkBoxExcldDupContacts, p_objContacts);
        }

        private void OpenWhenChecked(CheckBox p_objCheckBox, Action p_objOpen)
        {
            // Fires only when the box turns checked; unchecking opens nothing, and checking again
            // opens the dialog again.
            p_objCheckBox.CheckedChanged += (s, e) => { if (p_objCheckBox.Checked) p_objOpen(); };
        }

        /// <summary>
        /// Lists the mailbox files to export, one row each.
        /// </summary>
        public void SetSourceFiles(IEnumerable<string> p_objFiles)
        {
            // Old rows are cleared first, so each call replaces the whole list; an empty sequence
            // leaves the table empty.
            m_objSelNSFDataTable.Rows.Clear();
            foreach (string strFile in p_objFiles)
                m_objSelNSFDataTable.Rows.Add(strFile, "", "");
        }

        /// <summary>
        /// Checks the inputs; shows the message of the first that is wrong and returns false.
        /// </summary>
        public bool ValidateOptions()
        {
            string strMessage = null;
            try
            {
                strMessage = GetInvalidInputMessage();
                // The subclass's message comes first; the item-type check runs only when that one
                // passes.
                if (strMessage == null && !(chkMails.Checked || chkContacts.Checked || chkCalendars.Checked || chkTasks.Checked || chkJournals.Checked))
                    strMessage = ResourceFile.SELECT_ATLEAST_ONE_OPTION;
                if (strMessage != null)
                    SysUtil.ShowAlert(ResourceFile.APP_NAME, strMessage, Choice.OK, IconType.Error);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->ValidateOptions: ", ex);
            }
            return strMessage == null;
        }

        protected virtual string GetInvalidInputMessage()
        {
            return null;
        }

        /// <summary>
        /// True at the first row whose cell is blank after trimming; a DBNull cell gives "" and
        /// counts as blank, and an empty table gives false.
        /// </summary>
        protected static bool HasEmptyCell(DataTable p_objTable, string p_strColumn)
        {
            foreach (DataRow objRow in p_objTable.Rows)
            {
                if (string.IsNullOrEmpty(objRow[p_strColumn].ToString().Trim()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The filter options of the export, from the view's fields.
        /// </summary>
        public virtual FilterOptions GetFilterOptions()
        {
            FilterOptions objOptions = new FilterOptions();
            try
            {
                // Advanced settings count only if the box is checked and the dialog was accepted;
                // if the box is checked but the dialog was cancelled, bAdv is false and every
                // advanced flag below is false.
                bool bAdv = m_chkAdvanced.Checked && m_ISAdvSettings;
                objOptions.MailSelected = chkMails.Checked;
                objOptions.ContactSelected = chkContacts.Checked;
                objOptions.CalendarSelected = chkCalendars.Checked;
                objOptions.TaskSelected = chkTasks.Checked;
                objOptions.JournalSelected = chkJournals.Checked;
                // The dates are copied either way; only the flag decides whether the range is
                // used.
                objOptions.EmailDateFilter = rdBtnMailFilters.Checked && m_ISEmailFilter;
                objOptions.EmailFrom = EmailFrom;
                objOptions.EmailTo = EmailTo;
                objOptions.CalendarDateFilter = rdBtnCalFilters.Checked && m_ISCalFilter;
                objOptions.CalFrom = CalFrom;
                objOptions.CalTo = CalTo;
                objOptions.TaskDateFilter = rdBtnTaskFilters.Checked && m_ISTaskFilter;
                objOptions.TaskFrom = TaskFrom;
                objOptions.TaskTo = TaskTo;
                objOptions.JournalDateFilter = rdBtnJournalFilters.Checked && m_ISJournalFilter;
                objOptions.JournalFrom = JournalFrom;
                objOptions.JournalTo = JournalTo;
                // Both the check box and the accepted fields dialog are needed; DupContactFields
                // is passed on regardless.
                objOptions.IsExcludDupContacts = chkBoxExcldDupContacts.Checked && m_ISDupContFields;
                objOptions.DupContactFields = m_objDupContFields;
                objOptions.ISAdvSettings = bAdv;
                objOptions.AdvanceSettingSelected = bAdv;
                objOptions.HTMLFormatting = bAdv && m_ISHTMLFormatting;
                objOptions.InetHeader = bAdv && m_ISInetHeader;
                objOptions.AllDocs = bAdv && m_ISAllDocs;
                objOptions.RemoveEncryption = bAdv && m_ISRemoveEncryption;
                objOptions.DockLinks = bAdv && m_ISDockLink;
                objOptions.SetSMTP = bAdv && m_ISSetSMTP;
                // Format, domain, CSV path and the dictionaries are passed even when bAdv is
                // false; the matching flags decide whether they apply.
                objOptions.SMTPFormat = m_StrSMTPFormat;
                objOptions.DomainName = m_StrDomainName;
                objOptions.AddCSV = bAdv && m_ISAddCSV;
                objOptions.CSVFilePath = m_StrCSVFilePath;
                objOptions.CSVDictionary = CSVDictionary;
                objOptions.FolderMapping = bAdv && m_ISFolderMapping;
                objOptions.objMapFoldDictionary = objMapFoldDictionary;
                objOptions.bIsIncludeFold = bAdv && m_ISIncludeFoldList;
                objOptions.IncludeFolderList = m_IncludeFoldList;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetFilterOptions: ", ex);
            }
            return objOptions;
        }
    }
}
