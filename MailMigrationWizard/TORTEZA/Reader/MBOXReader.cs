/*
 * Reads one mbox file with MimeKit's parser and presents it as a single folder of mail items. The
 * constructor opens the source file. StartScan raises OnFolderFound once, then OnItemFound for
 * each message that passes the filters, OnUpdatePercentage after each parsed message and
 * OnFolderCompletion at the end, and Release closes the file. Each kept message is saved as its
 * own .eml file under the destination folder, and the Mail it raises carries that path for a
 * writer to read. Failures are logged and kept for GetLastErrorCode rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using MimeKit;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Reader
{
    /// <summary>
    /// Reads an mbox file as one folder: each message is written to a temporary .eml file and raised as a Mail.
    /// </summary>
    public class MBOXReader : IReader
    {
        private const string CLASS_NAME = "MBOXReader";
        private static ILog m_objLogFile = LogManager.GetLogger("MBOXReader");

        private CreateParam m_objCreateParam = null;
        private FileStream m_objSourceStream = null;
        /// <summary>
        /// Volatile so that a StopReader call from another thread is seen by the scan loop, which
        /// checks the flag before each message.
        /// </summary>
        private volatile bool m_bStop = false;
        /// <summary>
        /// Holds the last failure until the next one replaces it; any caught exception sets the
        /// code to -1.
        /// </summary>
        private string m_strErrorCondition = "";
        private int m_iErrorCode = 0;

        public event ItemFound OnItemFound;
        public event UpdatePercentage OnUpdatePercentage;
        public event FolderFound OnFolderFound;
        public event FolderCompletion OnFolderCompletion;

        public MBOXReader(CreateParam p_objCreateParam, string p_strReaderID)
        {
            m_objCreateParam = p_objCreateParam;
            // The file is opened for reading at construction, so a missing file makes the
            // constructor throw and no reader is created.
            m_objSourceStream = new FileStream(p_objCreateParam.m_strSourcePath, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Reads the whole mbox file, or until StopReader is called, applying the mail filters.
        /// </summary>
        public void StartScan(ScanParams p_objScanParams)
        {
            string strMethodName = "StartScan";
            try
            {
                FilterOption objFilter = p_objScanParams.m_objGetParams.ObjectFilter;
                // Nothing is read when mail is not selected, and a null item-type selection counts
                // as mail wanted.
                if (objFilter.ObjChkItemType != null && !objFilter.ObjChkItemType.bCkhMail)
                    return;
                string strFolderName = Path.GetFileNameWithoutExtension(m_objCreateParam.m_strSourcePath);
                // The include list is matched against the file name without its extension,
                // ignoring case; e.g. Inbox.mbox passes when the list holds "inbox".
                if (objFilter.bIsIncludeFolder && objFilter.IncludeFoldList != null && !objFilter.IncludeFoldList.Exists(s => string.Equals(s, strFolderName, StringComparison.OrdinalIgnoreCase)))
                    return;
                // The mapping uses the dictionary's own key comparison and replaces the name only
                // when a key matches.
                if (objFilter.bIsFolderMapping && objFilter.objMapFoldDictionary != null && objFilter.objMapFoldDictionary.ContainsKey(strFolderName))
                    strFolderName = objFilter.objMapFoldDictionary[strFolderName];

                Folder objFolder = new Folder();
                objFolder.m_objFolderID = new FolderID();
                objFolder.m_objFolderID.m_strFolderID = Guid.NewGuid().ToString();
                // e.g. source Inbox.mbox with no mapping gives the folder path \Inbox.
                objFolder.m_folderPath = "\\" + strFolderName;
                if (OnFolderFound != null)
                    OnFolderFound(objFolder);

                uint uiItemCount = 0;
                MimeParser objParser = new MimeParser(m_objSourceStream, MimeFormat.Mbox);
                // Stopping ends the loop after the current message, and the completion event below
                // is still raised with the count so far.
                while (!m_bStop && !objParser.IsEndOfStream)
                {
                    MimeMessage objMessage = objParser.ParseMessage();
                    // Dates are compared as local calendar days, inclusive at both ends, so the
                    // time of day is ignored.
                    if (!objFilter.bIsEmailFilter || (objMessage.Date.LocalDateTime.Date >= objFilter.ObjDateMailFrom.Date && objMessage.Date.LocalDateTime.Date <= objFilter.ObjDateMailTo.Date))
                    {
                        // The count rises before RaiseMail, so a message whose .eml could not be
                        // written is still counted.
                        uiItemCount++;
                        RaiseMail(objMessage, objFolder.m_objFolderID);
                    }
                    if (OnUpdatePercentage != null)
                        OnUpdatePercentage((int)(m_objSourceStream.Position * 100 / Math.Max(1, m_objSourceStream.Length)));
                }

                ClsFolderCompletion objCompletion = new ClsFolderCompletion();
                objCompletion.m_objFolderID = objFolder.m_objFolderID;
                objCompletion.m_uiFolderItemsCnt = uiItemCount;
                if (OnFolderCompletion != null)
                    OnFolderCompletion(objCompletion);
            }
            catch (Exception ex)
            {
                m_strErrorCondition = ex.Message;
                m_iErrorCode = -1;
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": ", ex);
            }
        }

        private void RaiseMail(MimeMessage p_objMessage, FolderID p_objFolderID)
        {
            string strMethodName = "RaiseMail";
            try
            {
                Mail objMail = new Mail();
                objMail.m_objMailID = new ItemID();
                objMail.m_objMailID.m_objFolderID = p_objFolderID;
                objMail.m_strSubject = p_objMessage.Subject ?? "";
                // A new GUID name keeps the .eml files apart within the destination folder.
                objMail.m_strEMLFilePath = Path.Combine(m_objCreateParam.m_strDestinationPath, Guid.NewGuid().ToString() + ".eml");
                p_objMessage.WriteTo(objMail.m_strEMLFilePath);
                // Size is read back from the written file, so it is the length of the .eml on
                // disk.
                objMail.Size = new FileInfo(objMail.m_strEMLFilePath).Length;
                if (OnItemFound != null)
                    OnItemFound(objMail);
            }
            catch (Exception ex)
            {
                // A failure here is logged and recorded but does not end the scan, and the next
                // message is still parsed.
                m_strErrorCondition = ex.Message;
                m_iErrorCode = -1;
                m_objLogFile.Error(CLASS_NAME + "->" + strMethodName + ": ", ex);
            }
        }

        public void StopReader()
        {
            m_bStop = true;
        }

        public void ResumeReader()
        {
            // Only clears the flag; it does not restart a scan that has already returned.
            m_bStop = false;
        }

        public void Release()
        {
            try
            {
                m_objSourceStream.Close();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->Release: ", ex);
            }
        }

        public void GetLastErrorCode(out string p_strErrorCondition, out int p_iErrorCode)
        {
            p_strErrorCondition = m_strErrorCondition;
            p_iErrorCode = m_iErrorCode;
        }
    }
}
