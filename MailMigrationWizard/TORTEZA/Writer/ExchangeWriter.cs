/*
 * Uploads exported mail into an Exchange or Office 365 mailbox through Exchange Web Services.
 * SignIn builds the service for one server and mailbox. ExchangeWriter signs in with the
 * credentials in its parameters, while Office365Writer uses the protected empty constructor and
 * signs in to the fixed Office 365 host itself. AddFolder creates each folder by path and AddItem
 * uploads the .eml bytes a reader wrote into the folder with that same path, so AddFolder has to
 * run first.
 */
using System;
using System.IO;
using System.Net;
using Independentsoft.Exchange;
using log4net;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer
{
    /// <summary>
    /// Signs in to Exchange with the administrator's credentials and uploads every item into the mailbox UserSMTPAdd on exchServerName.
    /// </summary>
    public class ExchangeWriter : IWriter
    {
        private const string CLASS_NAME = "ExchangeWriter";
        private static ILog m_objLogFile = LogManager.GetLogger("ExchangeWriter");
        /// <summary>
        /// Created in SignIn and used by every later call; it stays null when SignIn throws.
        /// </summary>
        private Service m_objService;

        public event ExportDriveFull OnExportDriveFull;
        public event ExportFailure OnExportFailure;

        public ExchangeWriter(CreateMailboxWriterParams p_objParams)
        {
            ExchangeUserCredentials objCredentials = (ExchangeUserCredentials)p_objParams.userInfo;
            SignIn(objCredentials.exchServerName, objCredentials.UserAdmin, objCredentials.UserSMTPAdd);
        }

        /// <summary>
        /// Lets a subclass choose the server and mailbox before calling SignIn, where the public
        /// constructor would sign in from the parameters.
        /// </summary>
        protected ExchangeWriter()
        {
        }

        /// <summary>
        /// Signs in to p_strServer with p_objCredentials and opens the mailbox p_strMailbox.
        /// </summary>
        protected void SignIn(string p_strServer, Credentials p_objCredentials, string p_strMailbox)
        {
            try
            {
                m_objService = new Service("https://" + p_strServer + "/EWS/Exchange.asmx", new NetworkCredential(p_objCredentials.UserName, p_objCredentials.Password));
                m_objService.MailboxAddress = p_strMailbox;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->SignIn: " + p_strServer, ex);
                // Rethrown so that a failed sign-in fails the constructor, unlike AddFolder and
                // AddItem, which return false.
                throw;
            }
        }

        public bool AddFolder(Folder p_objFolder)
        {
            try
            {
                m_objService.CreateFolder(p_objFolder.m_folderPath);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->AddFolder: ", ex);
            }
            // A failed folder is logged and reported only through the false result; no failure
            // event is raised.
            return false;
        }

        public bool AddItem(Folder p_objFolder, CreateParams p_objParams)
        {
            Mail objMail = p_objParams.objGenericMsgItem as Mail;
            try
            {
                m_objService.CreateItem(File.ReadAllBytes(objMail.m_strEMLFilePath), p_objFolder.m_folderPath);
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->AddItem: ", ex);
                // Reports the item through OnExportFailure so it can be listed, then returns
                // false.
                WriterCommon.RaiseFailure(OnExportFailure, p_objFolder, objMail);
                return false;
            }
        }

        public void Release()
        {
        }
    }

    /// <summary>
    /// Uploads into Office 365: as the user with the user's own credentials, or as the administrator impersonating SamAccountName.
    /// </summary>
    public class Office365Writer : ExchangeWriter
    {
        public Office365Writer(CreateMailboxWriterParams p_objParams)
        {
            ExchangeUserCredentials objCredentials = (ExchangeUserCredentials)p_objParams.userInfo;
            // Both paths sign in with the administrator's credentials; with impersonation the
            // mailbox is SamAccountName, otherwise it is the administrator's own mailbox.
            SignIn("outlook.office365.com", objCredentials.UserAdmin, p_objParams.ISOffice365UserImpersonation ? objCredentials.SamAccountName : objCredentials.UserAdmin.UserName);
        }
    }
}
