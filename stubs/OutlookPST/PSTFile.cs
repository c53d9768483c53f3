// Stand-in for Outlook's PST store: a PST is a zip archive at the .pst path, holding one .eml
// entry per item under its folder path.
using System.IO;
using System.IO.Compression;

namespace OutlookPST
{
    public class PSTFile
    {
        private string m_strPath;

        /// <summary>
        /// Opens the PST at p_strPath, creating an empty one if there is none.
        /// </summary>
        public PSTFile(string p_strPath)
        {
            m_strPath = p_strPath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(p_strPath)));
            ZipFile.Open(m_strPath, ZipArchiveMode.Update).Dispose();
        }

        /// <summary>
        /// The size of the PST on disk, in bytes.
        /// </summary>
        public long Size
        {
            get { return new FileInfo(m_strPath).Length; }
        }

        /// <summary>
        /// Stores a message given as MIME content in the folder path (levels separated by '\').
        /// </summary>
        public void AddItem(string p_strFolderPath, string p_strItemName, byte[] p_bytMimeContent)
        {
            using (ZipArchive objArchive = ZipFile.Open(m_strPath, ZipArchiveMode.Update))
            {
                string strEntry = p_strFolderPath.Replace('\\', '/').Trim('/') + "/" + p_strItemName;
                using (Stream objStream = objArchive.CreateEntry(strEntry.TrimStart('/')).Open())
                {
                    objStream.Write(p_bytMimeContent, 0, p_bytMimeContent.Length);
                }
            }
        }
    }
}
