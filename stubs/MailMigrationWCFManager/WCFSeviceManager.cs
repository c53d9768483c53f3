// Stand-in for the 64-bit writer service host (MailMigrationWCFServiceHost.exe and its WCF client):
// it runs the writer in this process instead of in a separate 64-bit host.
using System;
using log4net;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;

namespace TORTEZA.MailMigrationWCFManager
{
    public class WCFSeviceManager
    {
        private const string CLASS_NAME = "WCFSeviceManager";
        private static ILog m_objLogFile = LogManager.GetLogger("WCFSeviceManager");
        public bool m_Use64BitProcess = false;
        private IWriter m_objWriter = null;

        public void StartWCFService(string p_strHostPath)
        {
        }

        public void StopWCFService()
        {
        }

        public bool CreateWriterObj(string p_strDllPath, string p_strClassName, object[] p_objParams)
        {
            m_objWriter = new TORTEZA.WriterManager.WriterManager().GetWriter(p_strDllPath, p_strClassName, p_objParams) as IWriter;
            return m_objWriter != null;
        }

        public bool AddFolder(Folder p_objFolder)
        {
            return m_objWriter.AddFolder(p_objFolder);
        }

        public bool AddItem(Folder p_objFolder, CreateParams p_objParams)
        {
            return m_objWriter.AddItem(p_objFolder, p_objParams);
        }

        public void CloseWriterObj()
        {
            try
            {
                m_objWriter.Release();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->CloseWriterObj: ", ex);
            }
        }
    }
}
