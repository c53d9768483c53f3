using System;
using System.IO;
using log4net;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Writer
{
    /// <summary>
    /// What the writers share: the free-space check and the failure event.
    /// </summary>
    internal static class WriterCommon
    {
        private const string CLASS_NAME = "WriterCommon";
        private static ILog m_objLogFile = LogManager.GetLogger("WriterCommon");

        /// <summary>
        /// True when the drive that holds p_strPath has less free space than p_lngBytes.
        /// </summary>
        internal static bool IsDriveFull(string p_strPath, long p_lngBytes)
        {
            try
            {
                // GetFullPath resolves a relative path against the current directory, so the root
                // is that of the real drive. A path with no drive letter may throw here.
                DriveInfo objDrive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(p_strPath)));
                return objDrive.AvailableFreeSpace < p_lngBytes;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->IsDriveFull: ", ex);
            }
            // Any failure counts as "not full", so the write goes ahead.
            return false;
        }

        /// <summary>
        /// Raises p_objFailure with the folder path and subject of the item that could not be written.
        /// </summary>
        internal static void RaiseFailure(ExportFailure p_objFailure, Folder p_objFolder, Mail p_objMail)
        {
            // Handler exceptions are logged and swallowed, so reporting a failure never throws
            // back into the writer's catch block.
            try
            {
                ItemInfo objInfo = new ItemInfo();
                objInfo.FolderPath = p_objFolder.m_folderPath;
                // Null when the item was not a Mail.
                objInfo.Subject = p_objMail != null ? p_objMail.m_strSubject : "";
                if (p_objFailure != null)
                    p_objFailure(objInfo);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->RaiseFailure: ", ex);
            }
        }
    }
}
