/*
 * A user control that shows a read-only grid above a progress bar and a percentage label. The grid
 * has one row per mailbox file, giving its path, the counts of mails, contacts, calendars, tasks
 * and journals, then its size, duration and status. The grid, bar and label are public, so the
 * export step can add and update rows and reset the bar and label before each run. exportToCSV
 * writes whatever the grid holds at that moment to a CSV file and reports the outcome in an alert
 * instead of throwing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using log4net;
using SysFramework.Tools;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// The export report: a row per mailbox file with its counts, size, duration and status, and the overall progress.
    /// </summary>
    public class ExportReport : UserControl
    {
        private const string CLASS_NAME = "ExportReport";
        private static ILog m_objLogFile = LogManager.GetLogger("ExportReport");
        public DataGridView dtGrdVwFinalReport = new DataGridView();
        public ProgressBar FinalProgress = new ProgressBar();
        /// <summary>
        /// The label starts at "0 %", the same text that StartExport in SecondStepUserControl
        /// restores before each run.
        /// </summary>
        public Label lblPercent = ViewLayout.NewLabel("0 %");

        public ExportReport()
        {
            Size = new Size(680, 300);
            // Each pair is a column name and its header text. SecondStepUserControl looks cells up
            // by the names FinalRepFilePath and FinalReportStatus. addInitialRow fills a row by
            // position in this order, so renaming or reordering columns breaks that code.
            string[,] strArrColumns = { { "FinalRepFilePath", "Mailbox file" }, { "FinalRepMails", "Mails" }, { "FinalRepContacts", "Contacts" },
                { "FinalRepCalendars", "Calendars" }, { "FinalRepTasks", "Tasks" }, { "FinalRepJournals", "Journals" },
                { "FinalRepSize", "Size" }, { "FinalRepDuration", "Duration" }, { "FinalReportStatus", "Status" } };
            // GetLength(0) is the number of pairs, here nine, so one column is added per pair.
            for (int iIndex = 0; iIndex < strArrColumns.GetLength(0); iIndex++)
                dtGrdVwFinalReport.Columns.Add(strArrColumns[iIndex, 0], strArrColumns[iIndex, 1]);
            // Without this the grid keeps a blank new row in Rows. Its null status would be
            // counted as not Completed by checkDataGridStatus and written to the CSV as an empty
            // line.
            dtGrdVwFinalReport.AllowUserToAddRows = false;
            dtGrdVwFinalReport.ReadOnly = true;
            // In Fill mode the width is shared in proportion to FillWeight, which defaults to 100.
            // The path weight of 300, the duration weight of 200 and seven columns at 100 give a
            // total of 1200, so the path gets a quarter of the width and the duration a sixth.
            dtGrdVwFinalReport.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dtGrdVwFinalReport.Columns["FinalRepFilePath"].FillWeight = 300;
            dtGrdVwFinalReport.Columns["FinalRepDuration"].FillWeight = 200;
            dtGrdVwFinalReport.Size = new Size(660, 220);
            FinalProgress.Size = new Size(580, 20);
            FlowLayoutPanel objColumn = ViewLayout.Column(this);
            ViewLayout.AddRow(objColumn, dtGrdVwFinalReport);
            ViewLayout.AddRow(objColumn, FinalProgress, lblPercent);
        }

        /// <summary>
        /// Saves the report grid, with its column titles, as a CSV file, and tells the user whether it was saved.
        /// </summary>
        public void exportToCSV(string p_strFilePath)
        {
            try
            {
                StringBuilder objBuilder = new StringBuilder();
                // The separator is empty before the first field and a comma after it, so no line
                // starts with a comma.
                string strSeparator = "";
                foreach (DataGridViewColumn objColumn in dtGrdVwFinalReport.Columns)
                {
                    // Header texts are written unchanged; none of the nine headers contains a
                    // comma.
                    objBuilder.Append(strSeparator + objColumn.HeaderText);
                    strSeparator = ",";
                }
                objBuilder.AppendLine();
                foreach (DataGridViewRow objRow in dtGrdVwFinalReport.Rows)
                {
                    strSeparator = "";
                    foreach (DataGridViewCell objCell in objRow.Cells)
                    {
                        // Convert.ToString turns a null cell into "". Commas are replaced rather
                        // than quoted, so a path like C:\a,b.nsf is written as C:\a_b.nsf and
                        // stays a single field.
                        objBuilder.Append(strSeparator + Convert.ToString(objCell.Value).Replace(",", "_"));
                        strSeparator = ",";
                    }
                    objBuilder.AppendLine();
                }
                // Missing parent folders are created. A bare file name has an empty directory
                // name, so CreateDirectory throws and the catch shows that error instead of
                // saving.
                Directory.CreateDirectory(Path.GetDirectoryName(p_strFilePath));
                // WriteAllText overwrites an existing file at the path.
                File.WriteAllText(p_strFilePath, objBuilder.ToString());
                SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.REPORT_SAVED_SUCCESSFULLY, Choice.OK, IconType.Information);
            }
            catch (Exception ex)
            {
                // Every failure is logged and its message shown to the user. Nothing is rethrown,
                // so the caller cannot tell whether the file was saved.
                m_objLogFile.Error(CLASS_NAME + "->exportToCSV: ", ex);
                SysUtil.ShowAlert(ResourceFile.APP_NAME, ex.Message, Choice.OK, IconType.Error);
            }
        }
    }
}
