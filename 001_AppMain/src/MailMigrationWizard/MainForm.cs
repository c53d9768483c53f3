using System;
using System.Windows.Forms;
using log4net;
using MailMigrationWizard.Classes;

namespace MailMigrationWizard
{
    /// <summary>
    /// The wizard's window.
    /// </summary>
    public class MainForm : Form
    {
        private const string CLASS_NAME = "MainForm";
        private static ILog m_objLogFile = LogManager.GetLogger("MainForm");

        public Source SourceType;
        public Target TargetType;

        public MainForm(string p_strSourcePath, string p_strFolderType)
        {
            try
            {
                SourceType = (Source)Enum.Parse(typeof(Source), p_strFolderType, true);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->MainForm: ", ex);
            }
        }
    }
}
