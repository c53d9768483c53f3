using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.MailExaminerCommon
{
    public enum Mode
    {
        SCAN,
        EXPORT
    }

    public enum ScanType
    {
        STANDARD_SCAN
    }

    /// <summary>
    /// What a reader is created with: the mailbox file and the folder for its temporary files.
    /// </summary>
    public class CreateParam
    {
        /// <summary>
        /// The mailbox file a reader opens.
        /// </summary>
        public string m_strSourcePath;
        /// <summary>
        /// The folder where MBOXReader writes one temporary .eml file per raised message. It must
        /// exist before scanning.
        /// </summary>
        public string m_strDestinationPath;
        public bool m_IsDemoVersion;
    }

    /// <summary>
    /// How a reader scans.
    /// </summary>
    public class ScanParams
    {
        public Mode m_objMode;
        public ScanType m_objScanType;
        public GetParams m_objGetParams;
    }

    public class GetParams
    {
        public AttachFilterOptions AttachFilter;
        public FilterOption ObjectFilter;
        public bool m_IsNamesFileAdded;
        public string m_NamesFilePath;
    }

    public class AttachFilterOptions
    {
        public bool ExcludeAll;
    }

    /// <summary>
    /// The item types selected for export.
    /// </summary>
    public class CheckItemType
    {
        /// <summary>
        /// MBOXReader only looks at bCkhMail. If it is false, the whole mbox is skipped.
        /// </summary>
        public bool bCkhMail;
        public bool bCkhContact;
        public bool bCkhCalendar;
        public bool bCkhTask;
        public bool bCkhJournal;
    }

    /// <summary>
    /// The user's filter options as the reader applies them.
    /// </summary>
    public class FilterOption
    {
        /// <summary>
        /// When null, MBOXReader treats every item type as selected.
        /// </summary>
        public CheckItemType ObjChkItemType;

        /// <summary>
        /// When set, a mail passes only if its local date falls between From and To. Both ends are
        /// included and times of day are ignored.
        /// </summary>
        public bool bIsEmailFilter;
        public DateTime ObjDateMailFrom;
        public DateTime ObjDateMailTo;
        public bool bIsCalFilter;
        public DateTime ObjDateCalFrom;
        public DateTime ObjDateCalTo;
        public bool bIsTaskFilter;
        public DateTime ObjDateTaskFrom;
        public DateTime ObjDateTaskTo;
        public bool bIsJournalFilter;
        public DateTime ObjJournalFrom;
        public DateTime ObjJournalTo;

        public bool bAllDocument;
        public bool bInternetHeader;
        public bool bIsEncryption;
        public bool bIsHTML;
        public bool bIsDockLink;
        public bool bIsExcludeDupContacts;
        public ArrayList DupContactFields;
        public bool bIsSetSMTP;
        public string SMTPFormat;
        public string DomainName;
        public bool bIsAddCSV;
        public string CSVFilePath;
        public Dictionary<string, string> CSVDictionary;
        public bool bIsFolderMapping;
        /// <summary>
        /// MBOXReader looks up the mbox file name without its extension here, using the
        /// dictionary's own key comparer.
        /// </summary>
        public Dictionary<string, string> objMapFoldDictionary;
        public bool bIsIncludeFolder;
        /// <summary>
        /// Names are matched case-insensitively against the mbox file name without its extension.
        /// </summary>
        public List<string> IncludeFoldList;
    }

    /// <summary>
    /// Raised by a reader when it has read the whole of a folder.
    /// </summary>
    public class ClsFolderCompletion
    {
        /// <summary>
        /// The same FolderID object that was raised with the folder, so a listener can match the
        /// two by reference.
        /// </summary>
        public object m_objFolderID;
        /// <summary>
        /// Counts messages that passed the filter, including any whose .eml file could not be
        /// written.
        /// </summary>
        public uint m_uiFolderItemsCnt;
    }
}
