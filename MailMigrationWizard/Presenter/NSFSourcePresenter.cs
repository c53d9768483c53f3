using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MailMigrationWizard.View;
using SysFramework.Tools;
using log4net;
using System.Collections;

namespace MailMigrationWizard.Presenter
{
    /// <summary>
    /// Keeps the chosen source files in two places, the grid and selectedNSF, keyed by full path
    /// with the file name without extension as the value. AddFiles, AddFolder and RemoveFile keep
    /// the two in step.
    /// </summary>
    class NSFSourcePresenter
    {
        private String CLASS_NAME;
        public static ILog m_objLogFile = LogManager.GetLogger("NSFSourcePresenter");

        private NSFSourceView m_objSourceView;
        private ListDictionary selectedNSF;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NSFSourcePresenter(NSFSourceView p_objView)
        {
            CLASS_NAME = "NSFSourcePresenter";
            m_objSourceView = null;
            selectedNSF = new ListDictionary();
            m_objSourceView = p_objView;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddFiles() 
        {
            bool bIsFileAlreadyAdded = false;            
            try
            {
                OpenFileDialog openNSFFileDialog = new OpenFileDialog();
                openNSFFileDialog.Multiselect = true;
                if (openNSFFileDialog.ShowDialog() == DialogResult.OK)
                {
                    foreach (String filePath in openNSFFileDialog.FileNames)
                    {
                        // The duplicate check is by exact path string. The other files in the same
                        // selection are still added.
                        if (!selectedNSF.Contains(filePath))
                        {
                            selectedNSF.Add(filePath,Path.GetFileNameWithoutExtension(filePath));
                            m_objSourceView.NSFGridView.Rows.Add(filePath);
                        }
                        else
                            bIsFileAlreadyAdded = true;
                    }
                    // One alert covers any number of duplicates in the selection.
                    if (bIsFileAlreadyAdded)
                    {
                        SysUtil.ShowAlert(MessageClass.strAppName, ResourceFile.NSF_FILE_ALREADY_ADDED, Choice.OK, IconType.Error);
                    }       
                }
                else
                    return;
                // Reached only when the dialog was confirmed, even if every file was a duplicate.
                m_objSourceView.btnRemove.Enabled = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "-> AddFiles : ", ex);
                m_objLogFile.Error("Stack trace :" + ex.StackTrace);                
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddNamesFile()
        {
            try
            {
                OpenFileDialog openNSFFileDialog = new OpenFileDialog();
                openNSFFileDialog.Multiselect = false;
                openNSFFileDialog.DefaultExt = ".nsf";
                openNSFFileDialog.Filter = ResourceFile.NSF_FILTER;                
                if (openNSFFileDialog.ShowDialog() == DialogResult.OK)
                {
                    MessageClass.bIsNamesFilePathAdded = true;
                    MessageClass.strNamesFilePath = openNSFFileDialog.FileName;
                }
                else
                {
                    MessageClass.bIsNamesFilePathAdded = false;
                    MessageClass.strNamesFilePath = "";
                }
            }
             catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "-> AddNamesFile : ", ex);
                m_objLogFile.Error("Stack trace :" + ex.StackTrace);                
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddFolder()
         {
            try
             {
               FolderBrowserDialog objFolderBrowserDialog = new FolderBrowserDialog();
               if (objFolderBrowserDialog.ShowDialog() == DialogResult.Cancel)
                         return;

                 if (string.IsNullOrEmpty(objFolderBrowserDialog.SelectedPath))
                         return;
                 string strSelectedFolder = objFolderBrowserDialog.SelectedPath;

                 string strRoot = Path.GetPathRoot(strSelectedFolder);
                 string[] files=null;
                 // A drive root is listed only at its top level. Any other folder is searched
                 // together with every readable subfolder.
                 if (strSelectedFolder == strRoot)
                 {
                      files = Directory.GetFiles(strSelectedFolder, "*.*", SearchOption.TopDirectoryOnly);
                 }
                 else
                 {
                      files = GetReadableFiles(strSelectedFolder);
                 }

                 foreach (String file in files)
                 {

                     // Files that fail the check are skipped without notice. Duplicates are
                     // skipped without the alert that AddFiles shows.
                     if (IsValidFile(file))
                     {
                         if (!selectedNSF.Contains(file))
                         {
                             m_objSourceView.NSFGridView.Rows.Add(file);
                             selectedNSF.Add(file, Path.GetFileNameWithoutExtension(file));                      
                         }
                     }
                 }
                 // Enabled whenever the dialog was confirmed, even if no file was added.
                 m_objSourceView.btnRemove.Enabled = true;
             }
             catch (Exception ex)
             {
                 NSFSourcePresenter.m_objLogFile.Error(CLASS_NAME + "->btnAddFolder()", ex);
             }

         }
        /// <summary>
        /// The files of the folder and of its subfolders, leaving out the subfolders that cannot be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] GetReadableFiles(string p_strFolder)
        {
            // A failure to list this folder's own files is not caught here. For the selected
            // folder it reaches the catch in AddFolder, and nothing is added.
            List<string> objFiles = new List<string>(Directory.GetFiles(p_strFolder));
            foreach (string strSubFolder in Directory.GetDirectories(p_strFolder))
            {
                try
                {
                    objFiles.AddRange(GetReadableFiles(strSubFolder));
                }
                catch (UnauthorizedAccessException ex)
                {
                    m_objLogFile.Error(CLASS_NAME + "->GetReadableFiles: " + strSubFolder, ex);
                }
            }
            return objFiles.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isValidEmlx(ref byte[] p_bytMailData, ref int p_iIndex)
        {
            if (p_iIndex - 2 < 0)
            {
                if ((p_bytMailData[p_iIndex] == 70 && p_bytMailData[p_iIndex + 1] == 114 && p_bytMailData[p_iIndex + 2] == 111 && p_bytMailData[p_iIndex + 3] == 109 && p_bytMailData[p_iIndex + 4] == 32) || //From
                    (p_bytMailData[p_iIndex] == 82 && p_bytMailData[p_iIndex + 1] == 101 && p_bytMailData[p_iIndex + 2] == 116 && p_bytMailData[p_iIndex + 3] == 117 && p_bytMailData[p_iIndex + 4] == 114 && p_bytMailData[p_iIndex + 5] == 110 && p_bytMailData[p_iIndex + 6] == 45) || //Return-
                    (p_bytMailData[p_iIndex + 4] == 70 && p_bytMailData[p_iIndex + 5] == 114 && p_bytMailData[p_iIndex + 6] == 111 && p_bytMailData[p_iIndex + 7] == 109 && p_bytMailData[p_iIndex + 8] == 58 && p_bytMailData[p_iIndex + 9] == 32) || //"****From: "
                    (p_bytMailData[p_iIndex + 7] == 70 && p_bytMailData[p_iIndex + 8] == 114 && p_bytMailData[p_iIndex + 9] == 111 && p_bytMailData[p_iIndex + 10] == 109 && p_bytMailData[p_iIndex + 11] == 58 && p_bytMailData[p_iIndex + 12] == 32) || //"*******From: "
                    (p_bytMailData[p_iIndex + 5] == 82 && p_bytMailData[p_iIndex + 6] == 101 && p_bytMailData[p_iIndex + 7] == 116 && p_bytMailData[p_iIndex + 8] == 117 && p_bytMailData[p_iIndex + 9] == 114 && p_bytMailData[p_iIndex + 10] == 110 && p_bytMailData[p_iIndex + 11] == 45) || //Extra char
                    (p_bytMailData[p_iIndex + 6] == 82 && p_bytMailData[p_iIndex + 7] == 101 && p_bytMailData[p_iIndex + 8] == 116 && p_bytMailData[p_iIndex + 9] == 117 && p_bytMailData[p_iIndex + 10] == 114 && p_bytMailData[p_iIndex + 11] == 110 && p_bytMailData[p_iIndex + 12] == 45))
                    //Extra char
                    return true;
                else return false;
            }
            else
            {
                if ((p_bytMailData[p_iIndex - 1] == 10 || p_bytMailData[p_iIndex - 1] == 13) &&
                    (p_bytMailData[p_iIndex] == 70 && p_bytMailData[p_iIndex + 1] == 114 && p_bytMailData[p_iIndex + 2] == 111 && p_bytMailData[p_iIndex + 3] == 109) &&  //From
                    p_bytMailData[p_iIndex + 4] == 32)                                                                 //Space
                    return true;
                else
                    return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsValidFile(String p_strSourceFile)
        {
            bool bIsMBOXFile = false;
            
            try
            {
                if (IsValidExtentionFile(p_strSourceFile))
                {
                    // Only the first 15 bytes are read. The stream can close before the check
                    // because the bytes are already in memory. Index 0 means the start-of-data
                    // rules of IsMBOXMarkerFound apply.
                    FileStream fsSourceFile = new FileStream(p_strSourceFile, FileMode.Open, FileAccess.Read);
                    BinaryReader brSourceFile = new BinaryReader(fsSourceFile);
                    byte[] bytMailData = brSourceFile.ReadBytes(15);
                    fsSourceFile.Close();
                    int index = 0;
                    bIsMBOXFile = IsMBOXMarkerFound(ref bytMailData, ref index);
                    fsSourceFile = null; 
                }
            }
            catch (Exception exp)
            {
            }
            // Any exception above leaves this false, for example an unreadable file or fewer bytes
            // than the patterns index.
            return bIsMBOXFile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsValidExtentionFile(String p_strSourceFile)
        {
            bool isValid = true;
            String extType = "";
            try
            {
                extType = Path.GetExtension(p_strSourceFile).ToLower();
                if (
                       string.Equals(extType, ".eml")
                    || string.Equals(extType, ".msg")
                    || string.Equals(extType, ".pdf")
                    || string.Equals(extType, ".rar")
                    || string.Equals(extType, ".exe")
                    || string.Equals(extType, ".pst")
                    )
                    isValid = false;
            }
            catch (Exception exp)
            {
            }
            return isValid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMBOXMarkerFound(ref byte[] p_bytMailData, ref int p_iIndex)
        {
            if (!(p_iIndex - 2 < 0))
            {
                if ((p_bytMailData[p_iIndex - 1] == 10 || p_bytMailData[p_iIndex - 1] == 13) &&
                    (p_bytMailData[p_iIndex] == 70 && p_bytMailData[p_iIndex + 1] == 114 && p_bytMailData[p_iIndex + 2] == 111 && p_bytMailData[p_iIndex + 3] == 109) &&  //From
                    p_bytMailData[p_iIndex + 4] == 32)                                                                 //Space
                    return true;
                else if (isValidEmlx(ref p_bytMailData, ref p_iIndex))
                {
                    return true;
                }
                else
                    return false;

            }
            else
            {
                if (p_bytMailData[p_iIndex] == 70 && p_bytMailData[p_iIndex + 1] == 114 && p_bytMailData[p_iIndex + 2] == 111 && p_bytMailData[p_iIndex + 3] == 109 &&  //From
                    p_bytMailData[p_iIndex + 4] == 32)                                                                 //Space
                    return true;
                else if (isValidEmlx(ref p_bytMailData, ref p_iIndex))
                    return true;
                else
                    return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RemoveFile() {
            try
            {
                ArrayList arrSelectedRowIndex = new ArrayList();
                DataGridViewSelectedRowCollection selectedRows = m_objSourceView.NSFGridView.SelectedRows;
                for (int iCount = 0; iCount < selectedRows.Count; iCount++)
                {
                    arrSelectedRowIndex.Add(selectedRows[iCount].Index);
                }
                // Rows are walked from the last index down so that removing a row never shifts the
                // index of a row still to be visited. The selected indexes are copied first
                // because SelectedRows changes as rows are removed.
                for (int iCount = m_objSourceView.NSFGridView.Rows.Count - 1; iCount >= 0; iCount--)
                {
                    DataGridViewRow ctrl = m_objSourceView.NSFGridView.Rows[iCount];
                    if (
                        arrSelectedRowIndex.Contains(iCount))
                    {
                        // Column 0 holds the full path that AddFiles and AddFolder used as the
                        // dictionary key. Removing a path that is not a key leaves the dictionary
                        // unchanged.
                        string filePath = ctrl.Cells[0].Value as String;
                        selectedNSF.Remove(filePath);
                        m_objSourceView.NSFGridView.Rows.RemoveAt(iCount);                        
                        m_objSourceView.NSFGridView.Refresh();                        
                    }
                }
                m_objSourceView.NSFGridView.Refresh();
                // The remove button is disabled only once the grid has no rows.
                if (m_objSourceView.NSFGridView.Rows.Count == 0)
                {
                    m_objSourceView.btnRemove.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "-> RemoveFile()", ex);
            }
        }

    }
}
