using TORTEZA.MailExaminerCommon;

namespace TORTEZA.Reader
{
    /// <summary>
    /// The payload is typed as object. MBOXReader passes a Mail, a Folder and a ClsFolderCompletion
    /// to these delegates.
    /// </summary>
    public delegate void ItemFound(object p_objItem);

    public delegate void UpdatePercentage(int p_iPercentage);

    public delegate void FolderFound(object p_objFolder);

    public delegate void FolderCompletion(object p_objFolderCompletion);

    /// <summary>
    /// A reader for one kind of mailbox: it raises the folders and items it finds.
    /// </summary>
    public interface IReader
    {
        event ItemFound OnItemFound;
        event UpdatePercentage OnUpdatePercentage;
        event FolderFound OnFolderFound;
        event FolderCompletion OnFolderCompletion;

        /// <summary>
        /// Runs on the calling thread and raises the events from it, so handlers that touch the UI
        /// must marshal their calls.
        /// </summary>
        void StartScan(ScanParams p_objScanParams);
        void StopReader();
        void ResumeReader();
        void Release();
        /// <summary>
        /// Reports the last failure the reader recorded. A code of 0 means none was recorded.
        /// </summary>
        void GetLastErrorCode(out string p_strErrorCondition, out int p_iErrorCode);
    }
}
