/*
 * The export step page. StartExport resets the report and runs SecondStepPresenter.Export on a
 * background STA thread, passing it the selected mailbox table. The public fields hold the
 * settings chosen for the run. The worker reports back through addInitialRow,
 * UpdateStoppedMailboxStatus and UpdatePendingRowsToError, which use Invoke so the grid is only
 * changed on the UI thread. The Stop and Save Report buttons call the presenter; OK either returns
 * to the first page or closes the main form.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using log4net;
using MailMigrationWizard.Presenter;
using SysFramework.Tools;
using TORTEZA.Writer.SysWriterCommon;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// The export step: runs the migration of every selected mailbox file on a worker thread and shows its report.
    /// </summary>
    public class SecondStepUserControl : UserControl
    {
        private const string CLASS_NAME = "SecondStepUserControl";
        private static ILog m_objLogFile = LogManager.GetLogger("SecondStepUserControl");
        private SecondStepPresenter m_objPresenter;

        public MainForm m_objMainForm;
        /// <summary>
        /// Demo mode is on unless set otherwise.
        /// </summary>
        public bool m_IsDemoVersion = true;
        public DataTable m_objSelNSFDataTable;
        public ExportInfo m_objExportInfo = new ExportInfo();
        public FilterOptions m_objFilterOptions;
        public bool m_IsMaintainFoldHierarchy;
        public bool m_ISDominoMailBoxSelected;
        public string m_DominoClientPassword;
        public string m_DominoServerName;
        public bool m_ISOffice365UserImpersonation;
        public string m_Office365AdminUserID;
        public string m_Office365AdminPassword;
        public ExchangeUserCredentials m_objExchUsrCredentials;

        public ExportReport m_objExpReport = new ExportReport();
        public Button btnStop;
        public Button btnSaveReport;
        public Button btnOk;
        public Thread m_objExportThread;

        public SecondStepUserControl(MainForm p_objMainForm)
        {
            m_objMainForm = p_objMainForm;
            m_objPresenter = new SecondStepPresenter(this);
            Dock = DockStyle.Fill;
            // The lambda reads the m_objPresenter field when clicked, so Stop reaches the
            // presenter that StartExport created most recently.
            btnStop = ViewLayout.NewButton("Stop", (s, e) => m_objPresenter.StopExportProcess());
            btnSaveReport = ViewLayout.NewButton("Save Report", btnSaveReport_Click);
            btnOk = ViewLayout.NewButton("OK", btnOk_Click);
            FlowLayoutPanel objColumn = ViewLayout.Column(this);
            ViewLayout.AddRow(objColumn, m_objExpReport);
            ViewLayout.AddRow(objColumn, btnStop, btnSaveReport, btnOk);
        }

        /// <summary>
        /// Clears the report and starts the export on a worker thread.
        /// </summary>
        public void StartExport()
        {
            try
            {
                // A new presenter for each run means no state carries over from an earlier export.
                // The button handlers use the field, so they follow the new one.
                m_objPresenter = new SecondStepPresenter(this);
                // These resets run on the UI thread before the worker exists, so no Invoke is
                // needed here.
                m_objExpReport.dtGrdVwFinalReport.Rows.Clear();
                m_objExpReport.FinalProgress.Value = 0;
                m_objExpReport.lblPercent.Text = "0 %";
                // While the export runs, OK is disabled and Save Report is hidden, while Stop is
                // enabled and shown.
                btnOk.Enabled = false;
                btnStop.Enabled = btnStop.Visible = true;
                btnSaveReport.Visible = false;
                m_objExportThread = new Thread(m_objPresenter.Export);
                // A background thread does not keep the process alive once the foreground threads
                // end.
                m_objExportThread.IsBackground = true;
                // The apartment state must be set before Start, since setting it afterwards
                // throws. The worker runs in a single-threaded apartment.
                m_objExportThread.SetApartmentState(ApartmentState.STA);
                // The table is the thread's single object argument, so Export has the
                // ParameterizedThreadStart signature.
                m_objExportThread.Start(m_objSelNSFDataTable);
            }
            catch (Exception ex)
            {
                // A failure to start is only logged, and the buttons stay as set above.
                m_objLogFile.Error(CLASS_NAME + "->StartExport: ", ex);
            }
        }

        private void btnSaveReport_Click(object sender, EventArgs e)
        {
            m_objPresenter.CreateExportReport();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Yes returns to page 0 to choose more files; No closes the main form.
            if (SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.EXPORT_MORE_NSF_FILES, Choice.YesNo, IconType.Question) == DialogResult.Yes)
                m_objMainForm.ShowPage(0);
            else
                m_objMainForm.Close();
        }

        /// <summary>
        /// Adds the report row of a mailbox file whose export begins.
        /// </summary>
        public void addInitialRow(string p_strFilePath)
        {
            // Called from the worker. Invoke blocks it until the UI thread has added the row. The
            // values follow the column order: path, zero for each of the five counts, empty size
            // and duration, and status Exporting.
            Invoke((MethodInvoker)(() => m_objExpReport.dtGrdVwFinalReport.Rows.Add(p_strFilePath, 0, 0, 0, 0, 0, "", "", "Exporting")));
        }

        /// <summary>
        /// The number of report rows that are not Completed.
        /// </summary>
        public int checkDataGridStatus()
        {
            // For example, rows with Completed, Stopped and Exporting give 2, and an empty grid
            // gives 0.
            int iCount = 0;
            foreach (DataGridViewRow objRow in m_objExpReport.dtGrdVwFinalReport.Rows)
            {
                if (Convert.ToString(objRow.Cells["FinalReportStatus"].Value) != "Completed")
                    iCount++;
            }
            return iCount;
        }

        public void UpdatePendingRowsToError()
        {
            // Null selects every row not Completed, so both Exporting and Stopped rows become
            // Error.
            SetStatus(null, "Error");
        }

        public void UpdateStoppedMailboxStatus(string p_strFilePath)
        {
            // Matches the path exactly and case-sensitively, and updates every row with that path.
            SetStatus(p_strFilePath, "Stopped");
        }

        /// <summary>
        /// Sets the status of the row of p_strFilePath, or with null of every row not Completed.
        /// </summary>
        private void SetStatus(string p_strFilePath, string p_strStatus)
        {
            Invoke((MethodInvoker)(() =>
            {
                foreach (DataGridViewRow objRow in m_objExpReport.dtGrdVwFinalReport.Rows)
                {
                    // With null, Completed rows are kept. With a path, the matching row is updated
                    // whatever its status, even Completed.
                    if (p_strFilePath == null ? Convert.ToString(objRow.Cells["FinalReportStatus"].Value) != "Completed" : Convert.ToString(objRow.Cells["FinalRepFilePath"].Value) == p_strFilePath)
                        objRow.Cells["FinalReportStatus"].Value = p_strStatus;
                }
            }));
        }
    }
}
