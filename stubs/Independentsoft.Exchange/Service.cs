// Stand-in for the Independentsoft.Exchange EWS client and the Exchange / Office 365 server behind it.
// A server's mailboxes are folder trees of .eml files under Mailboxes/<server>/<mailbox>/ beside the program;
// signing in is refused for an empty user name or password.
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace Independentsoft.Exchange
{
    public class ServiceException : Exception
    {
        public ServiceException(string p_strMessage) : base(p_strMessage)
        {
        }
    }

    public class Service
    {
        private string m_strServerPath;

        /// <summary>
        /// The mailbox that folders and items are created in; by default the signed-in user's.
        /// </summary>
        public string MailboxAddress;

        /// <summary>
        /// Signs in to the EWS endpoint p_strUrl.
        /// </summary>
        public Service(string p_strUrl, NetworkCredential p_objCredential)
        {
            if (string.IsNullOrEmpty(p_objCredential.UserName) || string.IsNullOrEmpty(p_objCredential.Password))
                throw new ServiceException("The request failed: 401 Unauthorized.");
            m_strServerPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Mailboxes", new Uri(p_strUrl).Host);
            MailboxAddress = p_objCredential.UserName;
        }

        /// <summary>
        /// Creates the folder path (levels separated by '\') in the mailbox, with its parents, if it is not there.
        /// </summary>
        public void CreateFolder(string p_strFolderPath)
        {
            Directory.CreateDirectory(GetFolderPath(p_strFolderPath));
        }

        /// <summary>
        /// Stores a message given as MIME content in the folder path of the mailbox.
        /// </summary>
        public void CreateItem(byte[] p_bytMimeContent, string p_strFolderPath)
        {
            string strFolder = GetFolderPath(p_strFolderPath);
            Directory.CreateDirectory(strFolder);
            File.WriteAllBytes(Path.Combine(strFolder, Guid.NewGuid().ToString() + ".eml"), p_bytMimeContent);
        }

        private string GetFolderPath(string p_strFolderPath)
        {
            string strPath = Path.Combine(m_strServerPath, MailboxAddress);
            foreach (string strLevel in p_strFolderPath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
                strPath = Path.Combine(strPath, strLevel);
            return strPath;
        }
    }
}
