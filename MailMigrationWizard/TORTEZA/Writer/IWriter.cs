using TORTEZA.SysMessagingItems;

namespace TORTEZA.Writer
{
    public delegate void ExportDriveFull();

    /// <summary>
    /// Receives the folder path and subject of the failed item. The subject is empty when the item
    /// is not a Mail.
    /// </summary>
    public delegate void ExportFailure(ItemInfo p_objItemInfo);

    /// <summary>
    /// A writer for one target: it takes the folders and items a reader raises.
    /// </summary>
    public interface IWriter
    {
        event ExportDriveFull OnExportDriveFull;
        event ExportFailure OnExportFailure;

        bool AddFolder(Folder p_objFolder);
        /// <summary>
        /// Returns false when the item is not written. Writers also raise OnExportFailure, or
        /// OnExportDriveFull when the drive is full.
        /// </summary>
        bool AddItem(Folder p_objFolder, CreateParams p_objParams);
        void Release();
    }

    /// <summary>
    /// The item handed to IWriter.AddItem.
    /// </summary>
    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem;
    }

    /// <summary>
    /// Names an item that could not be written.
    /// </summary>
    public class ItemInfo
    {
        public string FolderPath;
        public string Subject;
    }
}
