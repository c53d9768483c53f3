/*
 * Runs the wizard's second-step migration and mirrors its progress into the view's report grid.
 * Export walks the rows of the selected DataTable and, for each row, builds an ExportThreadParams
 * from the view's settings and the row's columns. It then hands that object to a new Model.Manager
 * through StartMigration. Events from each manager update the grid and progress bar, reaching
 * controls through Invoke on the view. StopExportProcess sets a shared flag that Export checks
 * after each file, and asks the latest manager to stop. CreateExportReport writes the grid to a
 * timestamped CSV file.
 */
#region Namespace Declarations
using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SysFramework.Tools;
using MailMigrationWizard.Classes;
using TORTEZA.ADExchangeManager;
using TORTEZA.Writer.SysWriterCommon;
#endregion

namespace MailMigrationWizard.Presenter
{
    public class SecondStepPresenter
    {
        #region Private Variable Decelaration

        public event ExportReportMessage exportReportMessage;
        /// <summary>
        /// Delegate types used to wrap private methods for Control.Invoke, so those methods run on
        /// the thread that owns the view's controls.
        /// </summary>
        public delegate void DisbaleExportReportWindow(bool p_blDisable);
        public delegate void UpdateProgressBar(int percent);
        public delegate void enableOkButton();
        public delegate void ExportReportMessage(string p_strMsg);

        private string CLASS_NAME;
        /// <summary>
        /// One logger shared by all instances; the static constructor creates it before any
        /// instance exists.
        /// </summary>
        public static log4net.ILog m_objLogFile;
        private View.SecondStepUserControl m_objScndStepView;
        /// <summary>
        /// Path of the file most recently handed to a manager; StopExportProcess uses it to mark
        /// that file's grid row as stopped.
        /// </summary>
        string m_strCurFilePath;
        /// <summary>
        /// Incremented once per row before that row's migration starts, and reset only in the
        /// constructor. The progress handlers read it as the 1-based number of the file in
        /// progress.
        /// </summary>
        int m_iFileCounter;
       
        /// <summary>
        /// Replaced with a new manager for every row, so StopExportProcess can only reach the
        /// manager of the file currently running.
        /// </summary>
        private Model.Manager m_objManager;

        /// <summary>
        /// Set by StopExportProcess and cleared only in the constructor. Export reads it after each
        /// StartMigration call and again before showing the final summary.
        /// </summary>
        private bool m_ISStopExportProcess;
       
        #endregion Private Variable Decelaration

        #region constructor

        static SecondStepPresenter()
        {
            m_objLogFile = log4net.LogManager.GetLogger("SecondStepPresenter");
        }

        /// <summary>
        /// Create an instance of the presenter with initial values of
        /// its fields
        /// </summary>
        /// <param name="p_objView">The second step view</param>
        public SecondStepPresenter(MailMigrationWizard.View.SecondStepUserControl p_objView)
        {
            CLASS_NAME = "SecondStepPresenter";
            m_objScndStepView = null;
            m_strCurFilePath = "";
            m_iFileCounter = 0;
            m_objManager = null;
            m_ISStopExportProcess = false;

            m_objScndStepView = p_objView;
           


        }
        #endregion constructor

        #region Main Function
        /// <summary>
        /// Expects a DataTable: column 0 holds the source path, and the "UserId" and "Password"
        /// columns supply credentials for the chosen target. A null argument skips all work,
        /// including re-enabling the OK button. Exceptions thrown inside the try are logged and not
        /// rethrown, which also skips the final summary.
        /// </summary>
        public void Export(object p_objDataTable)
        {
            const string METHOD_NAME = "Export";

            ExportThreadParams exportThreadParams = null;
            // The cast runs before the try block, so an argument of any other type throws
            // InvalidCastException to the caller instead of being logged. A null argument casts to
            // null without error.
            DataTable m_objSelNSFDataTable = (DataTable)p_objDataTable;

            try
            {
                if (p_objDataTable != null)
                {
                    // The demo notice is shown once, before any file starts; the demo flag is also
                    // passed to each Manager.
                    if (m_objScndStepView.m_IsDemoVersion)
                    {
                        SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.DEMO_VERSION_LIMITATION, Choice.OK, IconType.Information);
                    }
                    foreach (DataRow row in m_objSelNSFDataTable.Rows)
                    {

                        exportThreadParams = new ExportThreadParams();

                        // Domino mailbox settings are copied only when the source is NSF; for
                        // other sources these fields keep their defaults.
                        if (m_objScndStepView.m_objMainForm.SourceType == Source.NSF)
                        {
                            exportThreadParams.m_ISDominoMailBoxSelected = m_objScndStepView.m_ISDominoMailBoxSelected;
                            exportThreadParams.DominoClientPassword = m_objScndStepView.m_DominoClientPassword;
                            exportThreadParams.DominoServerName = m_objScndStepView.m_DominoServerName;
                        }
                        exportThreadParams.FilterOptions = m_objScndStepView.m_objFilterOptions;
                        exportThreadParams.ExportType = m_objScndStepView.m_objExportInfo.ExpAs;
                        exportThreadParams.DestFolderPath = m_objScndStepView.m_objExportInfo.DestFolderPath;
                        exportThreadParams.m_ISMaintainFolderHierarchy = m_objScndStepView.m_IsMaintainFoldHierarchy;
                        // Column 0 is taken as the source path; it also becomes the key that the
                        // event handlers use to find this file's grid row.
                        exportThreadParams.SourceFilePath = row[0].ToString();
                        m_strCurFilePath = exportThreadParams.SourceFilePath;
                        if (m_objScndStepView.m_objMainForm.TargetType == Target.OFFICE365)
                        {
                            // Office 365 gets fresh credentials for every row. With impersonation,
                            // the view's admin ID and password are used and the row's UserId names
                            // the target account; without it, the row's own UserId and Password
                            // are used.
                            exportThreadParams.m_objExchUsrCredentials = new ExchangeUserCredentials();
                            exportThreadParams.m_ISOffice365UserImpersonation = m_objScndStepView.m_ISOffice365UserImpersonation;
                            if (m_objScndStepView.m_ISOffice365UserImpersonation) 
                            {
                                exportThreadParams.m_objExchUsrCredentials.UserAdmin = new Credentials(m_objScndStepView.m_Office365AdminUserID, m_objScndStepView.m_Office365AdminPassword);
                                exportThreadParams.m_objExchUsrCredentials.SamAccountName = row["UserId"].ToString();
                            }
                            else
                            {
                                exportThreadParams.m_objExchUsrCredentials.UserAdmin = new Credentials(row["UserId"].ToString(), row["Password"].ToString());
                            }

                        }
                        else if (m_objScndStepView.m_objMainForm.TargetType == Target.EXCHANGE)
                        {
                            exportThreadParams.m_objExchUsrCredentials = m_objScndStepView.m_objExchUsrCredentials;
                            // Need to check if target is Exchange 2003 then convert the SAM Account Name into SMTP Address
                            if (exportThreadParams.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())
                            {
                                ADOperations objADOperations = new ADOperations();
                                exportThreadParams.m_objExchUsrCredentials.SamAccountName = row["UserId"].ToString();
                                exportThreadParams.m_objExchUsrCredentials.exchServerName = objADOperations.getExchServerName(exportThreadParams.m_objExchUsrCredentials.SamAccountName);
                                exportThreadParams.m_objExchUsrCredentials.UserSMTPAdd = objADOperations.getUserSMTPAddress(exportThreadParams.m_objExchUsrCredentials.SamAccountName);
                            }
                            else
                            {
                                exportThreadParams.m_objExchUsrCredentials.SamAccountName = row["UserId"].ToString();
                                exportThreadParams.m_objExchUsrCredentials.UserSMTPAdd = row["UserId"].ToString();
                            }
                        }
                       
                        // Counting before the migration starts means progress events for the
                        // second of four files see a counter of 2.
                        m_iFileCounter ++;
                        // Each row gets its own manager, so the five handlers must be subscribed
                        // again on every iteration for that file's events to arrive.
                        m_objManager = new Model.Manager(m_objScndStepView.m_objMainForm.SourceType,
                            m_objScndStepView.m_objMainForm.TargetType, m_objScndStepView.m_IsDemoVersion);

                        m_objManager.eUpdateCount += new Model.Manager.UpdateCountDelegate(f_objManager_eUpdateCount);
                        m_objManager.eUpdatePercentage += new Model.Manager.UpdatePercentageDel(f_objManager_eUpdatePercentage);
                        m_objManager.eUpdateStatus += new Model.Manager.UpdateStatusDel(f_objManager_eUpdateStatus);
                        m_objManager.eReaderStopped += new Model.Manager.StopExplicitly(f_objManager_eReaderStopped);
                        m_objManager.eUpdateFileRecord += new Model.Manager.UpdateFileRecord(f_objManager_eUpdateFileRecord);
                        m_objScndStepView.addInitialRow(m_strCurFilePath);
                        
                        m_objManager.StartMigration(exportThreadParams);

                        // The stop flag is checked only after StartMigration returns. A stop
                        // request therefore ends the loop at this point, and the remaining rows
                        // are never started.
                        if (m_ISStopExportProcess)
                        {
                            break;
                        }

                    }

                    // Runs whether the loop finished or was stopped: the OK button is enabled and
                    // the Stop button is hidden.
                    m_objScndStepView.Invoke(new enableOkButton(EnableOkButton));

                    if (!m_ISStopExportProcess)
                    {
                        // A return value of 0 from checkDataGridStatus is treated as success. In
                        // both branches the view is disabled while the modal alert is open and
                        // enabled again afterwards.
                        int iExportError = m_objScndStepView.checkDataGridStatus();
                        if (iExportError == 0)
                        {
                            m_objScndStepView.Invoke(new DisbaleExportReportWindow(UpdateExportReportWindow), new object[] { false });
                            SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.MIGRATION_COMPLETED_SUCCESSFULLY,
                            Choice.OK, IconType.Information);
                            m_objScndStepView.Invoke(new DisbaleExportReportWindow(UpdateExportReportWindow), new object[] { true });
                        }
                        else
                        {
                            m_objScndStepView.Invoke(new DisbaleExportReportWindow(UpdateExportReportWindow), new object[] { false });
                            // Rows still pending are marked as errors before the failure alert
                            // appears, so the grid is final by the time the user sees it.
                            m_objScndStepView.UpdatePendingRowsToError();
                            SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.UNABLE_TO_EXPORT_NSF_FILES,
                            Choice.OK, IconType.Information);
                            m_objScndStepView.Invoke(new DisbaleExportReportWindow(UpdateExportReportWindow), new object[] { true });
                        }
                    }
                }


            }
            catch (Exception exc)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + METHOD_NAME + ": " + exc.Message);
                m_objLogFile.Error("Stack Trace: " + exc.StackTrace);
            }

        }

        /// <summary>
        /// The argument becomes the view's Enabled value, so false disables the view and true
        /// enables it. Any exception is ignored.
        /// </summary>
        private void UpdateExportReportWindow(bool p_blDisable)
        {
            try
            {
                m_objScndStepView.Enabled = p_blDisable;
            }
            catch (Exception )
            {
            }

        }

        /// <summary>
        /// Nothing changes if the user answers No. On Yes, the flag is set first, so Export leaves
        /// its loop once the current StartMigration returns. If no manager exists yet, only the
        /// flag is set.
        /// </summary>
        public void StopExportProcess()
        {
            const string METHOD_NAME = "StopExportProcess";

            try
            {
                DialogResult objResult = SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.STOP_EXPORTING_PROCESS, Choice.YesNo, IconType.Question);
                if (DialogResult.No == objResult)
                {
                    return;
                }

                m_ISStopExportProcess = true;
                                
                if (m_objManager != null)
                {
                    m_objManager.StopReader();
                    m_objScndStepView.UpdateStoppedMailboxStatus(m_strCurFilePath);
                }               

            }
            catch (Exception exc)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + METHOD_NAME + ": " + exc.Message);
                m_objLogFile.Error("Stack Trace : " + exc.StackTrace);
            }


        }

        /// <summary>
        /// Puts the buttons into their finished state: OK becomes usable, Stop is disabled and
        /// hidden, and Save Report is shown. This must run on the UI thread, which is why Export
        /// calls it through Invoke.
        /// </summary>
        private void EnableOkButton()
        {
            try
            {
                m_objScndStepView.btnOk.Enabled = true;
                m_objScndStepView.btnStop.Enabled = false;
                m_objScndStepView.btnStop.Visible = false;
                m_objScndStepView.btnSaveReport.Visible = true;
                
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->EnableOkButton(): ", ex);
            }
        }

        private void EnableCancelButton()
        {
            try
            {
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->EnableCancelButton(): ", ex);
            }

        }

        /// <summary>
        /// Handles a finished file. When called off the UI thread, it re-invokes itself through
        /// Invoke and returns, so the grid is only touched on the UI thread. The first row whose
        /// path matches gets the file's size, its duration and the status "Completed".
        /// </summary>
        private void f_objManager_eUpdateFileRecord(string p_strFilePath, long p_TimeInSeconds, float p_SizeInMB)
        {
            const string METHOD_NAME = "f_objManager_eUpdateFileRecord";
            float fValue = 0;
            int iPercent = 0;

            try
            {
                if (m_objScndStepView.InvokeRequired)
                {
                    m_objScndStepView.Invoke(new Model.Manager.UpdateFileRecord(f_objManager_eUpdateFileRecord), p_strFilePath, p_TimeInSeconds, p_SizeInMB);
                    return;
                }
                foreach (DataGridViewRow rows in m_objScndStepView.m_objExpReport.dtGrdVwFinalReport.Rows)
                {
                    if (rows.Cells["FinalRepFilePath"].Value.ToString() == p_strFilePath)
                    {
                        rows.Cells["FinalRepSize"].Value = p_SizeInMB.ToString() + " MB";
                        rows.Cells["FinalRepDuration"].Value = GetTime(p_TimeInSeconds);
                        rows.Cells["FinalReportStatus"].Value = "Completed";
                        break;
                    }
                }
                
                // Overall progress is files started divided by rows selected. For example, 2 of 4
                // gives 50; values above 100 are capped at 100.
                fValue = (((float)m_iFileCounter / (float)m_objScndStepView.m_objSelNSFDataTable.Rows.Count) * 100);

                iPercent = (int)fValue;

                if (iPercent > 100)
                {
                    iPercent = 100;
                }

                m_objScndStepView.m_objExpReport.Invoke(new UpdateProgressBar(UpdateProgress), new object[] { iPercent });
            }
            catch (Exception exc)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + METHOD_NAME + ": " + exc.Message);
                m_objLogFile.Error("Stack Trace: " + exc.StackTrace);
            }
        }

        private void f_objManager_eReaderStopped(string p_UserID)
        {
        }

        private void f_objManager_eUpdateStatus(string p_UserID, string p_Status)
        {
        }

        /// <summary>
        /// Combines the share of the earlier files with the current file's share, using integer
        /// maths. For example, with 4 files and file 2 at 50%: (1*100)/4 = 25, plus 50/4 = 12,
        /// giving 37.
        /// </summary>
        private void f_objManager_eUpdatePercentage(int p_Percentage, string p_SourceFilePath, long p_TimeInSeconds)
        {
           int iFilesCount = m_objScndStepView.m_objSelNSFDataTable.Rows.Count;
     try
     {
       // A count of zero throws DivideByZeroException here; the catch logs it and the bar is left
       // unchanged.
       int iPercent = ((m_iFileCounter - 1) * 100) / iFilesCount;
       iPercent += p_Percentage / iFilesCount;

       m_objScndStepView.m_objExpReport.Invoke(new UpdateProgressBar(UpdateProgress), new object[] { iPercent });

     }
     catch (Exception exc)
     {
       m_objLogFile.Error(CLASS_NAME + " ->p_objReader_eGetPercentage(): ", exc);
     }
        }

        /// <summary>
        /// Reached through Invoke from the handlers. If the value falls outside the progress bar's
        /// Minimum..Maximum range, setting Value throws ArgumentOutOfRangeException, which is
        /// logged and leaves the label text unchanged.
        /// </summary>
        private void UpdateProgress(int p_iPercent)
        {
            try
            {
                m_objScndStepView.m_objExpReport.FinalProgress.Value = p_iPercent;
                m_objScndStepView.m_objExpReport.lblPercent.Text = p_iPercent + " %";
            }
            catch (Exception exc)
            {
                m_objLogFile.Error(CLASS_NAME + " ->UpdateProgressBar(): ", exc);
            }
        }

        /// <summary>
        /// Updates one running count for a file. p_ItemColName is the name of the grid column that
        /// receives p_MailCount, and the elapsed time is refreshed at the same moment.
        /// </summary>
        private void f_objManager_eUpdateCount(int p_MailCount, string p_ItemColName, string p_SourceFilePath, long p_TimeInSeconds)
        {
            const string METHOD_NAME = "objManager_eUpdateCount";

            try
            {
                if (m_objScndStepView.InvokeRequired)
                {
                    m_objScndStepView.Invoke(new Model.Manager.UpdateCountDelegate(f_objManager_eUpdateCount), p_MailCount, p_ItemColName, p_SourceFilePath, p_TimeInSeconds);
                    return;
                }
                foreach (DataGridViewRow rows in m_objScndStepView.m_objExpReport.dtGrdVwFinalReport.Rows)
                {
                    if (rows.Cells["FinalRepFilePath"].Value.Equals(p_SourceFilePath))
                    {
                        rows.Cells[p_ItemColName].Value = p_MailCount;
                        rows.Cells["FinalRepDuration"].Value = GetTime(p_TimeInSeconds);
                        break;
                    }
                }
                
            }
            catch (Exception exc)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + METHOD_NAME + ": " + exc.Message);
                m_objLogFile.Error("Stack Trace: " + exc.StackTrace);
            }
        }

        /// <summary>
        /// this function will create the export report and save it in CSV
        /// </summary>
        internal void CreateExportReport()
        {
            const string METHOD_NAME = "CreateExportReport";
            string strFileName = "";
            string strDestFolderPath = "";
            try
            {
                // When no destination folder is set, the report goes to an ExportReport folder
                // beside the running assembly.
                if (!string.IsNullOrEmpty(m_objScndStepView.m_objExportInfo.DestFolderPath))
                    strDestFolderPath = m_objScndStepView.m_objExportInfo.DestFolderPath;
                else
                    strDestFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\ExportReport";

                // The name is built from day-month-year_hour-minute-second of the local time,
                // without zero padding, so a minute below ten contributes a single digit.
                strFileName = strDestFolderPath + "\\Export_Report_" + DateTime.Now.Day.ToString() + "-"
                           + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Hour.ToString() + "-" + DateTime.Now.Minute.ToString()
                           + "-" + DateTime.Now.Second.ToString() + ".csv";
                
                m_objScndStepView.m_objExpReport.exportToCSV(strFileName);

            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + METHOD_NAME + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Splits the seconds into hours, minutes and seconds, and pads any part below 10 with a
        /// leading zero. For example, 3725 gives 1 h and 62 min, reduced to 2 min, plus 5 s: "01
        /// hrs: 02 mins: 05 Seconds". Hours are not capped.
        /// </summary>
        private string GetTime(long p_Seconds)
        {
            string strTime = "";

            try
            {
                long lMinute = Convert.ToInt64(p_Seconds / 60);
                long lHour = Convert.ToInt64(lMinute / 60);
                 long lSeconds = Convert.ToInt64(p_Seconds % 60);

                 // Hours are taken from the full minute count first, so the remainder here must
                 // come afterwards.
                 lMinute = lMinute % 60;

                 if (lHour < 10)
                    strTime = "0" + lHour.ToString() + " hrs: ";
                 else
                     strTime = lHour.ToString() + " hrs: ";

                 if (lMinute < 10)
                     strTime += "0" + lMinute.ToString() + " mins: ";
                 else
                     strTime += lMinute.ToString() + " mins: ";

                 if (lSeconds < 10)
                     strTime += "0" + lSeconds.ToString() + " Seconds";
                 else
                     strTime += lSeconds.ToString() +" Seconds";

            }
            catch (Exception exc)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetTime() : ", exc);
            }
            return strTime;
        }
        #endregion Main Functions
    }
}
