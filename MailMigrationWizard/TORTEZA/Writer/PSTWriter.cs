/*
 * Appends each mail item, read as raw EML bytes, into a PST under its folder path, and starts the
 * next free numbered PST beside the first once the current one would pass the size limit. AddItem
 * checks free space, rolls to a new file if needed, then writes. The current PSTFile and its item
 * counter are the state shared between calls.
 */
using System;
using System.IO;
using log4net;
using OutlookPST;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer
{
    /// <summary>
    /// Writes every item into a PST under its folder; when the PST would pass SizeLimit the items go on in the next free name(N).pst.
    /// </summary>
    public class PSTWriter : IWriter
    {
        private const string CLASS_NAME = "PSTWriter";
        private static ILog m_objLogFile = LogManager.GetLogger("PSTWriter");
        private string m_strFirstPath;
        private long m_lngSizeLimit;
        private PSTFile m_objPST;
        /// <summary>
        /// Items in the current PST; gives each item its name (1.eml, 2.eml, …) and goes back to
        /// zero when a new PST is started.
        /// </summary>
        private int m_iItemCount = 0;

        public event ExportDriveFull OnExportDriveFull;
        public event ExportFailure OnExportFailure;

        public PSTWriter(CreateWriterParams p_objParams)
        {
            m_strFirstPath = p_objParams.p_strPath;
            m_lngSizeLimit = p_objParams.SizeLimit;
            m_objPST = new PSTFile(m_strFirstPath);
        }

        public bool AddFolder(Folder p_objFolder)
        {
            return true;
        }

        public bool AddItem(Folder p_objFolder, CreateParams p_objParams)
        {
            Mail objMail = p_objParams.objGenericMsgItem as Mail;
            try
            {
                byte[] bytData = File.ReadAllBytes(objMail.m_strEMLFilePath);
                if (WriterCommon.IsDriveFull(m_strFirstPath, bytData.Length))
                {
                    if (OnExportDriveFull != null)
                        OnExportDriveFull();
                    return false;
                }
                // An empty PST always takes the item, so an item larger than the limit is still
                // written. Example: limit 100 MB, Size 95 MB, 10 MB item gives 105 > 100, so a new
                // file starts.
                if (m_iItemCount > 0 && m_objPST.Size + bytData.Length > m_lngSizeLimit)
                {
                    m_objPST = new PSTFile(GetNextPSTPath());
                    m_iItemCount = 0;
                }
                m_iItemCount++;
                m_objPST.AddItem(p_objFolder.m_folderPath, m_iItemCount + ".eml", bytData);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->AddItem: ", ex);
                WriterCommon.RaiseFailure(OnExportFailure, p_objFolder, objMail);
                return false;
            }
        }

        private string GetNextPSTPath()
        {
            // For C:\out\Mail.pst this tries Mail(1).pst, Mail(2).pst and so on in the same
            // folder, returning the first name not on disk.
            string strBase = Path.Combine(Path.GetDirectoryName(m_strFirstPath), Path.GetFileNameWithoutExtension(m_strFirstPath));
            int iCount = 1;
            while (File.Exists(strBase + "(" + iCount + ").pst"))
                iCount++;
            return strBase + "(" + iCount + ").pst";
        }

        public void Release()
        {
        }
    }
}
