/*
 * Groups the wizard's string lookups with plain data holders. ResourceFile turns each message key
 * into a read-only property that asks the shared ResourceStrManager for that key with the fixed
 * culture en-US, so the manager must be assigned before any property is read. The small static
 * classes hold XML attribute names and reader and writer identifiers as reassignable strings.
 * ExportInfo and FilterOptions are plain field containers that carry one export's destination,
 * writer choice and item filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SYSLocalLibrary;
using System.Resources;


namespace MailMigrationWizard
{
    #region Resource String File

    /// <summary>
    /// Every read repeats the lookup with no caching, so a replaced manager or changed resource
    /// takes effect on the next access.
    /// </summary>
    internal static class ResourceFile
    {
        /// <summary>
        /// Starts null; each property below calls GetString through it, so it must be assigned
        /// before the first property is read.
        /// </summary>
        internal static ClassResourceManager ResourceStrManager = null;

        #region Common Strings

        /// <summary>
        /// The key passed is the property name spelled out as text, so the resource must hold an
        /// entry under exactly that spelling.
        /// </summary>
        internal static string COMPANY_NAME
        {
            get
            {
                return ResourceStrManager.GetString("COMPANY_NAME", "en-US");
            }
        }

        /// <summary>
        /// Resource-backed counterpart of MessageClass.strAppTitle; the two come from different
        /// places and can hold different text.
        /// </summary>
        internal static string APP_TITLE
        {
            get
            {
                return ResourceStrManager.GetString("APP_TITLE", "en-US");
            }
        }

        internal static string APP_VERSION
        {
            get
            {
                return ResourceStrManager.GetString("APP_VERSION", "en-US");
            }
        }

        internal static string NSF_FILTER
        {
            get
            {
                return ResourceStrManager.GetString("NSF_FILTER", "en-US");
            }
        }

        internal static string NSF_FILE_ALREADY_ADDED
        {
            get
            {
                return ResourceStrManager.GetString("NSF_FILE_ALREADY_ADDED", "en-US");
            }
        }

        /// <summary>
        /// These properties have no setters, so the text can change only through the resource the
        /// manager reads.
        /// </summary>
        internal static string ENTER_DOMINO_SERVR_IP
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_DOMINO_SERVR_IP", "en-US");
            }
        }

        internal static string ENTER_PASSWORD
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_PASSWORD", "en-US");
            }
        }

        internal static string ENTER_SEARCHING_TEXT
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_SEARCHING_TEXT", "en-US");
            }
        }

        internal static string SELECT_NSF_FILE
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_NSF_FILE", "en-US");
            }
        }

        internal static string LOTUS_NOTES_INVALID_CREDENTIALS
        {
            get
            {
                return ResourceStrManager.GetString("LOTUS_NOTES_INVALID_CREDENTIALS", "en-US");
            }
        }

        internal static string SELECT_DOMINO_MAILBOX
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_DOMINO_MAILBOX", "en-US");
            }
        }

        internal static string INVALID_EMAIL_FILTER
        {
            get
            {
                return ResourceStrManager.GetString("INVALID_EMAIL_FILTER", "en-US");
            }
        }

        internal static string INVALID_CALENDAR_FILTER
        {
            get
            {
                return ResourceStrManager.GetString("INVALID_CALENDAR_FILTER", "en-US");
            }
        }

        internal static string INVALID_TASK_FILTER
        {
            get
            {
                return ResourceStrManager.GetString("INVALID_TASK_FILTER", "en-US");
            }
        }

        internal static string INVALID_JOURNAL_FILTER
        {
            get
            {
                return ResourceStrManager.GetString("INVALID_JOURNAL_FILTER", "en-US");
            }
        }

        internal static string SELECT_ATLEAST_ONE_DUPLICATE_CONTACT
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_ATLEAST_ONE_DUPLICATE_CONTACT", "en-US");
            }
        }

        internal static string INVALID_ADVANCE_SETTINGS
        {
            get
            {
                return ResourceStrManager.GetString("INVALID_ADVANCE_SETTINGS", "en-US");
            }
        }

        internal static string EXCH_ADMIN_CREDENTIAL_NOT_SUBMIT
        {
            get
            {
                return ResourceStrManager.GetString("EXCH_ADMIN_CREDENTIAL_NOT_SUBMIT", "en-US");
            }
        }

        internal static string ENTER_EXCHMAILBOX_TO_NSF
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_EXCHMAILBOX_TO_NSF", "en-US");
            }
        }

        internal static string ENTER_OFFICE365_CRED_TO_NSF
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_OFFICE365_CRED_TO_NSF", "en-US");
            }
        }

        internal static string ENTER_OFFICE365_USERID_TO_NSF
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_OFFICE365_USERID_TO_NSF", "en-US");
            }
        }

        internal static string SELECT_VALID_DESTINATION_PATH
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_VALID_DESTINATION_PATH", "en-US");
            }
        }

        internal static string ENTER_SPLIT_VALUE
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_SPLIT_VALUE", "en-US");
            }
        }

        internal static string SELECT_ATLEAST_ONE_OPTION
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_ATLEAST_ONE_OPTION", "en-US");
            }
        }

        internal static string DESTINATION_HAVING_LOW_DISK_SPACE
        {
            get
            {
                return ResourceStrManager.GetString("DESTINATION_HAVING_LOW_DISK_SPACE", "en-US");
            }
        }

        internal static string DEMO_VERSION_LIMITATION
        {
            get
            {
                return ResourceStrManager.GetString("DEMO_VERSION_LIMITATION", "en-US");
            }
        }

        internal static string APP_NAME
        {
            get
            {
                return ResourceStrManager.GetString("APP_NAME", "en-US");
            }
        }

        internal static string MIGRATION_COMPLETED_SUCCESSFULLY
        {
            get
            {
                return ResourceStrManager.GetString("MIGRATION_COMPLETED_SUCCESSFULLY", "en-US");
            }
        }

        internal static string EXPORT_MORE_NSF_FILES
        {
            get
            {
                return ResourceStrManager.GetString("EXPORT_MORE_NSF_FILES", "en-US");
            }
        }

        internal static string UNABLE_TO_EXPORT_NSF_FILES
        {
            get
            {
                return ResourceStrManager.GetString("UNABLE_TO_EXPORT_NSF_FILES", "en-US");
            }
        }

        internal static string SELECT_SMTP_FORMAT
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_SMTP_FORMAT", "en-US");
            }
        }

        internal static string ENTER_DOMAIN_NAME
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_DOMAIN_NAME", "en-US");
            }
        }

        internal static string ENTER_VALID_DOMAIN_NAME
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_VALID_DOMAIN_NAME", "en-US");
            }
        }

        internal static string SELECT_VALID_CSV_FILE
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_VALID_CSV_FILE", "en-US");
            }
        }

        internal static string SELECT_FOLDER_FOR_MAPPING
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_FOLDER_FOR_MAPPING", "en-US");
            }
        }

        internal static string ENTER_MAPPED_FOLDER
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_MAPPED_FOLDER", "en-US");
            }
        }

        /// <summary>
        /// Unlike the messages around it, this entry names a folder. Because the culture is fixed
        /// at en-US, the name does not vary with the user's locale.
        /// </summary>
        internal static string TEMP_FOLDER_NAME
        {
            get
            {
                return ResourceStrManager.GetString("TEMP_FOLDER_NAME", "en-US");
            }
        }

        internal static string NAMES_FILE_NOT_ADDED
        {
            get
            {
                return ResourceStrManager.GetString("NAMES_FILE_NOT_ADDED", "en-US");
            }
        }

        internal static string ENTER_INCLUDE_FOLDER_LIST
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_INCLUDE_FOLDER_LIST", "en-US");
            }
        }

        internal static string CHECK_ADMIN_CREDENTIALS_AND_IP_ADD
        {
            get
            {
                return ResourceStrManager.GetString("CHECK_ADMIN_CREDENTIALS_AND_IP_ADD", "en-US");
            }
        }

        internal static string SELECT_EXCHANGE_VERSION
        {
            get
            {
                return ResourceStrManager.GetString("SELECT_EXCHANGE_VERSION", "en-US");
            }
        }

        internal static string ENTER_OFFICE365_ADMINID_PASS
        {
            get
            {
                return ResourceStrManager.GetString("ENTER_OFFICE365_ADMINID_PASS", "en-US");
            }
        }

        internal static string REPORT_SAVED_SUCCESSFULLY
        {
            get
            {
                return ResourceStrManager.GetString("REPORT_SAVED_SUCCESSFULLY", "en-US");
            }
        }

        internal static string STOP_EXPORTING_PROCESS
        {
            get
            {
                return ResourceStrManager.GetString("STOP_EXPORTING_PROCESS", "en-US");
            }
        }
        #endregion Common Strings
    }
    #endregion Resource String File
    #region RdrWriXMlAttributes
    /// <summary>
    /// Attribute names kept as static strings that are not readonly, so any code can reassign them
    /// at run time, and every later reader sees the new value.
    /// </summary>
    internal static class RdrWriXMlAttributes
    {
        internal static string Name = "Name";
        internal static string Extensions = "Extensions";
        internal static string Dll = "Dll";
        internal static string ClassName = "ClassName";
        internal static string Version = "Version";
        internal static string Visibility = "Visibility";
        internal static string Description = "Description";
    }

    #endregion RdrWriXMlAttributes
    #region WriterNames
    /// <summary>
    /// Values differ from the field names; for example, EXCHANGEWriter holds "EXCHANGE" and
    /// Office365Writer holds "Office365". Default string equality against these is case-sensitive.
    /// </summary>
    public static class WriterNames
    {
        public static string PSTWriter = "PST";
        public static string EXCHANGEWriter = "EXCHANGE";
        public static string Office365Writer = "Office365";
        public static string MBOXWriter = "MBOX";
    }

    #endregion WriterNames

    #region ReaderNames
    public static class ReaderNames
    {
        /// <summary>
        /// A separate value from MessageClass.ReaderName, which holds "NSF"; changing one does not
        /// affect the other.
        /// </summary>
        public static string NSFReader = "Eudora Database";
    }

    #endregion ReaderNames

    #region ExportInfo

    /// <summary>
    /// All fields start at their defaults: null references, false flags and ExpAs at the zero value
    /// of ExportAS. Nothing in this class requires any of them to be set.
    /// </summary>
    public class ExportInfo
    {
        public string DestFilePath;
        public string DestFileNameWithOutExt;
        public string DestFolderPath;
        public string ShortFolderPath;
        public string WriterName;
        public ExportAS ExpAs;
        public bool SkipSystemFolder;
        public FilterOptions ExportFilterOptions;
        public string SamAccountName;
        /// <summary>
        /// Null until assigned; no table is created here.
        /// </summary>
        public DataTable DTExchangeMboxReaderIDMap;
        public bool IsReScanExport;

        public string DominoServerName;
        public string DominoClientPassword;
    }

    #endregion ExportInfo

    #region FilterOptions
    /// <summary>
    /// Serializable, so binary serialization copies every field, including the dictionaries and the
    /// ArrayList, whose contents must then be serializable too.
    /// </summary>
    [Serializable]
    public class FilterOptions
    {
        /// <summary>
        /// One switch per kind of item.
        /// </summary>
        public bool MailSelected;
        public bool ContactSelected;
        public bool CalendarSelected;
        public bool TaskSelected;
        public bool JournalSelected;

        /// <summary>
        /// Each item type has a flag and a From/To pair. DateTime fields default to
        /// DateTime.MinValue, so a filter that is turned on without its dates set runs from
        /// MinValue to MinValue.
        /// </summary>
        public bool EmailDateFilter;
        public DateTime EmailFrom;
        public DateTime EmailTo;
        public bool CalendarDateFilter;
        public DateTime CalFrom;
        public DateTime CalTo;
        public bool TaskDateFilter;
        public DateTime TaskFrom;
        public DateTime TaskTo;
        public bool JournalDateFilter;
        public DateTime JournalFrom;
        public DateTime JournalTo;

        public bool ISAdvSettings;
        public bool AdvanceSettingSelected;
        public bool HTMLFormatting;
        public bool RemoveEncryption;
        public bool AllDocs;
        public bool DockLinks;
        public bool InetHeader;
        public bool SetSMTP;
        public string SMTPFormat;
        public string DomainName;
        public bool AddCSV;
        public string CSVFilePath;
        /// <summary>
        /// Both keys and values are strings; Dictionary.Add throws on a duplicate key, and a null
        /// key is rejected.
        /// </summary>
        public Dictionary<string, string> CSVDictionary;
        public bool FolderMapping;
        public bool IsExcludDupContacts;
        public Dictionary<string, string> objMapFoldDictionary;
        public ArrayList DupContactFields;
        /// <summary>
        /// Split settings start with Splitlimit at 0 and SplitType at null; this class fixes no
        /// unit for the limit.
        /// </summary>
        public bool ISSplitPST;
        public string SplitType;
        public int Splitlimit;
        public bool IsSearchInSubDomain;
        public bool bIsIncludeFold;
        public List<string> IncludeFolderList;

        /// <summary>
        /// Only CSVDictionary is allocated, so callers can add to it at once. objMapFoldDictionary,
        /// DupContactFields and IncludeFolderList stay null and must be created or null-checked
        /// before use.
        /// </summary>
        public FilterOptions()
        {
            CSVDictionary = new Dictionary<string, string>();
            objMapFoldDictionary = null;
            DupContactFields = null;
            IncludeFolderList = null;
        }
    }
    #endregion FilterOptions
}
