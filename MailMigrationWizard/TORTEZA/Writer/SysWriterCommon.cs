using TORTEZA.ADExchangeManager;

namespace TORTEZA.Writer.SysWriterCommon
{
    public enum Mode
    {
        EXPORT
    }

    /// <summary>
    /// What a file writer (PST, MBOX) is created with.
    /// </summary>
    public class CreateWriterParams
    {
        /// <summary>
        /// Full path of the PST or mbox file. Its directory holds any PST rollovers and is used for
        /// the free-space check.
        /// </summary>
        public string p_strPath;
        public Mode objMode;
        /// <summary>
        /// In bytes. PSTWriter compares it with the PST size plus the item's byte length.
        /// </summary>
        public long SizeLimit;
    }

    /// <summary>
    /// What a mailbox writer (Office 365, Exchange) is created with.
    /// </summary>
    public class CreateMailboxWriterParams
    {
        public GenericUserInfo userInfo;
        public string tempPath;
        /// <summary>
        /// Office365Writer uses this to decide whether the mailbox is SamAccountName or the signing
        /// user.
        /// </summary>
        public bool ISOffice365UserImpersonation;
    }

    public class GenericUserInfo
    {
    }

    public class Credentials
    {
        public string UserName;
        public string Password;

        public Credentials(string p_strUserName, string p_strPassword)
        {
            UserName = p_strUserName;
            Password = p_strPassword;
        }
    }

    /// <summary>
    /// The sign-in and the target mailbox of an Office 365 or Exchange migration.
    /// </summary>
    public class ExchangeUserCredentials : GenericUserInfo
    {
        /// <summary>
        /// Both mailbox writers sign in with these credentials.
        /// </summary>
        public Credentials UserAdmin;
        public string SamAccountName;
        public string exchServerName;
        public string UserSMTPAdd;
        public ExchangeVer ExchangeVersion;
    }
}
