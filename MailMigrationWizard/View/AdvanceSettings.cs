/*
 * Gathers the advanced export settings in one dialog and checks them only when OK is pressed; the
 * caller reads the public controls and fields afterwards. Folder mapping is kept live: picking a
 * folder loads its mapped name into the text box, and editing that box writes the mapping back. On
 * OK, GetInvalidSettingMessage runs its checks in a fixed order and the first failure is shown.
 * Only a passing check sets ISAdvSettingsSelected and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using SysFramework.Tools;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// The advanced settings of an export: conversion options, SMTP addresses, a CSV address file,
    /// folder mapping and the folders to include. OK checks them and sets ISAdvSettingsSelected.
    /// </summary>
    public class AdvanceSettings : Form
    {
        private const string CLASS_NAME = "AdvanceSettings";
        private static ILog m_objLogFile = LogManager.GetLogger("AdvanceSettings");
        public CheckBox chkBoxHTMLFormatting = ViewLayout.NewCheckBox("Keep HTML formatting", false);
        public CheckBox chkBoxInetHeader = ViewLayout.NewCheckBox("Keep Internet headers", false);
        public CheckBox chkBoxAllDocuments = ViewLayout.NewCheckBox("All documents", false);
        public CheckBox chkBoxDocklink = ViewLayout.NewCheckBox("Doc links", false);
        public CheckBox chkBoxRemoveEncryption = ViewLayout.NewCheckBox("", false);
        public Label lblRemoveEncryption = ViewLayout.NewLabel("Remove encryption");
        public CheckBox chkBoxSetSMTP = ViewLayout.NewCheckBox("Set SMTP addresses", false);
        public ComboBox cmbBoxSMTPFormat = new ComboBox();
        public TextBox txtBoxDomainName = ViewLayout.NewTextBox(160);
        public TextBox txtBoxCSVFilePath = ViewLayout.NewTextBox(260);
        public CheckBox chkBoxFolderMapping = ViewLayout.NewCheckBox("Map folder", false);
        public ComboBox cmbBoxFolderList = new ComboBox();
        public TextBox txtBoxChngFoldName = ViewLayout.NewTextBox(160);
        /// <summary>
        /// Folder name from the list mapped to its new name; at most one entry per folder, and a
        /// blank name removes the entry.
        /// </summary>
        public Dictionary<string, string> objMapFoldDictionary = new Dictionary<string, string>();
        public CheckBox chkBoxIncldFold = ViewLayout.NewCheckBox("Include only these folders:", false);
        public DataGridView dtGridVwIncdFold = new DataGridView();
        /// <summary>
        /// Stays false on Cancel or when a check fails; becomes true only on a valid OK.
        /// </summary>
        public bool ISAdvSettingsSelected = false;

        public AdvanceSettings()
        {
            ClientSize = new Size(520, 430);
            cmbBoxSMTPFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbBoxSMTPFormat.Items.AddRange(new object[] { "firstname.lastname", "firstname_lastname", "firstnamelastname", "lastname.firstname", "firstinitiallastname" });
            cmbBoxSMTPFormat.Width = 160;
            cmbBoxFolderList.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbBoxFolderList.Items.AddRange(new object[] { "Inbox", "Sent Items", "Drafts", "Deleted Items", "Junk E-mail", "Outbox", "Archive" });
            // Setting the text here raises TextChanged, which writes the same value back, or
            // removes the entry again when it is empty.
            cmbBoxFolderList.SelectedIndexChanged += (s, e) => txtBoxChngFoldName.Text = objMapFoldDictionary.ContainsKey(cmbBoxFolderList.Text) ? objMapFoldDictionary[cmbBoxFolderList.Text] : "";
            txtBoxChngFoldName.TextChanged += txtBoxChngFoldName_TextChanged;
            dtGridVwIncdFold.Columns.Add("IncludeFolders", "Folder");
            dtGridVwIncdFold.Columns[0].Width = 300;
            dtGridVwIncdFold.Size = new Size(480, 100);

            FlowLayoutPanel objColumn = ViewLayout.Column(this);
            ViewLayout.AddRow(objColumn, chkBoxHTMLFormatting, chkBoxInetHeader, chkBoxAllDocuments, chkBoxDocklink);
            ViewLayout.AddRow(objColumn, chkBoxRemoveEncryption, lblRemoveEncryption);
            ViewLayout.AddRow(objColumn, chkBoxSetSMTP, cmbBoxSMTPFormat, ViewLayout.NewLabel("@"), txtBoxDomainName);
            ViewLayout.AddRow(objColumn, ViewLayout.NewLabel("CSV file"), txtBoxCSVFilePath, ViewLayout.NewButton("Browse...", btnBrowseCSV_Click));
            ViewLayout.AddRow(objColumn, chkBoxFolderMapping, cmbBoxFolderList, ViewLayout.NewLabel("to"), txtBoxChngFoldName);
            ViewLayout.AddRow(objColumn, chkBoxIncldFold);
            ViewLayout.AddRow(objColumn, dtGridVwIncdFold);
            ViewLayout.AddOkCancel(this, objColumn, btnOk_Click);
        }

        private void txtBoxChngFoldName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // With no folder picked there is no key to store under, so the typed name is
                // ignored.
                if (cmbBoxFolderList.SelectedIndex < 0)
                    return;
                // Clearing the box unmaps the folder; Remove on a folder that was never mapped
                // does nothing.
                if (string.IsNullOrEmpty(txtBoxChngFoldName.Text.Trim()))
                    objMapFoldDictionary.Remove(cmbBoxFolderList.Text);
                else
                    objMapFoldDictionary[cmbBoxFolderList.Text] = txtBoxChngFoldName.Text.Trim();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->txtBoxChngFoldName_TextChanged: ", ex);
            }
        }

        private void btnBrowseCSV_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog objDialog = new OpenFileDialog();
                objDialog.Filter = "CSV files (*.csv)|*.csv";
                if (objDialog.ShowDialog() == DialogResult.OK)
                    txtBoxCSVFilePath.Text = objDialog.FileName;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->btnBrowseCSV_Click: ", ex);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                string strMessage = GetInvalidSettingMessage();
                if (strMessage != null)
                {
                    SysUtil.ShowAlert(ResourceFile.APP_NAME, strMessage, Choice.OK, IconType.Error);
                    return;
                }
                ISAdvSettingsSelected = true;
                Close();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->btnOk_Click: ", ex);
            }
        }

        /// <summary>
        /// The message for the first setting that is not valid, or null when all are.
        /// </summary>
        private string GetInvalidSettingMessage()
        {
            // SMTP checks run only when setting SMTP is checked, in order: a format picked, a
            // domain entered, then the domain pattern.
            if (chkBoxSetSMTP.Checked)
            {
                if (cmbBoxSMTPFormat.SelectedIndex < 0)
                    return ResourceFile.SELECT_SMTP_FORMAT;
                if (string.IsNullOrEmpty(txtBoxDomainName.Text.Trim()))
                    return ResourceFile.ENTER_DOMAIN_NAME;
                // The domain needs at least two dot-separated labels of letters, digits or
                // hyphens: "example.com" passes, while "localhost" and "a..com" fail.
                if (!Regex.IsMatch(txtBoxDomainName.Text.Trim(), @"^[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)+$"))
                    return ResourceFile.ENTER_VALID_DOMAIN_NAME;
            }
            string strCSV = txtBoxCSVFilePath.Text.Trim();
            // An empty path is allowed; a typed one must exist and end in .csv in any letter case,
            // so "list.CSV" passes and "list.txt" fails.
            if (strCSV.Length > 0 && (!File.Exists(strCSV) || !strCSV.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)))
                return ResourceFile.SELECT_VALID_CSV_FILE;
            if (chkBoxFolderMapping.Checked)
            {
                if (cmbBoxFolderList.SelectedIndex < 0)
                    return ResourceFile.SELECT_FOLDER_FOR_MAPPING;
                // Checks that any folder has a mapping, not only the one currently picked.
                if (objMapFoldDictionary.Count == 0)
                    return ResourceFile.ENTER_MAPPED_FOLDER;
            }
            if (chkBoxIncldFold.Checked)
            {
                bool bHasFolder = false;
                // One non-blank cell is enough; null cells and whitespace-only cells are skipped.
                foreach (DataGridViewRow objRow in dtGridVwIncdFold.Rows)
                {
                    if (objRow.Cells["IncludeFolders"].Value != null && objRow.Cells["IncludeFolders"].Value.ToString().Trim().Length > 0)
                        bHasFolder = true;
                }
                if (!bHasFolder)
                    return ResourceFile.ENTER_INCLUDE_FOLDER_LIST;
            }
            return null;
        }
    }
}
