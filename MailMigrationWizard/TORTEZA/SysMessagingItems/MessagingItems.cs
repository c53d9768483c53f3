namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// Identifies a folder of a mailbox.
    /// </summary>
    public class FolderID
    {
        public string m_strFolderID;
    }

    /// <summary>
    /// A folder found by a reader; m_folderPath is its path in the mailbox.
    /// </summary>
    public class Folder
    {
        public FolderID m_objFolderID;
        /// <summary>
        /// Writers use this path as the target folder. Exchange creates it, the PST writer files
        /// items under it, and failure reports carry it.
        /// </summary>
        public string m_folderPath;
    }

    /// <summary>
    /// Identifies an item and the folder that holds it.
    /// </summary>
    public class ItemID
    {
        public FolderID m_objFolderID;
    }

    /// <summary>
    /// Base of every item a reader raises.
    /// </summary>
    public class GenericMessageItem
    {
        public long Size;
    }

    /// <summary>
    /// Writers read every item as Mail. Any other item type reaches them as null, so it ends in
    /// their failure path and is reported with an empty subject.
    /// </summary>
    public class Mail : GenericMessageItem
    {
        public ItemID m_objMailID;
        public string m_strSubject;
        /// <summary>
        /// Every writer reads the item's bytes from this file.
        /// </summary>
        public string m_strEMLFilePath;
    }

    public class ContactItem : GenericMessageItem
    {
        public ItemID Contact_ID;
    }

    public class AppointmentItem : GenericMessageItem
    {
        public ItemID Appointment_ID;
        public string ICSPath;
    }

    public class TaskItem : GenericMessageItem
    {
        public ItemID Task_ID;
    }

    public class JournalItem : GenericMessageItem
    {
        public ItemID Journal_ID;
    }

    public class DistListItem : GenericMessageItem
    {
        public ItemID DistList_ID;
    }
}
