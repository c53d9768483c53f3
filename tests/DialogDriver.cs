using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace MailMigrationWizard.Tests
{
    /// <summary>
    /// Answers the dialogs and message boxes that code under test opens, as a user would:
    /// each time one is on top, the next step is run on it. Message box texts are collected.
    /// </summary>
    internal class DialogDriver
    {
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Throws NullReferenceException for a form with no AcceptButton.
        /// </summary>
        public static Action<Form> Ok { get { return f => f.AcceptButton.PerformClick(); } }
        /// <summary>
        /// Closing a modal form makes ShowDialog return DialogResult.Cancel.
        /// </summary>
        public static Action<Form> Cancel { get { return f => f.Close(); } }

        /// <summary>
        /// Closes a message box with p_objAnswer, after noting its text.
        /// </summary>
        public Action<Form> Answer(DialogResult p_objAnswer)
        {
            return f =>
            {
                // A form with a non-public field msgbox_text has that text noted; any other form
                // has its caption noted.
                FieldInfo objText = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                Messages.Add(objText != null ? (string)objText.GetValue(f) : f.Text);
                // Setting DialogResult on a modal form closes it, and ShowDialog returns this
                // value.
                f.DialogResult = p_objAnswer;
            };
        }

        public Action<Form> Note { get { return Answer(DialogResult.OK); } }

        private static object Field(Type p_objType, string p_strName, object p_objFrom)
        {
            // A field that is not there throws NullReferenceException, so the test fails at once.
            return p_objType.GetField(p_strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_objFrom);
        }

        /// <summary>
        /// Types the paths into Mono's file dialog and opens them.
        /// </summary>
        public static Action<Form> ChooseFiles(params string[] p_strArrPaths)
        {
            return f =>
            {
                // Several paths are typed quoted and space-separated, e.g. a and b become "a" "b";
                // a single path is typed bare.
                object objDialog = Field(f.GetType(), "owner", f);
                ((ComboBox)Field(typeof(FileDialog), "fileNameComboBox", objDialog)).Text = p_strArrPaths.Length == 1 ? p_strArrPaths[0] : "\"" + string.Join("\" \"", p_strArrPaths) + "\"";
                ((Button)Field(typeof(FileDialog), "openSaveButton", objDialog)).PerformClick();
            };
        }

        /// <summary>
        /// Chooses the folder in Mono's folder browser and presses OK.
        /// </summary>
        public static Action<Form> ChooseFolder(string p_strPath)
        {
            return f =>
            {
                object objDialog = Field(f.GetType(), "owner", f);
                // The path is set on the field directly, without going through the folder tree.
                typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(objDialog, p_strPath);
                ((Button)Field(typeof(FolderBrowserDialog), "okButton", objDialog)).PerformClick();
            };
        }

        /// <summary>
        /// Runs p_objCode on this thread and plays p_objSteps on the dialogs it opens; each step is
        /// posted to its dialog so that the dialogs it opens in turn are answered too.
        /// </summary>
        public void Run(Action p_objCode, params Action<Form>[] p_objSteps)
        {
            Queue<Action<Form>> objSteps = new Queue<Action<Form>>(p_objSteps);
            Stopwatch objClock = Stopwatch.StartNew();
            bool bPosted = false;
            // A Windows Forms timer ticks on the UI thread through the message loop that a modal
            // dialog runs. Steps can therefore act while p_objCode is blocked in ShowDialog.
            Timer objTimer = new Timer();
            objTimer.Interval = 50;
            objTimer.Tick += (s, e) =>
            {
                Form objTop = null;
                foreach (Form objForm in Application.OpenForms)
                {
                    // The last visible modal form in OpenForms that has no DialogResult yet is
                    // taken as the top one. A form whose DialogResult is set is already closing.
                    if (objForm.Visible && objForm.Modal && objForm.DialogResult == DialogResult.None)
                        objTop = objForm;
                }
                // Only one step is outstanding at a time. Once the steps are used up, a dialog
                // still open 20 s after Run began is closed so the test cannot hang. The 20 s are
                // counted from the start of Run, not per dialog.
                if (objTop != null && objSteps.Count > 0 && !bPosted)
                {
                    Action<Form> objStep = objSteps.Dequeue();
                    bPosted = true;
                    // bPosted is cleared before the step runs. A step that opens a modal dialog
                    // does not return until that dialog closes, so the next tick must be free to
                    // answer it.
                    objTop.BeginInvoke((Action)(() => { bPosted = false; objStep(objTop); }));
                }
                else if (objTop != null && objClock.Elapsed.TotalSeconds > 20)
                    objTop.Close();
            };
            objTimer.Start();
            try
            {
                p_objCode();
            }
            finally
            {
                // Stopped in finally so no tick of this Run acts on forms opened by a later Run.
                objTimer.Stop();
                objTimer.Dispose();
            }
        }
    }
}
