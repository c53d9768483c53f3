using MailMigrationWizard;
using TORTEZA.Writer.SysWriterCommon;

namespace MailMigrationWizard.Classes
{
    /// <summary>
    /// The kinds of mailbox the wizard reads.
    /// </summary>
    public enum Source
    {
        /// <summary>
        /// MainForm parses its folder type argument into this, ignoring case. Any other name throws
        /// there.
        /// </summary>
        NSF
    }

    /// <summary>
    /// The targets the wizard migrates to; the name picks the writer in Writer.xml.
    /// </summary>
    public enum Target
    {
        /// <summary>
        /// Keep this order in step with ExportAS and the target radio buttons. MainForm casts the
        /// checked button's index to Target and Target to ExportAS.
        /// </summary>
        PST,
        MBOX,
        OFFICE365,
        EXCHANGE
    }

    /// <summary>
    /// What one migration of one mailbox file needs: handed from the second step to Manager.
    /// </summary>
    public class ExportThreadParams
    {
        public string SourceFilePath;
        public string DestFolderPath;
        public ExportAS ExportType;
        public FilterOptions FilterOptions;
        public bool m_ISMaintainFolderHierarchy;

        public bool m_ISDominoMailBoxSelected;
        public string DominoServerName;
        public string DominoClientPassword;

        public ExchangeUserCredentials m_objExchUsrCredentials;
        public bool m_ISOffice365UserImpersonation;
    }
}
