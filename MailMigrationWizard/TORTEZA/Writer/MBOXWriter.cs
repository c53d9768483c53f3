/*
 * Writes every mail into one mbox file whose path comes from the writer parameters. The
 * constructor makes sure the folder and file exist without clearing the file. AddItem reads each
 * .eml as Latin-1, checks free space, quotes lines in the mboxrd way and appends the message after
 * a From separator line. Folders are ignored, so mail from all folders ends up in the same file.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer
{
    /// <summary>
    /// Appends every item's .eml to one mbox file, each after a "From " line, quoting body lines that begin with "From ".
    /// </summary>
    public class MBOXWriter : IWriter
    {
        private const string CLASS_NAME = "MBOXWriter";
        private static ILog m_objLogFile = LogManager.GetLogger("MBOXWriter");
        /// <summary>
        /// Latin-1 maps every byte to one character and back, so any .eml bytes survive the string
        /// round trip and the string length equals the byte count.
        /// </summary>
        private static readonly Encoding m_objLatin1 = Encoding.GetEncoding(28591);
        /// <summary>
        /// Matches any number of &gt; followed by "From ": "From x" becomes "&gt;From x" and
        /// "&gt;From x" becomes "&gt;&gt;From x", so a reader can strip one &gt; to restore the
        /// line.
        /// </summary>
        private static readonly Regex m_objFromLine = new Regex("^>*From ");
        private string m_strPath;

        public event ExportDriveFull OnExportDriveFull;
        public event ExportFailure OnExportFailure;

        public MBOXWriter(CreateWriterParams p_objParams)
        {
            m_strPath = p_objParams.p_strPath;
            Directory.CreateDirectory(Path.GetDirectoryName(m_strPath));
            // Append mode creates a missing file but keeps the content of an existing one.
            File.Open(m_strPath, FileMode.Append).Close();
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
                string strMessage = m_objLatin1.GetString(File.ReadAllBytes(objMail.m_strEMLFilePath));
                // A full drive raises OnExportDriveFull and the item is skipped with false before
                // anything is written.
                if (WriterCommon.IsDriveFull(m_strPath, strMessage.Length))
                {
                    if (OnExportDriveFull != null)
                        OnExportDriveFull();
                    return false;
                }
                StringBuilder objBuilder = new StringBuilder();
                // Invariant culture keeps English day and month names in the separator line
                // whatever the user's locale.
                objBuilder.Append("From MAILER-DAEMON " + DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture) + "\n");
                // Only \n splits lines, so a \r before it stays on the line and is written back
                // unchanged.
                foreach (string strLine in strMessage.Split('\n'))
                {
                    objBuilder.Append(m_objFromLine.IsMatch(strLine) ? ">" + strLine : strLine).Append('\n');
                }
                // A blank line ends the message before the next separator line.
                objBuilder.Append('\n');
                byte[] bytData = m_objLatin1.GetBytes(objBuilder.ToString());
                using (FileStream objStream = new FileStream(m_strPath, FileMode.Append, FileAccess.Write))
                {
                    objStream.Write(bytData, 0, bytData.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->AddItem: ", ex);
                WriterCommon.RaiseFailure(OnExportFailure, p_objFolder, objMail);
                return false;
            }
        }

        public void Release()
        {
        }
    }
}
