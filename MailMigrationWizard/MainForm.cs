using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using log4net;
using MailMigrationWizard.Classes;
using MailMigrationWizard.View;
using SysFramework.Tools;

namespace MailMigrationWizard
{
    /// <summary>
    /// The wizard's window: page 0 lists the mailbox files and the target, page 1 holds the
    /// target's options, page 2 runs the export.
    /// </summary>
    public class MainForm : Form
    {
        private const string CLASS_NAME = "MainForm";
        private static ILog m_objLogFile = LogManager.GetLogger("MainForm");

        public Source SourceType;
        public Target TargetType;

        public NSFSourceView m_objSourceView = new NSFSourceView();
        public ExportToPST m_objExportToPST = new ExportToPST();
        public ExportToOffice365 m_objExportToOffice365 = new ExportToOffice365();
        public ExportToExchange m_objExportToExchange = new ExportToExchange();
        public SecondStepUserControl m_objSecondStep;
        public RadioButton[] m_rdBtnTargets = new RadioButton[4];
        public Button btnBack;
        public Button btnNext;
        private Panel m_objPage = new Panel();
        private Panel m_objSourcePage = new Panel();
        private int m_iPage = 0;

        /// <summary>
        /// Any failure here, such as an unknown folder type, is only logged, and the form is left
        /// partly built.
        /// </summary>
        public MainForm(string p_strSourcePath, string p_strFolderType)
        {
            try
            {
                SourceType = (Source)Enum.Parse(typeof(Source), p_strFolderType, true);
                m_objSecondStep = new SecondStepUserControl(this);
                Text = ResourceFile.APP_TITLE;
                ClientSize = new Size(700, 480);

                // The order must match Target, because btnNext_Click casts the checked button's
                // index to Target.
                string[] strArrTargets = { "PST", "MBOX", "Office 365", "Exchange" };
                FlowLayoutPanel objTargets = new FlowLayoutPanel();
                objTargets.Dock = DockStyle.Bottom;
                objTargets.Height = 36;
                objTargets.Controls.Add(ViewLayout.NewLabel("Migrate to:"));
                for (int iIndex = 0; iIndex < m_rdBtnTargets.Length; iIndex++)
                {
                    m_rdBtnTargets[iIndex] = new RadioButton();
                    m_rdBtnTargets[iIndex].Text = strArrTargets[iIndex];
                    m_rdBtnTargets[iIndex].AutoSize = true;
                    objTargets.Controls.Add(m_rdBtnTargets[iIndex]);
                }
                // The first button starts checked, so a target is set even if the user never picks
                // one.
                m_rdBtnTargets[0].Checked = true;
                m_objSourcePage.Dock = DockStyle.Fill;
                m_objSourcePage.Controls.Add(m_objSourceView);
                m_objSourcePage.Controls.Add(objTargets);

                btnBack = ViewLayout.NewButton("< Back", (s, e) => ShowPage(m_iPage - 1));
                btnNext = ViewLayout.NewButton("Next >", btnNext_Click);
                FlowLayoutPanel objButtons = new FlowLayoutPanel();
                objButtons.Dock = DockStyle.Bottom;
                objButtons.Height = 40;
                // Right to left, so reading from the left the buttons appear as Back, Next,
                // Cancel.
                objButtons.FlowDirection = FlowDirection.RightToLeft;
                objButtons.Controls.Add(ViewLayout.NewButton("Cancel", (s, e) => Close()));
                objButtons.Controls.Add(btnNext);
                objButtons.Controls.Add(btnBack);
                m_objPage.Dock = DockStyle.Fill;
                // The fill panel is added before the bottom bar. Docking is laid out from the last
                // added control, so the bar takes its strip first and the page fills what is left.
                Controls.Add(m_objPage);
                Controls.Add(objButtons);

                // A path handed to the constructor is only prefilled when the file exists.
                if (File.Exists(p_strSourcePath))
                {
                    m_objSourceView.NSFGridView.Rows.Add(p_strSourcePath);
                    m_objSourceView.btnRemove.Enabled = true;
                }
                ShowPage(0);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->MainForm: ", ex);
            }
        }

        /// <summary>
        /// Shows page p_iPage of the wizard.
        /// </summary>
        public void ShowPage(int p_iPage)
        {
            try
            {
                m_iPage = p_iPage;
                m_objPage.Controls.Clear();
                // Page 0 shows the kept source page, page 1 the target's options, and any other
                // page the export step.
                m_objPage.Controls.Add(p_iPage == 0 ? m_objSourcePage : p_iPage == 1 ? (Control)GetOptionsView() : m_objSecondStep);
                // Back is offered only from the options page. Next is hidden once the export page
                // is shown.
                btnBack.Visible = p_iPage == 1;
                btnNext.Visible = p_iPage < 2;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->ShowPage: ", ex);
            }
        }

        /// <summary>
        /// The option view of the chosen target.
        /// </summary>
        public ExportOptionsView GetOptionsView()
        {
            if (TargetType == Target.OFFICE365)
                return m_objExportToOffice365;
            if (TargetType == Target.EXCHANGE)
                return m_objExportToExchange;
            // PST and MBOX share one view, and only PST offers the split options.
            m_objExportToPST.ShowSplitOptions(TargetType == Target.PST);
            return m_objExportToPST;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_iPage == 0)
                {
                    if (m_objSourceView.NSFGridView.Rows.Count == 0)
                    {
                        SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.SELECT_NSF_FILE, Choice.OK, IconType.Information);
                        return;
                    }
                    // This relies on the button order matching Target. It would be -1 if no button
                    // were checked.
                    TargetType = (Target)Array.FindIndex(m_rdBtnTargets, r => r.Checked);
                    List<string> objFiles = new List<string>();
                    foreach (DataGridViewRow objRow in m_objSourceView.NSFGridView.Rows)
                        objFiles.Add(objRow.Cells[0].Value.ToString());
                    GetOptionsView().SetSourceFiles(objFiles);
                    ShowPage(1);
                }
                else if (GetOptionsView().ValidateOptions())
                {
                    // Runs only once the option view accepts its inputs.
                    StartExport();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->btnNext_Click: ", ex);
            }
        }

        /// <summary>
        /// Hands the options to the export step and starts it.
        /// </summary>
        private void StartExport()
        {
            ExportOptionsView objOptions = GetOptionsView();
            // A copy, so later changes to the options table do not reach the running export.
            m_objSecondStep.m_objSelNSFDataTable = objOptions.m_objSelNSFDataTable.Copy();
            m_objSecondStep.m_objFilterOptions = objOptions.GetFilterOptions();
            m_objSecondStep.m_IsMaintainFoldHierarchy = objOptions.chkMaintainFolderHierarchy.Checked;
            m_objSecondStep.m_ISDominoMailBoxSelected = objOptions.m_IsDominoMailBoxSelected;
            m_objSecondStep.m_objExportInfo = new ExportInfo();
            // Holds only while Target and ExportAS keep the same order.
            m_objSecondStep.m_objExportInfo.ExpAs = (ExportAS)TargetType;
            m_objSecondStep.m_objExportInfo.ExportFilterOptions = m_objSecondStep.m_objFilterOptions;
            if (objOptions == m_objExportToPST)
                m_objSecondStep.m_objExportInfo.DestFolderPath = m_objExportToPST.txtDestPath.Text.Trim();
            // The Office 365 fields are handed over whatever the target. The destination path and
            // the Exchange credentials are passed only from their own view.
            m_objSecondStep.m_ISOffice365UserImpersonation = m_objExportToOffice365.chkUserImpersonation.Checked;
            m_objSecondStep.m_Office365AdminUserID = m_objExportToOffice365.txtAdminUserID.Text.Trim();
            m_objSecondStep.m_Office365AdminPassword = m_objExportToOffice365.txtAdminPassword.Text;
            if (objOptions == m_objExportToExchange)
                m_objSecondStep.m_objExchUsrCredentials = m_objExportToExchange.GetCredentials();
            // The export page is shown before the export starts.
            ShowPage(2);
            m_objSecondStep.StartExport();
        }
    }
}
