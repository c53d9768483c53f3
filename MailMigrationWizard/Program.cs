using System;
using System.Windows.Forms;
using MailMigrationWizard.Classes;
using System.Diagnostics;
using SysFramework.Tools;
namespace MailMigrationWizard
{
    /// <summary>
    /// Runs the wizard on the mailbox given on the command line, allowing one instance at a time.
    /// </summary>
    static class Program
    {
        static log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("MailMigrationWizard.Program");
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
       try
            {
                // Exactly two arguments are expected, the source path and the folder type; any
                // other count exits without a message.
                if (args.Length == 2)
                {
                    string p_sourcepath = args[0];
                    string p_FolderType = args[1];
                    // Set before any window opens so that MainForm and the classes it uses have
                    // the resource strings from the start.
                    ResourceFile.ResourceStrManager = new SYSLocalLibrary.ClassResourceManager();
                    if (CheckIfAppRunning())
                    {
                        // The app exits after this alert; the instance already running is left
                        // untouched.
                        SysUtil.ShowAlert(MessageClass.strAppName, "Another instance of " + MessageClass.strAppName + " is already running. Please close the previous instance and try it again.", Choice.OK, IconType.Information);
                    }
                    else
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new MainForm(p_sourcepath, p_FolderType));
                    }
                }
       }
       catch (Exception exc)
       {
           // Any failure while starting up or running the main window ends up here: it is logged
           // and the process exits.
           m_objLogFile.Error("MailMigrationWizard.Program", exc);
       }
        }

        /// <summary>
        /// Function to check if application already running.
        /// Multiple instances of application are not allowed.
        /// </summary>
        /// <returns>True if another instance of application is running else returns false</returns>
        private static bool CheckIfAppRunning()
        {
            // If the process lookup fails, this stays false, so a failed check lets the wizard
            // start.
            bool blRes = false;
            try
            {
                // Get the name of the current process
                string strProcessName = Process.GetCurrentProcess().ProcessName;

                // Check how many total processes have the same name as the current one. If there is more than one, then it is already running.

                Process[] oProcesses = Process.GetProcessesByName(strProcessName);

                // The list includes this process, so a single match is this instance alone. Any
                // other program with the same process name also counts.
                if (oProcesses.Length > 1)
                    blRes = true;              
            }
            catch (Exception exc)
            {
                m_objLogFile.Error("MailMigrationWizard.Program->CheckIfAppRunning(): ", exc);
            }
            return blRes;
        }
    }
}
