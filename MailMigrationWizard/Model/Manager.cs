/*
 * Runs one migration of a source mailbox file into a target store. A reader manager scans the
 * source and raises folder, item, progress and folder-completion events. The handlers here pass
 * each folder and item to a writer: either the in-process writer held by MMWriterManager, or a
 * writer hosted in a separate service process reached through WCFSeviceManager when
 * m_Use64BitProcess is set for PST or Exchange 2003 targets. StartMigration runs the whole
 * sequence on the caller's thread: reset counters, start the reader, start the writer, open two
 * CSV reports, scan, then release both sides. Counters, the folder dictionary, the pause flag and
 * the stopwatch are shared between StartMigration and the handlers, and results reach the UI
 * through the public events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MailMigrationWizard.Classes;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using TORTEZA.WriterManager;
using TORTEZA.Reader;
using TORTEZA.ReaderManager;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailMigrationWCFManager;
using TORTEZA.ADExchangeManager;
using log4net;
using Independentsoft.Exchange;

namespace MailMigrationWizard.Model
{
    /// <summary>
    /// Turns reader events into writer calls and UI events. One instance handles one source file
    /// per StartMigration call, because counters, report writers and the folder dictionary are
    /// instance fields.
    /// </summary>
    class Manager
    {
        #region Variable declaration & Constructor
        /// <summary>
        /// Holds the runtime type name, set by both constructors. Every log line uses it as a
        /// prefix, so it must be set before any handler can log.
        /// </summary>
        string CLASS_NAME;
        /// <summary>
        /// Get logger object
        /// </summary>
        public static log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("Manager");
        /// <summary>
        /// Set by StartMigration from its argument and read by the folder, item and writer-setup
        /// code for paths, filters and credentials. Reader events that arrive before StartMigration
        /// has set it fail inside their try blocks and are only logged.
        /// </summary>
        ExportThreadParams m_objThreadData = null;
        MainForm m_objMainForm = null;
        MMReaderManager m_objReaderMgr = null;
        MMWriterManager m_objWriterMgr = null;
        /// <summary>
        /// Maps the reader's folder ID string to the Folder object registered by the folder-found
        /// handler. The item and completion handlers use it to find the target folder. If an ID
        /// arrives twice, the first Folder is kept.
        /// </summary>
        Dictionary<string, Folder> m_objFolderDictionary = new Dictionary<string, Folder>();

        /// <summary>
        /// When true, this flag is passed to the reader through CreateParam and also stops the
        /// reader once the mail counter reaches 24.
        /// </summary>
        bool m_IsDemoVersion = false;
        /// <summary>
        /// m_iMailCnt and the four counters below are totals for the whole run, reset by
        /// ResetCounter. Distribution lists are added into m_iContactCnt, and note items are not
        /// counted.
        /// </summary>
        int m_iMailCnt = 0;
        int m_iCalCnt = 0;
        int m_iContactCnt = 0;
        int m_iJournalCnt = 0;
        int m_iTaskCnt = 0;
        /// <summary>
        /// Counts successful writes and failed writes for the current folder. The folder-completion
        /// handler writes both to the folder report and then sets them back to zero.
        /// </summary>
        int m_iFolderExportCount = 0;
        int m_iFoldFailCount = 0;
        /// <summary>
        /// Holds the full source file path. It is also sent as the user ID argument of every
        /// outgoing event, so listeners tell runs apart by this path.
        /// </summary>
        string m_CurrentFilePath = "";
        /// <summary>
        /// Holds the file-name part of the source path. It becomes the base name of both report
        /// files, and it replaces every folder path when the folder hierarchy is kept.
        /// </summary>
        string m_strMailboxName = "";
        /// <summary>
        /// Created and started by StartMigration. Every elapsed-seconds value sent to listeners is
        /// its elapsed milliseconds divided by 1000 with integer division.
        /// </summary>
        System.Diagnostics.Stopwatch m_objStopWatch = null;
        /// <summary>
        /// Folder summary CSV with one row per completed folder. It is opened by CreateFolderReport
        /// and closed in StartMigration's finally block.
        /// </summary>
        StreamWriter m_objFolderReport = null;
        /// <summary>
        /// Failure CSV with one row per item whose write failed. It is opened and closed alongside
        /// m_objFolderReport.
        /// </summary>
        StreamWriter m_objExportReport = null;
        /// <summary>
        /// Set by StopReader and by the drive-full handler, cleared when a resume begins. While it
        /// is true, StartMigration skips the final file-record event and the resume completion does
        /// nothing.
        /// </summary>
        bool m_bPause = false;
        /// <summary>
        /// Starts unsignalled and is set only by RaiseExportCompleted.
        /// </summary>
        System.Threading.ManualResetEvent m_objCompletedEvent = new System.Threading.ManualResetEvent(false);
        Source m_SourceType;
        Target m_TargetType;
        /// <summary>
        /// Created fresh in each InitializeWriter call. Its m_Use64BitProcess flag chooses between
        /// the service-process writer and the in-process writer in every folder and item call.
        /// </summary>
        WCFSeviceManager m_objServiceManager = null;
        /// <summary>
        /// Adds up the Size of every item whose write succeeded. GetFileSize turns this total into
        /// megabytes for the final file-record event.
        /// </summary>
        long m_lngExportedBytes = 0;

        #region Delegate
        /// <summary>
        /// The count value is the running total for one item type. The column name is a key such as
        /// "FinalRepMails". The user ID is the source path, and the time is whole seconds since
        /// StartMigration began.
        /// </summary>
        public delegate void UpdateCountDelegate(int p_MailCount, string p_ItemColName, string p_UserID, long p_TimeInSeconds);
        public event UpdateCountDelegate eUpdateCount;
        /// <summary>
        /// Forwards the reader's percentage value unchanged, together with the source path and the
        /// elapsed seconds.
        /// </summary>
        public delegate void UpdatePercentageDel(int p_Percentage, string p_UserID, long p_TimeInSeconds);
        public event UpdatePercentageDel eUpdatePercentage;
        public delegate void UpdateStatusDel(string p_UserID, string p_Status);
        public event UpdateStatusDel eUpdateStatus;
        public delegate void ExportCompleted(string p_UserID, long p_TimeInSeconds);
        public event ExportCompleted eExportCompleted;
        public delegate void StopExplicitly(string p_UserID);
        public event StopExplicitly eReaderStopped;
        /// <summary>
        /// Raised once per run with the source path, the elapsed seconds and the exported megabytes
        /// computed by GetFileSize.
        /// </summary>
        public delegate void UpdateFileRecord(string p_strFilePath, long p_TimeInSeconds, float p_SizeInMB);
        public event UpdateFileRecord eUpdateFileRecord;
        #endregion
        /// <summary>
        /// Creates both managers and hooks their events. Source and target keep their enum defaults
        /// and demo mode stays off, so this form relies on those defaults.
        /// </summary>
        public Manager()
        {
            CLASS_NAME = this.GetType().Name;
            m_objReaderMgr = new MMReaderManager();
            RegisterReaderMgrEvents();
            m_objWriterMgr = new MMWriterManager();
            RegisterWriterMgrEvents();
        }

        /// <summary>
        /// Creates both managers and hooks their events, then records the source type, target type
        /// and demo flag. All later routing and writer setup depends on these three values.
        /// </summary>
        public Manager(Source p_SourceType, Target p_TargetType, bool p_IsDemoVersion)
        {
            CLASS_NAME = this.GetType().Name;
            m_objReaderMgr = new MMReaderManager();
            RegisterReaderMgrEvents();
            m_objWriterMgr = new MMWriterManager();
            RegisterWriterMgrEvents();
            m_SourceType = p_SourceType;
            m_TargetType = p_TargetType;
            m_IsDemoVersion = p_IsDemoVersion;
        }
        #endregion

        #region Resume Reader
        /// <summary>
        /// This function would resume the Reader
        /// </summary>
        public void ResumeReader()
        {
            string strMethodName = "ResumeReader";
            try
            {
                // A new BackgroundWorker is made for each call. The resume therefore runs off the
                // calling thread, and the writer is resumed only in the completion handler, after
                // the reader resume has returned.
                BackgroundWorker bWorker = new BackgroundWorker();
                bWorker.DoWork += new DoWorkEventHandler(f_ResumeBGWorker_DoWork);
                bWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(f_ResumeBGWorker_RunWorkerCompleted);
                bWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs after the reader resume finishes. It decides whether the writer may resume or
        /// whether a reader error should be shown as a status instead.
        /// </summary>
        private void f_ResumeBGWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string strMethodName = "f_ResumeBGWorker_RunWorkerCompleted";
            try
            {
                // If a stop or drive-full event set the pause flag again during the resume,
                // neither the error check nor the writer resume runs.
                if (m_bPause == false)
                {
                    string strErrorCondition = "";
                    int iErrCode = 0;
                    // Reads the reader's last error text and numeric code through out parameters.
                    // The text decides whether there is an error; the code decides the message
                    // shown.
                    m_objReaderMgr.GetLastErrorCode(out strErrorCondition, out iErrCode);
                    // Three conditions must all hold to take the error path: the text is not
                    // empty, it is not the exact success text with its leading space, and a status
                    // listener is attached. If there is no listener, the writer is resumed even
                    // when an error text exists.
                    if (!string.IsNullOrEmpty(strErrorCondition) && strErrorCondition != " Download completed successfully." && eUpdateStatus != null)
                    {
                        // Replaces the raw reader text with the short message GetErrorMsg maps
                        // from the code. For example, code 3 shows "Network Not Available" against
                        // the source path.
                        strErrorCondition = GetErrorMsg(iErrCode);
                        eUpdateStatus(m_CurrentFilePath, strErrorCondition);
                        // Keeps the run paused after a reported error, so a later resume has to
                        // clear the flag again.
                        m_bPause = true;
                    }
                    else
                    {
                        m_objWriterMgr.Resume();
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Clears the pause flag before asking the reader to resume. That way a stop that comes in
        /// during the resume can set the flag again, and the completion handler will see it.
        /// </summary>
        private void f_ResumeBGWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string strMethodName = "f_ResumeBGWorker_DoWork";
            try
            {
                m_bPause = false;
                m_objReaderMgr.ResumeReader();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }
        #endregion

        #region Stop Reader
        /// <summary>
        /// This function would stop the Reader
        /// </summary>
        public void StopReader()
        {
            string strMethodName = "StopReader";
            try
            {
                // If the reader manager is null, nothing happens and the pause flag is left as it
                // was.
                if (m_objReaderMgr != null)
                {
                    m_objReaderMgr.StopReader();
                    // Setting the pause flag after the stop makes StartMigration skip the final
                    // file-record event and blocks the writer resume in the resume completion
                    // handler.
                    m_bPause = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }

        private void f_StopBGWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string strMethodName = "f_StopBGWorker_RunWorkerCompleted";
            try
            {
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Calls the reader manager's StopReader directly. Unlike StopReader above, it leaves
        /// m_bPause unchanged.
        /// </summary>
        private void f_StopBGWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string strMethodName = "f_StopBGWorker_DoWork";
            try
            {
                m_objReaderMgr.StopReader();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + " : " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }
        #endregion

        #region Reader Events
        /// <summary>
        /// Register for Reader Manager Events
        /// </summary>
        private void RegisterReaderMgrEvents()
        {
            // Hooks the four reader events. Any exception thrown while hooking is discarded, so a
            // failure here leaves the later events unhooked and nothing is logged.
            try
            {
                m_objReaderMgr.eveItemFound += new MMReaderManager.ItemFound(m_objReaderMgr_eveItemFound);
                m_objReaderMgr.eveUpdatePercentage += new MMReaderManager.UpdatePercentage(m_objReaderMgr_eveUpdatePercentage);
                m_objReaderMgr.eveFolderFound += new MMReaderManager.FolderFound(m_objReaderMgr_eveFolderFound);
                m_objReaderMgr.eveFolderCompletion += new MMReaderManager.FolderCompletion(m_objReaderMgr_eveFolderCompletion);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Called when the reader finishes a folder. It writes that folder's summary row and starts
        /// the per-folder counters again from zero.
        /// </summary>
        void m_objReaderMgr_eveFolderCompletion(object p_obj)
        {
            string strMethodName = "m_objReaderMgr_eveFolderCompletion";
            FolderID objFolderID = null;
            Folder objFolder = null;
            TORTEZA.MailExaminerCommon.ClsFolderCompletion objClsFolderCompletion = null;
            try
            {
                // The payload must be a ClsFolderCompletion whose m_objFolderID is a FolderID. Any
                // other payload gives a null here, and the method fails inside the try block and
                // only logs.
                objClsFolderCompletion = p_obj as TORTEZA.MailExaminerCommon.ClsFolderCompletion;
                objFolderID = objClsFolderCompletion.m_objFolderID as FolderID;
                // The folder is looked up by its ID string. If the ID was never registered by the
                // folder-found handler, objFolder stays null and the report call below throws into
                // the catch block.
                if (m_objFolderDictionary.ContainsKey(objFolderID.m_strFolderID))
                    objFolder = m_objFolderDictionary[objFolderID.m_strFolderID];

                // The row holds the cleaned folder path, the item count reported by the reader,
                // and the successes and failures counted since the last completion. For example,
                // 40 items with 38 written and 2 failed gives "Inbox,40,38,2".
                AddFolderReport(objFolder.m_folderPath, objClsFolderCompletion.m_uiFolderItemsCnt.ToString(), m_iFolderExportCount.ToString(), m_iFoldFailCount.ToString());
                // The counters are reset only after the row is written. Writes that happen after
                // this point count toward the next completed folder.
                m_iFoldFailCount = 0;
                m_iFolderExportCount = 0;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + " : " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Appends one folder summary line and flushes it straight away, so the file holds every
        /// completed folder even if the process stops partway.
        /// </summary>
        private void AddFolderReport(string p_strFolderPath, string p_strFolderCount, string p_strExportCount, string p_strFailCount)
        {
            try
            {
                // Removes trailing backslashes, then turns commas into underscores so the path
                // stays one CSV column. For example, "Inbox\A,B\" becomes "Inbox\A_B".
                p_strFolderPath = p_strFolderPath.TrimEnd('\\');
                p_strFolderPath = p_strFolderPath.Replace(",", "_");
                // Before CreateFolderReport runs, or if it failed, the writer is null and the row
                // is silently skipped.
                if (m_objFolderReport != null)
                {
                    m_objFolderReport.WriteLine(p_strFolderPath + "," + p_strFolderCount + "," + p_strExportCount + "," + p_strFailCount);
                    m_objFolderReport.Flush();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " AddFolderReport: ", ex);
            }
        }
        /// <summary>
        /// Appends one failure line with the folder, the subject and the reason, and flushes it.
        /// Commas in the subject and path are replaced with underscores so that the line always has
        /// three columns.
        /// </summary>
        private void AddFailCount(string p_strFolderPath, string p_Subject, string p_Reason)
        {
            try
            {
                p_Subject = p_Subject.Replace(",", "_");
                p_strFolderPath = p_strFolderPath.Replace(",", "_");
                // Unlike AddFolderReport, there is no null check here, so a missing report writer
                // ends up in the catch block and is logged.
                m_objExportReport.WriteLine(p_strFolderPath + "," + p_Subject + "," + p_Reason);
                m_objExportReport.Flush();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " AddFailCount: ", ex);
            }
        }


        #endregion

        #region Writer Events
        /// <summary>
        /// Register for Writer Manager Events
        /// </summary>
        private void RegisterWriterMgrEvents()
        {
            // Hooks the writer's drive-full and failure events. As with the reader, any exception
            // thrown while hooking is discarded.
            try
            {
                m_objWriterMgr.eveExportDriveFull += new MMWriterManager.ExportDriveFull(m_objWriterMgr_eveExportDriveFull);
                m_objWriterMgr.eveExportFailure += new MMWriterManager.ExportFailure(m_objWriterMgr_eveExportFailure);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Called for each item the writer could not store.
        /// </summary>
        void m_objWriterMgr_eveExportFailure(TORTEZA.Writer.ItemInfo p_objItemInfo)
        {
            string strMethodName = "m_objWriterMgr_eveExportFailure";
            try
            {
                // The failure is counted for the current folder even when no report line is
                // written below.
                m_iFoldFailCount++;
                // A failure row is written only when the item has a non-empty folder path and a
                // non-null subject. An empty subject is still written.
                if (!string.IsNullOrEmpty(p_objItemInfo.FolderPath) && p_objItemInfo.Subject != null)
                {
                    AddFailCount(p_objItemInfo.FolderPath, p_objItemInfo.Subject, "Writing Failed");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// When the export drive is full, the reader is stopped and the pause flag is set. A later
        /// ResumeReader can then continue the run once space is freed.
        /// </summary>
        void m_objWriterMgr_eveExportDriveFull()
        {
            string strMethodName = "m_objWriterMgr_eveExportDriveFull";
            try
            {
                if (m_objReaderMgr != null)
                {
                    m_objReaderMgr.StopReader();
                    m_bPause = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }
        #endregion

        #region Reader Manager Events
        /// <summary>
        /// Called for each source folder before its items arrive. It sets the folder's target path,
        /// registers the folder for later item lookups, and creates it in the writer.
        /// </summary>
        void m_objReaderMgr_eveFolderFound(object p_obj)
        {
            String strMethodName = "m_objReaderMgr_eveFolderFound";
            Folder objFolder = null;
            try
            {
                // The payload is cast directly to Folder. Any other type throws and is only
                // logged, and the folder is then never registered.
                objFolder = (Folder)p_obj;
                if (m_objThreadData.m_ISMaintainFolderHierarchy)
                {
                    objFolder.m_folderPath = m_strMailboxName;
                }
                else
                {
                    // Otherwise the drive or UNC root is cut out and leading backslashes are
                    // trimmed. For example, "C:\Mail\Inbox" has root "C:\" and becomes
                    // "Mail\Inbox".
                    string strRoot = Path.GetPathRoot(objFolder.m_folderPath);
                    objFolder.m_folderPath = objFolder.m_folderPath.Replace(strRoot, "");
                    objFolder.m_folderPath = objFolder.m_folderPath.TrimStart('\\');
                }
                // Only the first Folder seen for an ID is stored. The path change above is still
                // made to the duplicate object, but the writer receives that duplicate below.
                if (!m_objFolderDictionary.ContainsKey(objFolder.m_objFolderID.m_strFolderID))
                {
                    m_objFolderDictionary.Add(objFolder.m_objFolderID.m_strFolderID, objFolder);
                }
                // This condition is the routing test used throughout the class: the service
                // process is used only when the 64-bit flag is set and the target is PST or
                // Exchange 2003. The Exchange version check runs only when the target is EXCHANGE,
                // because the || and && operators short-circuit.
                if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                {
                    // create directiory structure with the same leaf node id
                    if (m_objServiceManager.AddFolder(objFolder))
                    { }
                }
                else if (m_objWriterMgr.m_WriterObj != null)
                {
                    // create directiory structure with the same leaf node id
                    if (m_objWriterMgr.m_WriterObj.AddFolder(objFolder))
                    { }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
        }

        void m_objReaderMgr_eveUpdatePercentage(int p_iPercentatge)
        {
            try
            {
                // Needs the stopwatch from StartMigration. An earlier event throws here, and the
                // empty catch block discards it.
                long msec = m_objStopWatch.ElapsedMilliseconds;
                // Whole seconds by integer division. For example, 2999 ms gives 2 seconds.
                long sec = Convert.ToInt64(msec / 1000);
                if (eUpdatePercentage != null)
                    eUpdatePercentage(p_iPercentatge, m_CurrentFilePath, sec);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Raises eUpdateCount only when a listener is attached. A listener that throws is logged
        /// here and does not stop the item loop.
        /// </summary>
        private void UpdateCount(int p_MailCount, string p_ItemColName, string p_UserID, long p_TimeInSeconds)
        {
            string strMethodName = "UpdateCount";
            try
            {
                if (eUpdateCount != null)
                    eUpdateCount(p_MailCount, p_ItemColName, p_UserID, p_TimeInSeconds);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Raises the final file-record event when a listener is attached. StartMigration calls it
        /// once, with the elapsed seconds and the exported megabytes.
        /// </summary>
        private void updateFinalProgressbar(string p_strFilePath, long p_Seconds, float p_Size)
        {
            string strMethodName = "updateFinalProgressbar";
            try
            {
                if (eUpdateFileRecord != null)
                    eUpdateFileRecord(p_strFilePath, p_Seconds, p_Size);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Raises eReaderStopped for the given source path when a listener is attached.
        /// </summary>
        private void ReaderStoped(string p_UserID)
        {
            string strMethodName = "ReaderStoped";
            try
            {
                if (eReaderStopped != null)
                    eReaderStopped(p_UserID);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Writes one item to the target and updates the counters, the byte total and the UI
        /// counts. The item's runtime type selects how its folder ID is found and which counter it
        /// adds to.
        /// </summary>
        void m_objReaderMgr_eveItemFound(object p_obj)
        {
            string strMethodName = "m_objReaderMgr_eveItemFound";
            // This cast is outside the try block. A payload that is not a GenericMessageItem
            // throws straight back to the reader manager instead of being logged here.
            GenericMessageItem objItem = (GenericMessageItem)p_obj;
            string strType = "";
            Folder currFolder = null;
            TORTEZA.Writer.CreateParams objParams = new TORTEZA.Writer.CreateParams();
            // Demo mode: when exactly 24 mails have been written, the reader is asked to stop. The
            // current item is still processed below, so a demo run can reach 25 mails.
            if (m_iMailCnt == 24 && m_IsDemoVersion)
            {
                m_objReaderMgr.StopReader();
            }
            try
            {
                // The full type name is upper-cased and compared with literal names. A renamed or
                // subclassed item type falls through to the default case and is ignored.
                strType = objItem.GetType().ToString().ToUpperInvariant();
                long sec = 0;
                switch (strType)
                {
                    case "TORTEZA.SYSMESSAGINGITEMS.MAIL":
                        Mail objMail = (Mail)p_obj;
                        // If the item's folder ID is not registered, currFolder stays null and is
                        // passed to the writer as it is.
                        if (m_objFolderDictionary.ContainsKey(objMail.m_objMailID.m_objFolderID.m_strFolderID))
                        {
                            currFolder = m_objFolderDictionary[objMail.m_objMailID.m_objFolderID.m_strFolderID];
                        }
                        objParams.objGenericMsgItem = objMail;
                        // Same routing test as in the folder handler. Both branches update the
                        // same counters, but only when the chosen writer's AddItem returns true.
                        if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                        {
                            if (m_objServiceManager.AddItem(currFolder, objParams))
                            {
                                m_iMailCnt++;
                                m_iFolderExportCount++;
                                // Only written items add their Size to the byte total that
                                // GetFileSize reports later.
                                m_lngExportedBytes += objMail.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                // The count is sent under the mail column key with the new total.
                                // For example, the third written mail sends 3 with
                                // "FinalRepMails".
                                UpdateCount(m_iMailCnt, "FinalRepMails", m_CurrentFilePath, sec);
                            }

                        }
                        else
                        {
                            if (m_objWriterMgr.m_WriterObj.AddItem(currFolder, objParams))
                            {
                                m_iMailCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objMail.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iMailCnt, "FinalRepMails", m_CurrentFilePath, sec);
                            }
                        }
                        // The temporary EML file named by the mail is deleted whether the write
                        // succeeded or not. This runs only if nothing above threw.
                        if (File.Exists(objMail.m_strEMLFilePath))
                        {
                            File.Delete(objMail.m_strEMLFilePath);
                        }
                        break;
                    // Contacts follow the same pattern, with the folder ID taken from Contact_ID
                    // and counts sent under "FinalRepContacts".
                    case "TORTEZA.SYSMESSAGINGITEMS.CONTACTITEM":
                        ContactItem objContact = (ContactItem)p_obj;
                        if (m_objFolderDictionary.ContainsKey(objContact.Contact_ID.m_objFolderID.m_strFolderID))
                        {
                            currFolder = m_objFolderDictionary[objContact.Contact_ID.m_objFolderID.m_strFolderID];
                        }
                        objParams.objGenericMsgItem = objContact;
                        if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                        {
                            if (m_objServiceManager.AddItem(currFolder, objParams))
                            {
                                m_iContactCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objContact.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iContactCnt, "FinalRepContacts", m_CurrentFilePath, sec);
                            }
                        }
                        else
                        {
                            if (m_objWriterMgr.m_WriterObj.AddItem(currFolder, objParams))
                            {
                                m_iContactCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objContact.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iContactCnt, "FinalRepContacts", m_CurrentFilePath, sec);
                            }
                        }
                        break;
                    // Appointments add to the calendar counter. Afterwards the temporary ICS file
                    // at ICSPath is deleted, whether the write succeeded or not.
                    case "TORTEZA.SYSMESSAGINGITEMS.APPOINTMENTITEM":
                        AppointmentItem objAppointment = (AppointmentItem)p_obj;
                        if (m_objFolderDictionary.ContainsKey(objAppointment.Appointment_ID.m_objFolderID.m_strFolderID))
                        {
                            currFolder = m_objFolderDictionary[objAppointment.Appointment_ID.m_objFolderID.m_strFolderID];
                        }
                        objParams.objGenericMsgItem = objAppointment;
                        if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                        {
                            if (m_objServiceManager.AddItem(currFolder, objParams))
                            {
                                m_iCalCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objAppointment.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iCalCnt, "FinalRepCalendars", m_CurrentFilePath, sec);
                            }
                        }
                        else
                        {
                            if (m_objWriterMgr.m_WriterObj.AddItem(currFolder, objParams))
                            {
                                m_iCalCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objAppointment.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iCalCnt, "FinalRepCalendars", m_CurrentFilePath, sec);
                            }
                        }
                        if (File.Exists(objAppointment.ICSPath))
                        {
                            File.Delete(objAppointment.ICSPath);
                        }
                        break;
                    // Tasks follow the same pattern, with the folder ID taken from Task_ID and
                    // counts sent under "FinalRepTasks".
                    case "TORTEZA.SYSMESSAGINGITEMS.TASKITEM":
                        TaskItem objTask = (TaskItem)p_obj;
                        if (m_objFolderDictionary.ContainsKey(objTask.Task_ID.m_objFolderID.m_strFolderID))
                        {
                            currFolder = m_objFolderDictionary[objTask.Task_ID.m_objFolderID.m_strFolderID];
                        }
                        objParams.objGenericMsgItem = objTask;

                        if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                        {
                            if (m_objServiceManager.AddItem(currFolder, objParams))
                            {
                                m_iTaskCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objTask.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iTaskCnt, "FinalRepTasks", m_CurrentFilePath, sec);
                            }
                        }
                        else
                        {
                            if (m_objWriterMgr.m_WriterObj.AddItem(currFolder, objParams))
                            {
                                m_iTaskCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objTask.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iTaskCnt, "FinalRepTasks", m_CurrentFilePath, sec);
                            }
                        }
                        break;
                    // Journal items follow the same pattern, with the folder ID taken from
                    // Journal_ID and counts sent under "FinalRepJournals".
                    case "TORTEZA.SYSMESSAGINGITEMS.JOURNALITEM":
                        JournalItem objJournal = (JournalItem)p_obj;
                        if (m_objFolderDictionary.ContainsKey(objJournal.Journal_ID.m_objFolderID.m_strFolderID))
                        {
                            currFolder = m_objFolderDictionary[objJournal.Journal_ID.m_objFolderID.m_strFolderID];
                        }
                        objParams.objGenericMsgItem = objJournal;
                        if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                        {
                            if (m_objServiceManager.AddItem(currFolder, objParams))
                            {
                                m_iJournalCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objJournal.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iJournalCnt, "FinalRepJournals", m_CurrentFilePath, sec);
                            }
                        }
                        else
                        {
                            if (m_objWriterMgr.m_WriterObj.AddItem(currFolder, objParams))
                            {
                                m_iJournalCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objJournal.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iJournalCnt, "FinalRepJournals", m_CurrentFilePath, sec);
                            }
                        }
                        break;
                    // Distribution lists are written like contacts and added to the contact
                    // counter. The UI therefore shows contacts and lists together under
                    // "FinalRepContacts".
                    case "TORTEZA.SYSMESSAGINGITEMS.DISTLISTITEM":
                        DistListItem objDistList = (DistListItem)p_obj;
                        if (m_objFolderDictionary.ContainsKey(objDistList.DistList_ID.m_objFolderID.m_strFolderID))
                        {
                            currFolder = m_objFolderDictionary[objDistList.DistList_ID.m_objFolderID.m_strFolderID];
                        }
                        objParams.objGenericMsgItem = objDistList;
                        if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                        {
                            if (m_objServiceManager.AddItem(currFolder, objParams))
                            {
                                m_iContactCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objDistList.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iContactCnt, "FinalRepContacts", m_CurrentFilePath, sec);
                            }
                        }
                        else
                        {
                            if (m_objWriterMgr.m_WriterObj.AddItem(currFolder, objParams))
                            {
                                m_iContactCnt++;
                                m_iFolderExportCount++;
                                m_lngExportedBytes += objDistList.Size;
                                sec = Convert.ToInt64(m_objStopWatch.ElapsedMilliseconds / 1000);
                                UpdateCount(m_iContactCnt, "FinalRepContacts", m_CurrentFilePath, sec);
                            }
                        }
                        break;
                    // Note items are neither written nor counted.
                    case "TORTEZA.SYSMESSAGINGITEMS.NOTEITEM":
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }
        #endregion

        #region Migration Process
        /// <summary>
        /// Start the export process
        /// </summary>
        public void StartMigration(object p_objThread)
        {
            string strMethodName = "StartMigration";
            TORTEZA.MailExaminerCommon.ScanParams objParams = null;
            float fFileSize = 0;
            try
            {
                // A new stopwatch is made for each run, so elapsed times always count from this
                // call.
                m_objStopWatch = new System.Diagnostics.Stopwatch();
                m_objStopWatch.Start();
                m_objThreadData = (ExportThreadParams)p_objThread;
                // The item counters are cleared before the reader starts raising events.
                ResetCounter();
                // If the reader cannot be started, the method returns before the writer and
                // reports exist. The finally block then closes only report writers that are
                // already set.
                if (!InitializeReader())
                {
                    return;
                }
                if (!InitializeWriter())
                {
                    // The reader was already started, so it is released before returning when the
                    // writer cannot be created.
                    m_objReaderMgr.ReleaseReader();
                    return;
                }
                // Reports are opened only after both sides start, so failed starts leave no empty
                // report files.
                CreateFolderReport();
                if (m_objReaderMgr != null)
                {
                    objParams = new TORTEZA.MailExaminerCommon.ScanParams();
                    objParams.m_objGetParams = new TORTEZA.MailExaminerCommon.GetParams();
                    objParams.m_objGetParams.AttachFilter = new TORTEZA.MailExaminerCommon.AttachFilterOptions();
                    // Only an NSF source gets scan settings: attachments included, object filters
                    // built from the thread's filter options, and the names-file settings from
                    // MessageClass. Other sources use the defaults of a new ScanParams.
                    if (m_SourceType == Source.NSF)
                    {
                        objParams.m_objMode = TORTEZA.MailExaminerCommon.Mode.SCAN;
                        objParams.m_objScanType = TORTEZA.MailExaminerCommon.ScanType.STANDARD_SCAN;
                        objParams.m_objGetParams.AttachFilter = new TORTEZA.MailExaminerCommon.AttachFilterOptions();
                        objParams.m_objGetParams.AttachFilter.ExcludeAll = false;
                        objParams.m_objGetParams.ObjectFilter = GetFilterOption(m_objThreadData.FilterOptions);
                        objParams.m_objGetParams.m_IsNamesFileAdded = MessageClass.bIsNamesFilePathAdded;
                        objParams.m_objGetParams.m_NamesFilePath = MessageClass.strNamesFilePath;
                    }
                    // The mode is always set to EXPORT before the scan. This replaces the SCAN
                    // mode set in the NSF branch just above.
                    objParams.m_objMode = TORTEZA.MailExaminerCommon.Mode.EXPORT;
                    // Folder, item, progress and completion events are raised through the handlers
                    // above during this call. Everything after it treats the scan as finished.
                    m_objReaderMgr.StartScan(objParams);
                }
                // Converts the bytes exported so far into megabytes. The argument is not used by
                // GetFileSize.
                fFileSize = GetFileSize(m_CurrentFilePath);
                long msec = m_objStopWatch.ElapsedMilliseconds;
                long sec = Convert.ToInt64(msec / 1000);
                m_objStopWatch.Stop();

                // A stopped or paused run does not send the final file record.
                if (m_bPause == false)
                    updateFinalProgressbar(m_CurrentFilePath, sec, fFileSize);

                // The reader is released before the writer is closed.
                m_objReaderMgr.ReleaseReader();

                // For the service-process route, the remote writer is closed and there is a fixed
                // 10-second wait (10000 ms) before the host process is stopped. The in-process
                // writer is simply released.
                if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                {
                    m_objServiceManager.CloseWriterObj();
                    int delay = 10000;
                    System.Threading.Thread.Sleep(delay);
                    m_objServiceManager.StopWCFService();
                }
                else
                {
                    m_objWriterMgr.Release();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
            finally
            {
                // Both report writers are closed on every path out of the method, including early
                // returns and exceptions.
                if (m_objExportReport != null)
                {
                    m_objExportReport.Close();
                }
                if (m_objFolderReport != null)
                {
                    m_objFolderReport.Close();
                }
                // StopWCFService is called again here for the service-process route. The null
                // check at the start of this condition guards the case where InitializeWriter
                // never ran.
                if (m_objServiceManager != null && m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                {
                    if (m_objServiceManager != null)
                        m_objServiceManager.StopWCFService();
                }
            }
        }

        /// <summary>
        /// Intialize teh Reader
        /// </summary>
        private bool InitializeReader()
        {
            string strMethodName = "InitiazeReader";
            bool bRet = false;
            TORTEZA.MailExaminerCommon.CreateParam objCreateParam = null;
            string strPath = "";
            try
            {
                // The reader manager takes an object array: the CreateParam first, then a fixed
                // identifier string.
                object[] objArr = new object[2];
                objCreateParam = new TORTEZA.MailExaminerCommon.CreateParam();
                strPath = m_objThreadData.SourceFilePath;
                // The source path and mailbox name are set here, so the reports and events that
                // use them depend on this method running first.
                m_CurrentFilePath = strPath;
                m_strMailboxName = Path.GetFileName(m_CurrentFilePath);
                objCreateParam.m_strSourcePath = strPath;
                // Temporary output goes to a subfolder next to the running assembly, named by
                // ResourceFile.TEMP_FOLDER_NAME. The folder is created if it does not exist.
                objCreateParam.m_strDestinationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + ResourceFile.TEMP_FOLDER_NAME;
                objCreateParam.m_IsDemoVersion = m_IsDemoVersion;
                if (!Directory.Exists(objCreateParam.m_strDestinationPath))
                    Directory.CreateDirectory(objCreateParam.m_strDestinationPath);
                objArr[0] = objCreateParam;
                objArr[1] = "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}";
                if (!m_objReaderMgr.IntializeReader(objArr))
                {
                    return bRet;
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
            return bRet;

        }

        /// <summary>
        /// Initialize the Destination Writer
        /// </summary>
        private bool InitializeWriter()
        {
            string strMethodName = "";
            bool bRet = false;
            TORTEZA.Writer.SysWriterCommon.CreateWriterParams objCUWParams = null;
            string strDestPath = "";
            string strVersion = "";
            string strwriterClassName = "";
            string strwriterdllName = "";
            string strWCFDllPath = "";

            try
            {
                object[] objParamArr = new object[1];
                objCUWParams = new TORTEZA.Writer.SysWriterCommon.CreateWriterParams();
                // A new service manager is made for every run, so m_Use64BitProcess starts at its
                // default until the check below.
                m_objServiceManager = new WCFSeviceManager();

                // The 64-bit check runs only for PST and Exchange 2003 targets. It also fills
                // strVersion, which is used below to pick the default PST size limit.
                if (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString()))
                {
                    m_objServiceManager.m_Use64BitProcess = MessageClass.CheckOutlookIs64Bit(ref strVersion);
                }

                if (m_TargetType == Target.PST)
                {

                    // The PST is named after the source file in the destination folder. Existing
                    // names get a counter, so if "box.pst" exists the next try is "box(1).pst",
                    // then "box(2).pst".
                    strDestPath = m_objThreadData.DestFolderPath + "\\" + Path.GetFileNameWithoutExtension(m_objThreadData.SourceFilePath) + ".pst";
                    int iCount = 1;
                    while (File.Exists(strDestPath))
                    {

                        strDestPath = m_objThreadData.DestFolderPath + "\\" + Path.GetFileNameWithoutExtension(m_objThreadData.SourceFilePath) + "(" + iCount++ + ")" + ".pst";
                    }
                    objCUWParams.p_strPath = strDestPath;
                    objCUWParams.objMode = TORTEZA.Writer.SysWriterCommon.Mode.EXPORT;
                    // A split limit is a count of MB (1048576 bytes) or, for any other SplitType
                    // value, GB (1073741824 bytes). For example, 2 "MB" gives 2097152 bytes. The
                    // long cast avoids overflow in the multiplication.
                    if (m_objThreadData.FilterOptions.ISSplitPST)
                    {
                        if (m_objThreadData.FilterOptions.SplitType == "MB")
                            objCUWParams.SizeLimit = (long)m_objThreadData.FilterOptions.Splitlimit * 1048576;
                        else
                            objCUWParams.SizeLimit = (long)m_objThreadData.FilterOptions.Splitlimit * 1073741824;
                    }
                    else
                    {
                        //outlook 11 = 19327352832
                        //outlook 12 = 19327352832
                        //outlook 14 = 48318382080
                        //outlook 15 = 48318382080
                        //outlook 16 = 48318382080
                        if (!string.IsNullOrEmpty(strVersion))
                        {
                            // Without splitting, the limit depends on the exact version string.
                            // Unknown versions and an empty string both get 53687091200 bytes.
                            switch (strVersion)
                            {
                                case "11.0":
                                    {
                                        objCUWParams.SizeLimit = 19327352832;
                                        break;
                                    }
                                case "12.0":
                                    {
                                        objCUWParams.SizeLimit = 19327352832;
                                        break;
                                    }
                                case "14.0":
                                    {
                                        objCUWParams.SizeLimit = 48318382080;
                                        break;
                                    }
                                case "15.0":
                                    {
                                        objCUWParams.SizeLimit = 48318382080;
                                        break;
                                    }
                                case "16.0":
                                    {
                                        objCUWParams.SizeLimit = 48318382080;
                                        break;
                                    }
                                default:
                                    objCUWParams.SizeLimit = 53687091200;
                                    break;
                            }
                        }
                        else
                        {
                            objCUWParams.SizeLimit = 53687091200;//50GB
                        }

                    }
                    objParamArr[0] = objCUWParams;
                }
                else if (m_TargetType == Target.MBOX)
                {
                    // For MBOX, a unique folder is chosen first, using the same counter scheme as
                    // the PST case, and then a "<source name>.mbox" file inside it. For example,
                    // "Out\box(1)\box.mbox".
                    strDestPath = m_objThreadData.DestFolderPath + "\\" + Path.GetFileNameWithoutExtension(m_objThreadData.SourceFilePath);
                    int iCount = 1;
                    while (Directory.Exists(strDestPath))
                    {
                        strDestPath = m_objThreadData.DestFolderPath + "\\" + Path.GetFileNameWithoutExtension(m_objThreadData.SourceFilePath) + "(" + iCount++ + ")";
                    }
                    strDestPath = strDestPath + "\\" + Path.GetFileNameWithoutExtension(m_objThreadData.SourceFilePath) + ".mbox";
                    objCUWParams.p_strPath = strDestPath;
                    objCUWParams.objMode = TORTEZA.Writer.SysWriterCommon.Mode.EXPORT;
                    objParamArr[0] = objCUWParams;
                }
                else if (m_TargetType == Target.OFFICE365)
                {
                    TORTEZA.Writer.SysWriterCommon.CreateMailboxWriterParams objCreateMB =
                                            new TORTEZA.Writer.SysWriterCommon.CreateMailboxWriterParams();
                    objCreateMB.userInfo = new TORTEZA.Writer.SysWriterCommon.GenericUserInfo();
                    objCreateMB.tempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + ResourceFile.TEMP_FOLDER_NAME;
                    // With impersonation, the SamAccountName goes to the writer along with the
                    // admin credentials. Without it, only the admin name and password are passed.
                    if (m_objThreadData.m_ISOffice365UserImpersonation)
                    {
                        TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials objExchCred = new TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials();
                        objExchCred.UserAdmin = new TORTEZA.Writer.SysWriterCommon.Credentials(m_objThreadData.m_objExchUsrCredentials.UserAdmin.UserName, m_objThreadData.m_objExchUsrCredentials.UserAdmin.Password);
                        objExchCred.SamAccountName = m_objThreadData.m_objExchUsrCredentials.SamAccountName;
                        objCreateMB.userInfo = objExchCred;
                        objCreateMB.ISOffice365UserImpersonation = true;
                    }
                    else
                    {
                        TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials objExchCred = new TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials();
                        objExchCred.UserAdmin = new TORTEZA.Writer.SysWriterCommon.Credentials(m_objThreadData.m_objExchUsrCredentials.UserAdmin.UserName, m_objThreadData.m_objExchUsrCredentials.UserAdmin.Password);
                        objCreateMB.userInfo = objExchCred;
                        objCreateMB.ISOffice365UserImpersonation = false;
                    }
                    objParamArr[0] = objCreateMB;
                }
                else if (m_TargetType == Target.EXCHANGE)
                {
                    TORTEZA.Writer.SysWriterCommon.CreateMailboxWriterParams objCreateMB =
                                            new TORTEZA.Writer.SysWriterCommon.CreateMailboxWriterParams();
                    objCreateMB.tempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + ResourceFile.TEMP_FOLDER_NAME;
                    // Exchange 2003 needs the server name and SMTP address. Both are looked up by
                    // SamAccountName through ADOperations, and the server name is logged at Error
                    // level.
                    if (m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())
                    {
                        ADOperations objADOPeration = new ADOperations();
                        TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials objExchCred = m_objThreadData.m_objExchUsrCredentials;
                        objCreateMB.userInfo = new TORTEZA.Writer.SysWriterCommon.GenericUserInfo();
                        objExchCred.SamAccountName = m_objThreadData.m_objExchUsrCredentials.SamAccountName;
                        objExchCred.exchServerName = objADOPeration.getExchServerName(objExchCred.SamAccountName);
                        m_objLogFile.Error(CLASS_NAME + "ServerName: " + objExchCred.exchServerName);

                        objExchCred.UserSMTPAdd = objADOPeration.getUserSMTPAddress(objExchCred.SamAccountName);
                        objCreateMB.userInfo = objExchCred;

                        objParamArr[0] = objCreateMB;
                    }
                    else
                    {
                        // For other Exchange versions no directory lookup is made.
                        TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials objExchCred = m_objThreadData.m_objExchUsrCredentials;
                        objCreateMB.userInfo = new TORTEZA.Writer.SysWriterCommon.GenericUserInfo();
                        objExchCred.SamAccountName = m_objThreadData.m_objExchUsrCredentials.SamAccountName;
                        //assingned sam account name as smtp address
                        objExchCred.UserSMTPAdd = m_objThreadData.m_objExchUsrCredentials.SamAccountName;
                        objCreateMB.userInfo = objExchCred;
                        objParamArr[0] = objCreateMB;
                    }
                }
                else
                {
                }
                // Service-process route: the host executable next to the assembly is started,
                // followed by a fixed 30-second wait (30000 ms) before the writer is created in
                // it.
                if (m_objServiceManager.m_Use64BitProcess && (m_TargetType == Target.PST || (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())))
                {
                    strWCFDllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\MailMigrationWCFServiceHost.exe";
                    m_objServiceManager.StartWCFService(strWCFDllPath);

                    int delay = 30000;
                    System.Threading.Thread.Sleep(delay);

                    if (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())
                    {
                        // The writer class and DLL names come from the writer XML file by target
                        // name. Exchange 2003 passes its version string as an extra key.
                        m_objWriterMgr.GetClassNameFromWriterXMLFile(m_TargetType.ToString(), out strwriterClassName, out strwriterdllName, ExchangeVer.Exchange_Server_2003.ToString());
                    }
                    else
                        m_objWriterMgr.GetClassNameFromWriterXMLFile(m_TargetType.ToString(), out strwriterClassName, out strwriterdllName);

                    // The DLL name from the XML is taken as relative to the running assembly's
                    // folder.
                    strwriterdllName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + strwriterdllName;
                    if (!m_objServiceManager.CreateWriterObj(strwriterdllName, strwriterClassName, objParamArr))
                    {
                        return bRet;
                    }
                    bRet = true;
                }
                else
                {
                    // In-process route: MMWriterManager.GetWriter creates the writer. Exchange
                    // 2003 passes its version string, and every other target passes an empty
                    // string.
                    if (m_TargetType == Target.EXCHANGE && m_objThreadData.m_objExchUsrCredentials.ExchangeVersion.ToString() == ExchangeVer.Exchange_Server_2003.ToString())
                    {
                        if (!m_objWriterMgr.GetWriter(objParamArr, m_TargetType.ToString(), ExchangeVer.Exchange_Server_2003.ToString()))
                        {
                            return bRet;
                        }
                    }
                    else if (!m_objWriterMgr.GetWriter(objParamArr, m_TargetType.ToString(), ""))
                    {
                        return bRet;
                    }
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
            return bRet;
        }


        #endregion

        #region Supporting Functions
        /// <summary>
        /// Copies the UI filter settings one by one into the reader's FilterOption and item-type
        /// selection. A null input returns a FilterOption that is new and left unset.
        /// </summary>
        public TORTEZA.MailExaminerCommon.FilterOption GetFilterOption(FilterOptions p_objFilterOptions)
        {
            TORTEZA.MailExaminerCommon.FilterOption objFilterOption = new TORTEZA.MailExaminerCommon.FilterOption();
            try
            {
                if (p_objFilterOptions != null)
                {
                    objFilterOption.bAllDocument = p_objFilterOptions.AllDocs;
                    objFilterOption.bInternetHeader = p_objFilterOptions.InetHeader;
                    objFilterOption.bIsEncryption = p_objFilterOptions.RemoveEncryption;
                    objFilterOption.bIsHTML = p_objFilterOptions.HTMLFormatting;
                    objFilterOption.bIsDockLink = p_objFilterOptions.DockLinks;
                    objFilterOption.bIsEmailFilter = p_objFilterOptions.EmailDateFilter;
                    objFilterOption.bIsCalFilter = p_objFilterOptions.CalendarDateFilter;
                    objFilterOption.bIsTaskFilter = p_objFilterOptions.TaskDateFilter;
                    objFilterOption.ObjDateMailFrom = p_objFilterOptions.EmailFrom;
                    objFilterOption.ObjDateMailTo = p_objFilterOptions.EmailTo;
                    objFilterOption.ObjDateCalFrom = p_objFilterOptions.CalFrom;
                    objFilterOption.ObjDateCalTo = p_objFilterOptions.CalTo;
                    objFilterOption.ObjDateTaskFrom = p_objFilterOptions.TaskFrom;
                    objFilterOption.ObjDateTaskTo = p_objFilterOptions.TaskTo;
                    objFilterOption.bIsJournalFilter = p_objFilterOptions.JournalDateFilter;
                    objFilterOption.ObjJournalFrom = p_objFilterOptions.JournalFrom;
                    objFilterOption.ObjJournalTo = p_objFilterOptions.JournalTo;
                    objFilterOption.bIsExcludeDupContacts = p_objFilterOptions.IsExcludDupContacts;
                    objFilterOption.DupContactFields = p_objFilterOptions.DupContactFields;
                    objFilterOption.bIsSetSMTP = p_objFilterOptions.SetSMTP;
                    objFilterOption.SMTPFormat = p_objFilterOptions.SMTPFormat;
                    objFilterOption.DomainName = p_objFilterOptions.DomainName;
                    objFilterOption.bIsAddCSV = p_objFilterOptions.AddCSV;
                    objFilterOption.CSVFilePath = p_objFilterOptions.CSVFilePath;
                    objFilterOption.CSVDictionary = p_objFilterOptions.CSVDictionary;
                    objFilterOption.bIsFolderMapping = p_objFilterOptions.FolderMapping;
                    objFilterOption.objMapFoldDictionary = p_objFilterOptions.objMapFoldDictionary;
                    objFilterOption.bIsIncludeFolder = p_objFilterOptions.bIsIncludeFold;
                    objFilterOption.IncludeFoldList = p_objFilterOptions.IncludeFolderList;
                    // Only five item-type flags are passed: mail, calendar, contact, journal and
                    // task.
                    TORTEZA.MailExaminerCommon.CheckItemType objCheckItemtype = new TORTEZA.MailExaminerCommon.CheckItemType();
                    objCheckItemtype.bCkhMail = p_objFilterOptions.MailSelected;
                    objCheckItemtype.bCkhCalendar = p_objFilterOptions.CalendarSelected;
                    objCheckItemtype.bCkhContact = p_objFilterOptions.ContactSelected;
                    objCheckItemtype.bCkhJournal = p_objFilterOptions.JournalSelected;
                    objCheckItemtype.bCkhTask = p_objFilterOptions.TaskSelected;
                    objFilterOption.ObjChkItemType = objCheckItemtype;

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetFilterOption: ", ex);
            }
            return objFilterOption;
        }

        /// <summary>
        /// Reports whether a DNS lookup of a fixed public host name succeeds. Any exception counts
        /// as no connection.
        /// </summary>
        private bool InternetConnection()
        {
            try
            {
                System.Net.IPHostEntry objHostEntry = System.Net.Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the status text, sets m_objCompletedEvent, and then raises eExportCompleted with
        /// the elapsed seconds. Code waiting on the event is released before the completion
        /// listeners run.
        /// </summary>
        private void RaiseExportCompleted(string p_Status)
        {
            string strMethodName = "RaiseExportCompleted";
            try
            {
                if (eUpdateStatus != null)
                    eUpdateStatus(m_CurrentFilePath, p_Status);
                m_objCompletedEvent.Set();
                long msec = m_objStopWatch.ElapsedMilliseconds;
                long sec = Convert.ToInt64(msec / 1000);
                if (eExportCompleted != null)
                    eExportCompleted(m_CurrentFilePath, sec);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Converts m_lngExportedBytes, not the given file, into megabytes rounded for display.
        /// </summary>
        private float GetFileSize(string p_strFilePath)
        {
            long lngBytesPerMB = 1048576;//1024 * 1024; //1 MB
            long lngWholeMB = 0;
            float fRemainingKB = 0.0f;
            float result = 0;
            try
            {
                lngWholeMB = m_lngExportedBytes / lngBytesPerMB;
                // Both operands are long, so the remainder is cut down to whole KB before it
                // becomes a float.
                fRemainingKB = ((m_lngExportedBytes % lngBytesPerMB) / 1024);

                // From 1 MB up, the result is rounded to 2 decimals. For example, 3670016 bytes
                // gives 3 MB plus 512 KB, so 3.5. Below 1 MB it keeps 4 decimals, so 1536 bytes
                // gives 1 KB, which is 0.0009765625 and rounds to 0.001.
                if (lngWholeMB != 0)
                    result = (float)Math.Round((lngWholeMB + (fRemainingKB / 1024)), 2);
                else
                    result = (float)Math.Round((lngWholeMB + (fRemainingKB / 1024)), 4);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetFileSize(): ", ex);
            }
            return result;
        }

        /// <summary>
        /// Get error messsage from the error  code
        /// </summary>
        /// <param name="p_ErrorCode"></param>
        private string GetErrorMsg(int p_ErrorCode)
        {
            string strResult = "";
            try
            {
                switch (p_ErrorCode)
                {
                    case 1:
                    case 3:
                        strResult = "Network Not Available";
                        break;
                    case 2:
                        strResult = "Completed";
                        break;
                    case 4:
                        strResult = "Login Failed";
                        break;
                    case 5:
                        strResult = "Pause";
                        break;
                    default:
                        strResult = "Completed";
                        break;
                }
            }
            catch (Exception ex)
            {
            }
            return strResult;
        }

        /// <summary>
        /// Clears the five item-type totals and the two per-folder counters. m_lngExportedBytes is
        /// not changed here.
        /// </summary>
        private void ResetCounter()
        {
            m_iMailCnt = 0;
            m_iCalCnt = 0;
            m_iContactCnt = 0;
            m_iJournalCnt = 0;
            m_iTaskCnt = 0;
            m_iFolderExportCount = 0;
            m_iFoldFailCount = 0;
        }

        /// <summary>
        /// Opens the folder summary CSV and the failure CSV side by side, each with a header row
        /// written and flushed.
        /// </summary>
        private void CreateFolderReport()
        {
            string strReportFilePath = "";
            string strDir = "";
            string strFailReportPath = "";
            try
            {
                // Reports go to the destination folder when one is set, otherwise to an
                // ExportReport folder next to the assembly. The folder is created if needed.
                if (!string.IsNullOrEmpty(m_objThreadData.DestFolderPath))
                    strDir = m_objThreadData.DestFolderPath;
                else
                    strDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\ExportReport";
                if (!Directory.Exists(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }
                strReportFilePath = strDir + "\\" + m_strMailboxName;
                // The file name gets a day-month-year_hour-minute-second suffix with no zero
                // padding, so 9 minutes appears as "9". Two runs for the same mailbox within the
                // same second get the same names.
                strReportFilePath = strReportFilePath + "_" + DateTime.Now.Day.ToString() + "-"
                   + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Year.ToString() + "_" +
                   DateTime.Now.Hour.ToString() + "-" + DateTime.Now.Minute.ToString() + "-"
                   + DateTime.Now.Second.ToString();
                strFailReportPath = strReportFilePath;
                strFailReportPath = strFailReportPath + "_FailReport.csv";
                strReportFilePath = strReportFilePath + ".csv";
                // Creating the StreamWriter replaces any file already at that path. If it throws,
                // the exception is logged and both report fields may remain null.
                m_objFolderReport = new StreamWriter(strReportFilePath);
                m_objFolderReport.WriteLine("Folder Path, Folder Count, Export Count, Fail Count");
                m_objFolderReport.Flush();
                m_objExportReport = new StreamWriter(strFailReportPath);
                m_objExportReport.WriteLine("Folder Path, Subject, Reason");
                m_objExportReport.Flush();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + " CreateFoderReport: ", ex);
            }
        }
        #endregion
    }
}
