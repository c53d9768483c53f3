/*
 * Connects the PST export view to the same dialogs used for advanced settings, mail, calendar,
 * task and journal date filters, and duplicate-contact fields. Each public method creates the
 * dialog, restores previously stored choices into it when that option is active, shows it modally,
 * and writes results back to the view's public fields only when the dialog reports a confirmed
 * choice. The presenter itself holds no option state besides the view reference. Once a dialog
 * closes, the matching checkbox or radio button on the view is cleared if the option is off.
 * Advanced settings also read a CSV file of key-value pairs into the view's CSVDictionary.
 */
using System;
using System.IO;
using MailMigrationWizard.View;



using System.Collections.Generic;
using System.Windows.Forms;
using SysFramework.Tools;


using log4net;

namespace MailMigrationWizard.Presenter
{
    class ExportToPSTPresenter
    {
        /// <summary>
        /// Prepended to every log message, followed by "-&gt;" and the method label.
        /// </summary>
        private string CLASS_NAME = "ExportToPSTPresenter";
        public static ILog m_objLogFile = LogManager.GetLogger("ExportToPSTPresenter");
        /// <summary>
        /// The PST export view, set once in the constructor; every method dereferences it without a
        /// null check.
        /// </summary>
        private MailMigrationWizard.View.ExportToPST m_objExportToPST = null;      
      
        
        public ExportToPSTPresenter(MailMigrationWizard.View.ExportToPST p_objView)
        {
            m_objExportToPST = p_objView;       
        }
        /// <summary>
        /// Shows the advanced-settings dialog pre-filled from the view, then on confirmation
        /// overwrites every advanced field of the view with the dialog's current state.
        /// </summary>
        public void AdvSettings()
        {
            AdvanceSettings objAdvSetting = new AdvanceSettings();
            try
            {
                // A selected Domino mailbox, as flagged by the view, disables the
                // remove-encryption option and its label.
                if (m_objExportToPST.m_IsDominoMailBoxSelected)
                {
                    objAdvSetting.chkBoxRemoveEncryption.Enabled = false;
                    objAdvSetting.lblRemoveEncryption.Enabled = false;
                }
                // Runs before the blocking ShowDialog call so the dialog opens with earlier
                // choices; on the first visit m_ISAdvSettings is false and nothing is copied.
                ResetAdvSettingOptions(objAdvSetting);
                objAdvSetting.ShowDialog();
                
                // A dialog closed without confirming leaves every view field as it was.
                if (objAdvSetting.ISAdvSettingsSelected)
                {
                    m_objExportToPST.m_ISAdvSettings = true;
                    m_objExportToPST.m_ISHTMLFormatting = objAdvSetting.chkBoxHTMLFormatting.Checked;
                    m_objExportToPST.m_ISInetHeader = objAdvSetting.chkBoxInetHeader.Checked;
                    m_objExportToPST.m_ISAllDocs = objAdvSetting.chkBoxAllDocuments.Checked;
                    m_objExportToPST.m_ISRemoveEncryption = objAdvSetting.chkBoxRemoveEncryption.Checked;
                    m_objExportToPST.m_ISDockLink = objAdvSetting.chkBoxDocklink.Checked;                    

                    if (objAdvSetting.chkBoxSetSMTP.Checked)
                    {
                        m_objExportToPST.m_ISSetSMTP = objAdvSetting.chkBoxSetSMTP.Checked;
                        // If no SMTP format is selected, SelectedItem is null and this line
                        // throws; control goes to the catch, which shows the invalid-settings
                        // alert, and fields already written keep their new values.
                        m_objExportToPST.m_StrSMTPFormat = objAdvSetting.cmbBoxSMTPFormat.SelectedItem.ToString();
                        m_objExportToPST.m_StrDomainName = objAdvSetting.txtBoxDomainName.Text;                        
                    }
                    else
                    {
                        m_objExportToPST.m_ISSetSMTP = false;
                        m_objExportToPST.m_StrSMTPFormat = "";
                        m_objExportToPST.m_StrDomainName = "";
                    }

                    // A path in the box reloads CSVDictionary from that file; an empty box clears
                    // the path, the flag and the dictionary.
                    if (!string.IsNullOrEmpty(objAdvSetting.txtBoxCSVFilePath.Text))
                    {
                        m_objExportToPST.m_StrCSVFilePath = objAdvSetting.txtBoxCSVFilePath.Text;
                        m_objExportToPST.m_ISAddCSV = true;                        
                        ReadCSVFile(m_objExportToPST.m_StrCSVFilePath);
                    }
                    else
                    {                        
                        m_objExportToPST.m_ISAddCSV = false;
                        m_objExportToPST.m_StrCSVFilePath = null;                        
                        m_objExportToPST.CSVDictionary.Clear();
                    }

                    if (objAdvSetting.chkBoxFolderMapping.Checked)
                    {
                        m_objExportToPST.m_ISFolderMapping = true;
                        // Stores a reference to the dialog's dictionary, not a copy, so the view
                        // and the dialog share one object.
                        m_objExportToPST.objMapFoldDictionary = objAdvSetting.objMapFoldDictionary;
                    }
                    else
                    {
                        m_objExportToPST.m_ISFolderMapping = false;
                        m_objExportToPST.objMapFoldDictionary.Clear();
                    }

                    if (objAdvSetting.chkBoxIncldFold.Checked)
                    {                        
                        m_objExportToPST.m_ISIncludeFoldList = true;
                        m_objExportToPST.m_IncludeFoldList.Clear();
                        // Only non-null, non-empty cells of the IncludeFolders column are added,
                        // each trimmed, after the list is emptied.
                        foreach (DataGridViewRow checkedRow in objAdvSetting.dtGridVwIncdFold.Rows)
                        {
                            if (checkedRow.Cells["IncludeFolders"].Value != null && !string.IsNullOrEmpty(checkedRow.Cells["IncludeFolders"].Value.ToString()))
                                m_objExportToPST.m_IncludeFoldList.Add(checkedRow.Cells["IncludeFolders"].Value.ToString().Trim());
                        }
                    }
                    else
                    {
                        m_objExportToPST.m_ISIncludeFoldList = false;
                        m_objExportToPST.m_IncludeFoldList.Clear();
                    }
                }
                objAdvSetting.Dispose();
                // Because a confirmed dialog sets m_ISAdvSettings and nothing here resets it, the
                // view's chkAdvSettings is unchecked only when no advanced settings have ever been
                // confirmed.
                if (!m_objExportToPST.m_ISAdvSettings)
                {
                    m_objExportToPST.chkAdvSettings.Checked = false;
                }
            }
            catch (Exception exAdvSetting)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + "AdvSettings(): ", exAdvSetting);
                SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.INVALID_ADVANCE_SETTINGS, Choice.OK, IconType.Error);
            }
        }

        /// <summary>
        /// Loads key-value pairs into the view's CSVDictionary. The header line is discarded, and
        /// every later line is split on commas, with field 0 as the key and field 1 as the value.
        /// Example: "k,v" gives k→v; "k" or ",v" are skipped. When a key appears twice, the later
        /// line wins.
        /// </summary>
        private void ReadCSVFile(string p_StrCSVPath)
        {
            string strCSVPath = p_StrCSVPath;
            m_objExportToPST.CSVDictionary.Clear();
            // The constructor and the first two ReadLine calls sit outside the try, so their
            // exceptions reach the catch in AdvSettings.
            StreamReader objCSVReader = new StreamReader(strCSVPath);
            string StrLine = objCSVReader.ReadLine();
            StrLine = objCSVReader.ReadLine();
            try
            {
                while (StrLine != null)
                {
                    string[] strArrTemp = StrLine.Split(new char[] { ',' });
                    if (strArrTemp.Length > 1 && !string.IsNullOrEmpty(strArrTemp[0]) && !string.IsNullOrEmpty(strArrTemp[1]))
                        m_objExportToPST.CSVDictionary[strArrTemp[0]] = strArrTemp[1];
                    StrLine = objCSVReader.ReadLine();
                }
                
            }
            catch (Exception CSVExp)
            {
                // Errors inside the loop are logged without a stack trace and swallowed, so a
                // partly filled dictionary is kept.
                m_objLogFile.Error(CLASS_NAME + "->" + "ReadCSVFile :" + CSVExp.Message);
            }
            finally
            {
                objCSVReader.Close();
            }
            
        }
        /// <summary>
        /// Restores stored advanced options into the dialog only when m_ISAdvSettings is true; the
        /// SMTP, folder-mapping and include-folder parts are restored only when their own flags are
        /// on.
        /// </summary>
        private void ResetAdvSettingOptions(AdvanceSettings p_objAdvSetting)
        {
            try
            {
                if (m_objExportToPST.m_ISAdvSettings)
                {
                    p_objAdvSetting.chkBoxHTMLFormatting.Checked = m_objExportToPST.m_ISHTMLFormatting;
                    p_objAdvSetting.chkBoxInetHeader.Checked = m_objExportToPST.m_ISInetHeader;
                    p_objAdvSetting.chkBoxRemoveEncryption.Checked = m_objExportToPST.m_ISRemoveEncryption;
                    p_objAdvSetting.chkBoxAllDocuments.Checked = m_objExportToPST.m_ISAllDocs;
                    p_objAdvSetting.chkBoxDocklink.Checked = m_objExportToPST.m_ISDockLink;
                    p_objAdvSetting.chkBoxSetSMTP.Checked = m_objExportToPST.m_ISSetSMTP;

                    if (p_objAdvSetting.chkBoxSetSMTP.Checked)
                    {
                        p_objAdvSetting.cmbBoxSMTPFormat.SelectedItem = m_objExportToPST.m_StrSMTPFormat;
                        p_objAdvSetting.txtBoxDomainName.Text = m_objExportToPST.m_StrDomainName;
                    }

                    p_objAdvSetting.chkBoxFolderMapping.Checked = m_objExportToPST.m_ISFolderMapping;
                    if (p_objAdvSetting.chkBoxFolderMapping.Checked)
                    {
                        // The dialog gets the view's dictionary object, and the first key in
                        // enumeration order becomes the combo selection; an empty dictionary
                        // leaves the selection as it was.
                        p_objAdvSetting.objMapFoldDictionary = m_objExportToPST.objMapFoldDictionary;
                        Dictionary<string, string>.KeyCollection keyColl = p_objAdvSetting.objMapFoldDictionary.Keys;
                        foreach (string firstitem in keyColl)
                        {
                            p_objAdvSetting.cmbBoxFolderList.SelectedItem = firstitem;
                            break;
                        }
                        // A null selection converts to an empty string, and the rename box is
                        // filled only if the selection is a key in the mapping.
                        string selectedItem = Convert.ToString(p_objAdvSetting.cmbBoxFolderList.SelectedItem);
                        if (p_objAdvSetting.objMapFoldDictionary.ContainsKey(selectedItem))
                            p_objAdvSetting.txtBoxChngFoldName.Text = p_objAdvSetting.objMapFoldDictionary[selectedItem];
                    }

                    p_objAdvSetting.txtBoxCSVFilePath.Text = m_objExportToPST.m_StrCSVFilePath;
                    p_objAdvSetting.chkBoxIncldFold.Checked = m_objExportToPST.m_ISIncludeFoldList;
                    if (p_objAdvSetting.chkBoxIncldFold.Checked)
                    {
                        // Clearing first stops rows from piling up when the dialog is reopened.
                        p_objAdvSetting.dtGridVwIncdFold.Rows.Clear();
                        foreach (string strFolder in m_objExportToPST.m_IncludeFoldList)
                        {
                            p_objAdvSetting.dtGridVwIncdFold.Rows.Add(new object[] { strFolder });
                        }
                    }

                }
            }
            catch (Exception p_objExp)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + "ResetAdvSettingOptions(): ", p_objExp);
            }
        }

        /// <summary>
        /// Restores the active mail range into the dialog. After a confirmed close, the date
        /// checkbox decides whether a new range is stored or the filter is switched off; a
        /// cancelled dialog changes nothing.
        /// </summary>
        public void SetMailFilter()
        {            
            
            try
            {
                MailFilters objMailFilter = new MailFilters();

                if (m_objExportToPST.m_ISEmailFilter)
                {
                    objMailFilter.chkBoxIncldDate.Checked = true;
                    objMailFilter.dtEmailFrom.Value = m_objExportToPST.EmailFrom;
                    objMailFilter.dtEmailTo.Value = m_objExportToPST.EmailTo;
                }
                objMailFilter.ShowDialog();

                if (objMailFilter.ISFilterApplied)
                {
                    if (objMailFilter.chkBoxIncldDate.Checked)
                    {
                        m_objExportToPST.m_ISEmailFilter = true;
                        // The dates come from the dialog's EmailFrom and EmailTo members rather
                        // than from its pickers.
                        m_objExportToPST.EmailFrom = objMailFilter.EmailFrom;
                        m_objExportToPST.EmailTo = objMailFilter.EmailTo;
                    }
                    else
                    {
                        m_objExportToPST.m_ISEmailFilter = false;
                    }
                }
                objMailFilter.Dispose();
                // Unchecks the mail-filter radio button whenever the filter flag is off.
                if (!m_objExportToPST.m_ISEmailFilter)
                {
                    m_objExportToPST.rdBtnMailFilters.Checked = false;
                }
            }
            catch (Exception p_objExp)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + "btnMailFilter_Click(): ", p_objExp);
            }
        }
        /// <summary>
        /// Calendar counterpart of SetMailFilter, reading the range from the dialog's dtFrom and
        /// dtTo pickers.
        /// </summary>
        public void SetCalFilter()
        {
            CalendarFilters objCalFilter = null;
            try
            {
                objCalFilter = new CalendarFilters();

                if (m_objExportToPST.m_ISCalFilter)
                {
                    objCalFilter.chkBoxIncldDate.Checked = true;
                    objCalFilter.dtFrom.Value = m_objExportToPST.CalFrom;
                    objCalFilter.dtTo.Value = m_objExportToPST.CalTo;
                }
                objCalFilter.ShowDialog();

                if (objCalFilter.ISFilterApplied)
                {
                    if (objCalFilter.chkBoxIncldDate.Checked)
                    {
                        m_objExportToPST.m_ISCalFilter = true;
                        m_objExportToPST.CalFrom = objCalFilter.dtFrom.Value;
                        m_objExportToPST.CalTo = objCalFilter.dtTo.Value;
                    }
                    else
                    {
                        m_objExportToPST.m_ISCalFilter = false;
                    }
                }
                objCalFilter.Dispose();
                if (!m_objExportToPST.m_ISCalFilter)
                {
                    m_objExportToPST.rdBtnCalFilters.Checked = false;
                }
            }
            catch (Exception p_objExp)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + "btnCalFilter_Click(): ", p_objExp);
            }
        }

        /// <summary>
        /// Task counterpart of the same pre-fill, show, copy-back and uncheck sequence.
        /// </summary>
        public void SetTaskFilter()
        {
            try
            {
                TaskFilter objTaskFilter = new TaskFilter();
                if (m_objExportToPST.m_ISTaskFilter)
                {
                    objTaskFilter.chkIncldDate.Checked = true;
                    objTaskFilter.dtFrom.Value = m_objExportToPST.TaskFrom;
                    objTaskFilter.dtTo.Value = m_objExportToPST.TaskTo;
                }
                objTaskFilter.ShowDialog();

                if (objTaskFilter.ISFilterApplied)
                {
                    if (objTaskFilter.chkIncldDate.Checked)
                    {
                        m_objExportToPST.m_ISTaskFilter = true;
                        m_objExportToPST.TaskFrom = objTaskFilter.dtFrom.Value;
                        m_objExportToPST.TaskTo = objTaskFilter.dtTo.Value;
                    }
                    else
                    {
                        m_objExportToPST.m_ISTaskFilter = false;
                    }
                }
                objTaskFilter.Dispose();
                if (!m_objExportToPST.m_ISTaskFilter)
                {
                    m_objExportToPST.rdBtnTaskFilters.Checked = false;
                }
            }
            catch (Exception p_objExp)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + "btnTaskFilter_Click(): ", p_objExp);
            }
        }
        /// <summary>
        /// Journal counterpart of the same sequence.
        /// </summary>
        public void SetJournalFilter()
        {
            try
            {
                JournalFilters objJournalFilter = new JournalFilters();
                if (m_objExportToPST.m_ISJournalFilter)
                {
                    objJournalFilter.chkIncldDate.Checked = true;
                    objJournalFilter.dtFrom.Value = m_objExportToPST.JournalFrom;
                    objJournalFilter.dtTo.Value = m_objExportToPST.JournalTo;
                }
                objJournalFilter.ShowDialog();

                if (objJournalFilter.ISFilterApplied)
                {
                    if (objJournalFilter.chkIncldDate.Checked)
                    {
                        m_objExportToPST.m_ISJournalFilter = true;
                        m_objExportToPST.JournalFrom = objJournalFilter.dtFrom.Value;
                        m_objExportToPST.JournalTo = objJournalFilter.dtTo.Value;
                    }
                    else
                    {
                        m_objExportToPST.m_ISJournalFilter = false;
                    }
                }
                objJournalFilter.Dispose();
                if (!m_objExportToPST.m_ISJournalFilter)
                {
                    m_objExportToPST.rdBtnJournalFilters.Checked = false;
                }
            }
            catch (Exception p_objExp)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + "btnJournalFilter_Click()", p_objExp);
            }
        }
        /// <summary>
        /// Stores which contact fields the export uses to match duplicates, as a list of field
        /// names on the view.
        /// </summary>
        public void SetContFilter()
        {
            DupContactsFields objContFilter = new DupContactsFields();
            try
            {
                if (m_objExportToPST.m_ISDupContFields)
                {                    
                    // Only these three boxes are reset first; each stored name equal to one of the
                    // twelve known fields then checks its box, and unknown names have no effect.
                    objContFilter.chkBoxFullName.Checked = false;
                    objContFilter.chkBoxMailAddr.Checked = false;
                    objContFilter.chkBoxMobileNo.Checked = false;
                    foreach (string Key in m_objExportToPST.m_objDupContFields)
                    {
                        if (Key == "FullName")
                        {
                            objContFilter.chkBoxFullName.Checked = true;
                        }
                        if (Key == "Email1Address")
                        {
                            objContFilter.chkBoxMailAddr.Checked = true;
                        }
                        if (Key == "MobileTelephoneNumber")
                        {
                            objContFilter.chkBoxMobileNo.Checked = true;
                        }
                        if (Key == "JobTitle")
                        {
                            objContFilter.chkBoxJobTitle.Checked = true;
                        }
                        if (Key == "BusinessAddress")
                        {
                            objContFilter.chkBusinessAddr.Checked = true;
                        }
                        if (Key == "HomeTelephoneNumber")
                        {
                            objContFilter.chkBoxHomePhNo.Checked = true;
                        }
                        if (Key == "Location")
                        {
                            objContFilter.chkBoxLocation.Checked = true;
                        }
                        if (Key == "Categories")
                        {
                            objContFilter.chkBoxCategories.Checked = true;
                        }
                        if (Key == "CompanyName")
                        {
                            objContFilter.chkBoxCompany.Checked = true;
                        }
                        if (Key == "Birthday")
                        {
                            objContFilter.chkBoxBirthDay.Checked = true;
                        }
                        if (Key == "BusinessFaxNumber")
                        {
                            objContFilter.chkBoxBussinessFaxNo.Checked = true;
                        }
                        if (Key == "BusinessTelephoneNumber")
                        {
                            objContFilter.chkBoxBussinessPhNo.Checked = true;
                        }
                    }
                }
                objContFilter.ShowDialog();

                // A confirmed dialog hands its list object to the view as it is.
                if (objContFilter.ISFilterApplied)
                {   
                    m_objExportToPST.m_ISDupContFields = true;
                    m_objExportToPST.m_objDupContFields = objContFilter.m_objArrList;           
                }
                objContFilter.Dispose();
                // With no fields chosen, the option is switched off and chkBoxExcldDupContacts is
                // unchecked, even after a confirmed dialog.
                if (m_objExportToPST.m_objDupContFields.Count == 0)
                {
                    m_objExportToPST.m_ISDupContFields = false;
                    m_objExportToPST.chkBoxExcldDupContacts.Checked = false;
                }
            }
            catch (Exception p_objExp)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + "btnContFilter_Click(): ", p_objExp);
            }
        }

    }
}
