/*
 * Loads a mailbox reader by name at run time and relays its progress to the rest of the wizard.
 * IntializeReader looks up the reader's factory class and DLL in the encrypted reader XML, creates
 * the reader from the DLL beside this assembly, and subscribes to its four events, which the
 * private handlers pass on through this class's own events. StartScan, StopReader, ResumeReader,
 * ReleaseReader and GetLastErrorCode call through to that one reader and do nothing while none is
 * loaded, so IntializeReader has to succeed first. Each public method logs exceptions to the
 * shared log instead of throwing them.
 */
namespace MailMigrationWizard.Model
{
    using TORTEZA.MailExaminerCommon;
    using TORTEZA.Reader;
    using log4net;
    using MailMigrationWizard;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    internal class MMReaderManager
    {
        private string CLASS_NAME;
        /// <summary>
        /// Static, so all instances write to the one logger created in the static constructor.
        /// </summary>
        public static ILog m_objLogFile;
        /// <summary>
        /// Null until IntializeReader succeeds and null again after ReleaseReader; every
        /// call-through method checks it before using it.
        /// </summary>
        public IReader m_ReaderObj;

        /// <summary>
        /// These events use the nested delegates declared at the end of this class, not the
        /// reader's delegates of the same names; the private handlers bridge the two.
        /// </summary>
        public event ItemFound eveItemFound;
        public event UpdatePercentage eveUpdatePercentage;
        public event FolderFound eveFolderFound;
        public event FolderCompletion eveFolderCompletion;

        static MMReaderManager()
        {
            m_objLogFile = LogManager.GetLogger("MMReaderManager");
        }

        public MMReaderManager()
        {
            this.CLASS_NAME = "MMReaderManager";
            this.m_ReaderObj = null;
        }

        public bool IntializeReader(object[] p_objParams)
        {
            string strMthdName = "IntializeReader";
            string p_FactoryClassName = null;
            string p_DllName = null;
            bool bRet = false;
            try
            {
                // When the file is missing, cannot be decrypted or has no matching entry, both out
                // values stay empty and the reader below cannot be created.
                this.GetClassNameFromReaderXMLFile(MessageClass.ReaderName, out p_FactoryClassName, out p_DllName);
                // The DLL name is joined to the folder of the running assembly with a backslash,
                // so the DLL has to sit beside this assembly.
                string pDllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + p_DllName;
                // GetReader returns null when loading or construction fails, and p_objParams go to
                // the reader's constructor; an object that does not implement IReader makes the
                // cast throw, and the catch below logs it.
                this.m_ReaderObj = (IReader)new TORTEZA.ReaderManager.ReaderManager().GetReader(pDllPath, p_FactoryClassName, p_objParams);
                if (this.m_ReaderObj != null)
                {
                    // The namespace-qualified delegate types are needed because the nested
                    // delegates of the same names hide the reader's ones inside this class;
                    // subscribing here, before any StartScan, is what lets the reader's events
                    // reach this class's listeners.
                    this.m_ReaderObj.OnItemFound += new TORTEZA.Reader.ItemFound(this.f_objReader_OnItemFound);
                    this.m_ReaderObj.OnUpdatePercentage += new TORTEZA.Reader.UpdatePercentage(this.f_objReader_OnUpdatePercentage);
                    this.m_ReaderObj.OnFolderFound += new TORTEZA.Reader.FolderFound(this.f_objReader_OnFolderFound);
                    this.m_ReaderObj.OnFolderCompletion += new TORTEZA.Reader.FolderCompletion(this.f_objReader_OnFolderCompletion);
                    bRet = true;
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
            // False when no reader was created or any step threw, in which case the call-through
            // methods below do nothing.
            return bRet;
        }

        public void StartScan(ScanParams p_objScanParams)
        {
            string strMthdName = "StartScan";
            try
            {
                if (this.m_ReaderObj != null)
                {
                    // Events raised during the scan arrive through the private handlers below; a
                    // reader that catches its own errors reports them only through
                    // GetLastErrorCode.
                    this.m_ReaderObj.StartScan(p_objScanParams);
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        public void StopReader()
        {
            string strMthdName = "StopReader";
            try
            {
                if (this.m_ReaderObj != null)
                {
                    // Only forwards the request; the reader decides when its scan actually halts.
                    this.m_ReaderObj.StopReader();
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        public void ResumeReader()
        {
            string strMthdName = "ResumeReader";
            try
            {
                if (this.m_ReaderObj != null)
                {
                    this.m_ReaderObj.ResumeReader();
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        public void ReleaseReader()
        {
            string strMthdName = "ReleaseReader";
            try
            {
                if (this.m_ReaderObj != null)
                {
                    // Clearing the field after Release makes later calls no-ops and lets
                    // IntializeReader load a fresh reader; if Release throws, the field keeps the
                    // old reader.
                    this.m_ReaderObj.Release();
                    this.m_ReaderObj = null;
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        public void GetLastErrorCode(out string p_strErrorCondition, out int p_iErrorCode)
        {
            // These defaults are returned when no reader is loaded or the call throws: an empty
            // condition and code 0.
            p_strErrorCondition = "";
            p_iErrorCode = 0;
            try
            {
                if (this.m_ReaderObj != null)
                {
                    this.m_ReaderObj.GetLastErrorCode(out p_strErrorCondition, out p_iErrorCode);
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->GetLastErrorCode: " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        private void f_objReader_OnItemFound(object p_objItem)
        {
            // Each handler checks for subscribers first because raising an event with none
            // attached would throw a NullReferenceException.
            if (this.eveItemFound != null)
            {
                this.eveItemFound(p_objItem);
            }
        }

        private void f_objReader_OnUpdatePercentage(int p_iPercentage)
        {
            if (this.eveUpdatePercentage != null)
            {
                this.eveUpdatePercentage(p_iPercentage);
            }
        }

        private void f_objReader_OnFolderFound(object p_objFolder)
        {
            if (this.eveFolderFound != null)
            {
                this.eveFolderFound(p_objFolder);
            }
        }

        private void f_objReader_OnFolderCompletion(object p_objFolderCompletion)
        {
            if (this.eveFolderCompletion != null)
            {
                this.eveFolderCompletion(p_objFolderCompletion);
            }
        }

        public void GetClassNameFromReaderXMLFile(string p_ReaderName, out string p_FactoryClassName, out string p_DllName)
        {
            p_FactoryClassName = string.Empty;
            p_DllName = string.Empty;
            try
            {
                // The XML sits in an XML subfolder beside the running assembly, under the name in
                // MessageClass.ReaderXmlFilePath.
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + @"XML\" + MessageClass.ReaderXmlFilePath;
                if (File.Exists(path))
                {
                    // DecryptXMLFile returns an empty string on any failure, and that skips the
                    // parsing below.
                    string strXMLData = new FileProtection().DecryptXMLFile(path);
                    if (!string.IsNullOrEmpty(strXMLData))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(strXMLData);
                        foreach (XmlNode objReaderXML in doc.GetElementsByTagName(MessageClass.ReaderXMLTagName))
                        {
                            // An entry counts only when it has all three attributes; names are
                            // compared after lower-casing both sides, so "NSF" matches "nsf".
                            if ((objReaderXML.Attributes[RdrWriXMlAttributes.Name] != null) && (objReaderXML.Attributes[RdrWriXMlAttributes.Dll] != null) && (objReaderXML.Attributes[RdrWriXMlAttributes.ClassName] != null) && (objReaderXML.Attributes[RdrWriXMlAttributes.Name].Value.ToLower() == p_ReaderName.ToLower()))
                            {
                                p_FactoryClassName = objReaderXML.Attributes[RdrWriXMlAttributes.ClassName].Value;
                                p_DllName = objReaderXML.Attributes[RdrWriXMlAttributes.Dll].Value;
                                // The first matching entry wins and any later entry with the same
                                // name is ignored.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors such as malformed XML are logged and both out values stay empty.
                m_objLogFile.Error(this.CLASS_NAME + "->GetClassNameFromReaderXMLFile: ", exception);
            }
        }

        /// <summary>
        /// These nested delegates type this class's events and mirror the reader's four delegates
        /// one for one.
        /// </summary>
        public delegate void ItemFound(object p_obj);

        public delegate void UpdatePercentage(int p_iPercentage);

        public delegate void FolderFound(object p_obj);

        public delegate void FolderCompletion(object p_obj);
    }
}
