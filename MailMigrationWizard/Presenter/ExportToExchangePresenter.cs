/*
 * Runs the advanced-settings dialog for the Exchange export view and keeps its choices on the
 * view. AdvSettings first fills a new AdvanceSettings dialog from the view's public fields via
 * ResetAdvSettingOptions, shows it modally, and on confirmation copies every option back into
 * those fields. When a CSV path is given, ReadCSVFile reloads the view's CSVDictionary from it. If
 * no settings have ever been confirmed, the view's advanced-options checkbox is unchecked again,
 * and failures are logged, with AdvSettings also showing an alert.
 */
namespace MailMigrationWizard.Presenter
{
    using log4net;
    using MailMigrationWizard;
    using MailMigrationWizard.View;
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.IO;
    using System.Windows.Forms;
    using SysFramework.Tools;

    internal class ExportToExchangePresenter
    {
        private string CLASS_NAME;
        public static ILog m_objLogFile;
        /// <summary>
        /// The view whose public fields this presenter reads and overwrites; supplied by the
        /// constructor.
        /// </summary>
        private ExportToExchange m_objExchView;

        static ExportToExchangePresenter()
        {
            m_objLogFile = LogManager.GetLogger("ExportToExchangePresenter");
        }

        public ExportToExchangePresenter(ExportToExchange p_objExchView)
        {
            this.CLASS_NAME = "ExportToExchangePresenter";
            this.m_objExchView = null;
            this.m_objExchView = p_objExchView;
        }

        /// <summary>
        /// Opens the dialog and, only if it reports ISAdvSettingsSelected, overwrites the view's
        /// advanced options. If the dialog does not report a selection, the view keeps its earlier
        /// values. An exception partway through leaves the fields already copied changed and shows
        /// the invalid-settings alert.
        /// </summary>
        public void AdvSettings()
        {
            AdvanceSettings settings = new AdvanceSettings();
            try
            {
                // For a Domino mailbox the remove-encryption controls are disabled, but the
                // checkbox's value is still copied back later.
                if (this.m_objExchView.m_IsDominoMailBoxSelected)
                {
                    settings.chkBoxRemoveEncryption.Enabled = false;
                    settings.lblRemoveEncryption.Enabled = false;
                }

                // Must run before ShowDialog so the dialog opens showing the choices made last
                // time.
                this.ResetAdvSettingOptions(settings);
                settings.ShowDialog();
                if (settings.ISAdvSettingsSelected)
                {
                    this.m_objExchView.m_ISAdvSettings = true;
                    this.m_objExchView.m_ISHTMLFormatting = settings.chkBoxHTMLFormatting.Checked;
                    this.m_objExchView.m_ISInetHeader = settings.chkBoxInetHeader.Checked;
                    this.m_objExchView.m_ISAllDocs = settings.chkBoxAllDocuments.Checked;
                    this.m_objExchView.m_ISRemoveEncryption = settings.chkBoxRemoveEncryption.Checked;
                    this.m_objExchView.m_ISDockLink = settings.chkBoxDocklink.Checked;
                    // SMTP format and domain are kept only while SMTP is enabled; otherwise they
                    // are reset to empty strings. With SMTP checked but no format chosen,
                    // SelectedItem is null, ToString throws, and the catch shows the alert.
                    if (settings.chkBoxSetSMTP.Checked)
                    {
                        this.m_objExchView.m_ISSetSMTP = settings.chkBoxSetSMTP.Checked;
                        this.m_objExchView.m_StrSMTPFormat = settings.cmbBoxSMTPFormat.SelectedItem.ToString();
                        this.m_objExchView.m_StrDomainName = settings.txtBoxDomainName.Text;
                    }
                    else
                    {
                        this.m_objExchView.m_ISSetSMTP = false;
                        this.m_objExchView.m_StrSMTPFormat = "";
                        this.m_objExchView.m_StrDomainName = "";
                    }

                    // A non-empty path reloads the mapping from the file, and an empty one clears
                    // both the path and the loaded dictionary.
                    if (!string.IsNullOrEmpty(settings.txtBoxCSVFilePath.Text))
                    {
                        this.m_objExchView.m_StrCSVFilePath = settings.txtBoxCSVFilePath.Text;
                        this.m_objExchView.m_ISAddCSV = true;
                        ReadCSVFile(this.m_objExchView.m_StrCSVFilePath);
                    }
                    else
                    {
                        this.m_objExchView.m_ISAddCSV = false;
                        this.m_objExchView.m_StrCSVFilePath = null;
                        this.m_objExchView.CSVDictionary.Clear();
                    }

                    if (settings.chkBoxFolderMapping.Checked)
                    {
                        this.m_objExchView.m_ISFolderMapping = true;
                        // Stores the dialog's dictionary object itself, so the view and the dialog
                        // share one instance.
                        this.m_objExchView.objMapFoldDictionary = settings.objMapFoldDictionary;
                    }
                    else
                    {
                        this.m_objExchView.m_ISFolderMapping = false;
                        // Clears the view's dictionary in place, which is the same object given to
                        // the dialog when it was pre-filled.
                        this.m_objExchView.objMapFoldDictionary.Clear();
                    }

                    if (settings.chkBoxIncldFold.Checked)
                    {
                        this.m_objExchView.m_ISIncludeFoldList = true;
                        this.m_objExchView.m_IncludeFoldList.Clear();

                        // Rebuilds the include list from the grid, skipping rows whose
                        // IncludeFolders cell is null or empty and trimming the others.
                        foreach (DataGridViewRow objRow in settings.dtGridVwIncdFold.Rows)
                        {
                            if (objRow.Cells["IncludeFolders"].Value != null && !string.IsNullOrEmpty(objRow.Cells["IncludeFolders"].Value.ToString()))
                                this.m_objExchView.m_IncludeFoldList.Add((objRow.Cells["IncludeFolders"].Value.ToString().Trim()));
                        }
                    }
                    else
                    {
                        this.m_objExchView.m_ISIncludeFoldList = false;
                        this.m_objExchView.m_IncludeFoldList.Clear();
                    }

                }

                settings.Dispose();
                // m_ISAdvSettings stays false until some dialog run has been confirmed, so the
                // checkbox is unchecked only while no settings exist.
                if (!this.m_objExchView.m_ISAdvSettings)
                {
                    this.m_objExchView.chkAdvOptions.Checked = false;
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->AdvSettings :" + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
                SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.INVALID_ADVANCE_SETTINGS, Choice.OK, IconType.Error);
            }
        }

        /// <summary>
        /// Replaces CSVDictionary with pairs read from the file: the first line is treated as a
        /// header and skipped, and every later line is split on commas. Column 0 becomes the key
        /// and column 1 the value, so "a,b,c" maps a to b. Lines with fewer than two columns or an
        /// empty first or second column are ignored, and a repeated key keeps its last value.
        /// </summary>
        private void ReadCSVFile(string p_StrCSVPath)
        {
            string strFilePath = p_StrCSVPath;
            this.m_objExchView.CSVDictionary.Clear();
            StreamReader oReader = new StreamReader(strFilePath);
            string strTmp = oReader.ReadLine();

            // The first ReadLine discards the header and this one fetches the first data line; for
            // an empty or header-only file it returns null and the loop never runs.
            strTmp = oReader.ReadLine();

            try
            {
                while (strTmp != null)
                {
                    string[] strArr = strTmp.Split(',');

                    if (strArr.Length > 1 && !string.IsNullOrEmpty(strArr[0]) && !string.IsNullOrEmpty(strArr[1]))
                        this.m_objExchView.CSVDictionary[strArr[0]] = strArr[1];

                    strTmp = oReader.ReadLine();
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->ReadCSVFile :" + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
            finally
            {
                // Closing in finally releases the file even when a line fails to process.
                oReader.Close();
            }
        }

        /// <summary>
        /// Copies the view's saved options into the dialog, but only after a confirmed run has set
        /// m_ISAdvSettings; before that the dialog keeps its own defaults.
        /// </summary>
        private void ResetAdvSettingOptions(AdvanceSettings p_objAdvSetting)
        {
            try
            {
                if (this.m_objExchView.m_ISAdvSettings)
                {
                    p_objAdvSetting.chkBoxHTMLFormatting.Checked = this.m_objExchView.m_ISHTMLFormatting;
                    p_objAdvSetting.chkBoxInetHeader.Checked = this.m_objExchView.m_ISInetHeader;
                    p_objAdvSetting.chkBoxRemoveEncryption.Checked = this.m_objExchView.m_ISRemoveEncryption;
                    p_objAdvSetting.chkBoxAllDocuments.Checked = this.m_objExchView.m_ISAllDocs;
                    p_objAdvSetting.chkBoxDocklink.Checked = this.m_objExchView.m_ISDockLink;
                    p_objAdvSetting.chkBoxSetSMTP.Checked = this.m_objExchView.m_ISSetSMTP;
                    if (p_objAdvSetting.chkBoxSetSMTP.Checked)
                    {
                        p_objAdvSetting.cmbBoxSMTPFormat.SelectedItem = this.m_objExchView.m_StrSMTPFormat;
                        p_objAdvSetting.txtBoxDomainName.Text = this.m_objExchView.m_StrDomainName;
                    }
                    p_objAdvSetting.chkBoxFolderMapping.Checked = this.m_objExchView.m_ISFolderMapping;
                    if (p_objAdvSetting.chkBoxFolderMapping.Checked)
                    {
                        // The view's dictionary instance is handed to the dialog, so edits made in
                        // the dialog change the view's dictionary directly.
                        p_objAdvSetting.objMapFoldDictionary = this.m_objExchView.objMapFoldDictionary;
                        Dictionary<string, string>.KeyCollection keyCollection = p_objAdvSetting.objMapFoldDictionary.Keys;

                        // Selects the first key in the dictionary's enumeration order in the
                        // folder combo, then shows that key's mapped name. With an empty
                        // dictionary the selection is left as it was, and the lookup only fills
                        // the text if the selected item is a key.
                        foreach (string key in keyCollection)
                        {
                            p_objAdvSetting.cmbBoxFolderList.SelectedItem = key;
                            break;
                        }
                        string strKey = Convert.ToString(p_objAdvSetting.cmbBoxFolderList.SelectedItem);
                        if (p_objAdvSetting.objMapFoldDictionary.ContainsKey(strKey))
                            p_objAdvSetting.txtBoxChngFoldName.Text = p_objAdvSetting.objMapFoldDictionary[strKey];
                    }
                    p_objAdvSetting.txtBoxCSVFilePath.Text = this.m_objExchView.m_StrCSVFilePath;
                    p_objAdvSetting.chkBoxIncldFold.Checked = this.m_objExchView.m_ISIncludeFoldList;

                    if (p_objAdvSetting.chkBoxIncldFold.Checked)
                    {
                        // Clears the grid before adding the saved folders back, one single-cell
                        // row each, so rows are not duplicated across runs.
                        p_objAdvSetting.dtGridVwIncdFold.Rows.Clear();
                        foreach (string strFoldName in this.m_objExchView.m_IncludeFoldList)
                        {
                            p_objAdvSetting.dtGridVwIncdFold.Rows.Add(strFoldName);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->ResetAdvSettingOptions(): ", exception);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }
    }
}
