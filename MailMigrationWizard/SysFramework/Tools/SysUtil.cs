using System;
using System.Windows.Forms;
using log4net;

namespace SysFramework.Tools
{
    public enum Choice { OK, YesNo }

    public enum IconType { Information, Error, Question }

    public static class SysUtil
    {
        private const string CLASS_NAME = "SysUtil";
        private static ILog m_objLogFile = LogManager.GetLogger("SysUtil");

        /// <summary>
        /// Shows a message box with the given title, text, buttons and icon and returns the user's answer.
        /// Called from a worker thread, it shows the box on the thread of the program's window.
        /// </summary>
        public static DialogResult ShowAlert(string p_strTitle, string p_strText, Choice p_objChoice, IconType p_objIconType)
        {
            // None is returned when the box could not be shown.
            DialogResult objResult = DialogResult.None;
            try
            {
                // The first open form is taken as the program's window. With no form open, the box
                // is shown on the calling thread.
                Form objWindow = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                if (objWindow != null && objWindow.InvokeRequired)
                    return (DialogResult)objWindow.Invoke(new Func<DialogResult>(() => ShowAlert(p_strTitle, p_strText, p_objChoice, p_objIconType)));
                MessageBoxButtons objButtons = p_objChoice == Choice.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
                // Information is the default, so any IconType without its own branch shows as
                // Information.
                MessageBoxIcon objIcon = MessageBoxIcon.Information;
                if (p_objIconType == IconType.Error)
                    objIcon = MessageBoxIcon.Error;
                else if (p_objIconType == IconType.Question)
                    objIcon = MessageBoxIcon.Question;
                objResult = MessageBox.Show(p_strText, p_strTitle, objButtons, objIcon);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->ShowAlert: ", ex);
            }
            return objResult;
        }
    }
}
