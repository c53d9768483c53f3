/*
 * Loads an export writer from a plug-in DLL and relays its events. GetWriter looks up the writer's
 * factory class and DLL name in an encrypted XML catalog under the executing assembly's folder. It
 * then asks the TORTEZA WriterManager library to build the writer from that DLL with the caller's
 * parameters, and keeps the result in m_WriterObj. The writer's drive-full and failure events are
 * wired to private handlers that re-raise them through this class's own events, so subscribers
 * never touch the writer directly. Release hands the writer back and clears the field, and every
 * method logs and swallows its exceptions, so callers see false, null or empty strings instead.
 */
namespace MailMigrationWizard.Model
{
    using TORTEZA.MailExaminerCommon;
    using TORTEZA.Writer;
    using TORTEZA.WriterManager;
    using log4net;
    using MailMigrationWizard;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Xml;

    internal class MMWriterManager
    {
        /// <summary>
        /// Prefix for log messages, set in the instance constructor.
        /// </summary>
        private string CLASS_NAME;
        /// <summary>
        /// One logger shared by all instances, created once in the static constructor.
        /// </summary>
        public static ILog m_objLogFile;
        /// <summary>
        /// Holds the writer built by GetWriter; null before that, after Release, and whenever
        /// creation fails.
        /// </summary>
        public IWriter m_WriterObj;
        /// <summary>
        /// Backing handler list for eveExportFailure; it is null when nobody is subscribed, which
        /// is what the forwarding handler tests.
        /// </summary>
        private ExportFailure m_objExportFailure;
        private ExportDriveFull m_objExportDriveFull;

        /// <summary>
        /// Subscribing is a lock-free compare-and-swap loop: read the current list, build a
        /// combined list, and store it only if the field still holds the list that was read. If
        /// another thread changed it in between, the loop retries with the newer value, so
        /// concurrent subscriptions are not lost.
        /// </summary>
        public event ExportDriveFull eveExportDriveFull
        {
            add
            {
                ExportDriveFull objSeenHandlers;
                ExportDriveFull objCurrentHandlers = this.m_objExportDriveFull;
                do
                {
                    objSeenHandlers = objCurrentHandlers;
                    ExportDriveFull objNewHandlers = (ExportDriveFull) Delegate.Combine(objSeenHandlers, value);
                    // CompareExchange returns the field's previous value, and the swap took effect
                    // only when that equals the value the new list was built from.
                    objCurrentHandlers = Interlocked.CompareExchange<ExportDriveFull>(ref this.m_objExportDriveFull, objNewHandlers, objSeenHandlers);
                }
                while (objCurrentHandlers != objSeenHandlers);
            }
            remove
            {
                ExportDriveFull objSeenHandlers;
                ExportDriveFull objCurrentHandlers = this.m_objExportDriveFull;
                do
                {
                    objSeenHandlers = objCurrentHandlers;
                    // Delegate.Remove yields null once the last handler is gone, which returns the
                    // field to the unsubscribed state.
                    ExportDriveFull objNewHandlers = (ExportDriveFull) Delegate.Remove(objSeenHandlers, value);
                    objCurrentHandlers = Interlocked.CompareExchange<ExportDriveFull>(ref this.m_objExportDriveFull, objNewHandlers, objSeenHandlers);
                }
                while (objCurrentHandlers != objSeenHandlers);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop as eveExportDriveFull, applied to the failure handler list.
        /// </summary>
        public event ExportFailure eveExportFailure
        {
            add
            {
                ExportFailure objSeenHandlers;
                ExportFailure objCurrentHandlers = this.m_objExportFailure;
                do
                {
                    objSeenHandlers = objCurrentHandlers;
                    ExportFailure objNewHandlers = (ExportFailure) Delegate.Combine(objSeenHandlers, value);
                    objCurrentHandlers = Interlocked.CompareExchange<ExportFailure>(ref this.m_objExportFailure, objNewHandlers, objSeenHandlers);
                }
                while (objCurrentHandlers != objSeenHandlers);
            }
            remove
            {
                ExportFailure objSeenHandlers;
                ExportFailure objCurrentHandlers = this.m_objExportFailure;
                do
                {
                    objSeenHandlers = objCurrentHandlers;
                    ExportFailure objNewHandlers = (ExportFailure) Delegate.Remove(objSeenHandlers, value);
                    objCurrentHandlers = Interlocked.CompareExchange<ExportFailure>(ref this.m_objExportFailure, objNewHandlers, objSeenHandlers);
                }
                while (objCurrentHandlers != objSeenHandlers);
            }
        }

        static MMWriterManager()
        {
            m_objLogFile = LogManager.GetLogger("MMWriterManager");
        }

        public MMWriterManager()
        {
            this.CLASS_NAME = "MMWriterManager";
            this.m_WriterObj = null;
        }

        /// <summary>
        /// Looks up the catalog entry for the target type and version, loads the writer from the
        /// named DLL beside the executing assembly, and stores whatever CreateWriter returns, null
        /// included, in m_WriterObj. Returns true only when a writer was actually created.
        /// </summary>
        public bool GetWriter(object[] p_objParams, string p_TargetType,string p_Version)
        {
            string strMthdName = "GetWriter";
            string p_FactoryClassName = null;
            string p_DllName = null;
            string pDllPath = null;
            bool bRet = false;
            try
            {
                // When no entry matches, both outputs are empty strings; the lookup itself never
                // throws because it catches its own exceptions.
                this.GetClassNameFromWriterXMLFile(p_TargetType, out p_FactoryClassName, out p_DllName, p_Version);
                // For example, an assembly in folder F and a Dll attribute of "W.dll" give the
                // path F\W.dll.
                pDllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + p_DllName;
                this.m_WriterObj = this.CreateWriter(p_FactoryClassName, pDllPath, p_objParams);
                if (this.m_WriterObj != null)
                {
                    bRet = true;
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
            return bRet;
        }

        /// <summary>
        /// Building the object is delegated to WriterManager.GetWriter. The cast to IWriter throws
        /// if the returned object does not implement it, and that exception, like any other here,
        /// is logged and turns into a null result.
        /// </summary>
        private IWriter CreateWriter(string p_FactoryClass, string p_DllPath, object[] p_WriterParams)
        {
            string strMthdName = "CreateWriter";
            IWriter pWriter = null;
            TORTEZA.WriterManager.WriterManager writerManager = null;
            try
            {
                writerManager = new TORTEZA.WriterManager.WriterManager();
                pWriter = (IWriter)writerManager.GetWriter(p_DllPath, p_FactoryClass, p_WriterParams);
                if (pWriter != null)
                {
                    // Each handler is removed before it is added, so wiring the same writer object
                    // again still leaves it with only one subscription of each handler.
                    pWriter.OnExportDriveFull -= new TORTEZA.Writer.ExportDriveFull(this.f_objWriter_OnExportDriveFull);
                    pWriter.OnExportDriveFull += new TORTEZA.Writer.ExportDriveFull(this.f_objWriter_OnExportDriveFull);
                    pWriter.OnExportFailure -= new TORTEZA.Writer.ExportFailure(this.f_objWriter_OnExportFailure);
                    pWriter.OnExportFailure += new TORTEZA.Writer.ExportFailure(this.f_objWriter_OnExportFailure);
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
            return pWriter;
        }

        public void Resume()
        {
            string strMthdName = "Resume";
            try
            {
                if (this.m_WriterObj != null)
                {
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Calls the writer's own Release and then drops the reference, so a second call does
        /// nothing. If the writer's Release throws, the assignment is skipped and the field keeps
        /// the writer.
        /// </summary>
        public void Release()
        {
            string strMthdName = "Release";
            try
            {
                if (this.m_WriterObj != null)
                {
                    this.m_WriterObj.Release();
                    this.m_WriterObj = null;
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Relays a writer failure with its item info to this class's subscribers. An exception
        /// thrown by a subscriber is logged here and does not reach the writer.
        /// </summary>
        private void f_objWriter_OnExportFailure(ItemInfo p_objItemInfo)
        {
            string strMthdName = "f_objWriter_OnExportFailure";
            try
            {
                if (this.m_objExportFailure != null)
                {
                    this.m_objExportFailure(p_objItemInfo);
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Relays the writer's drive-full signal to this class's subscribers, logging any exception
        /// a subscriber throws.
        /// </summary>
        private void f_objWriter_OnExportDriveFull()
        {
            string strMthdName = "f_objWriter_OnExportDriveFull";
            try
            {
                if (this.m_objExportDriveFull != null)
                {
                    this.m_objExportDriveFull();
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->" + strMthdName + ": " + exception.Message);
                m_objLogFile.Error("Stack Trace : " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Name-only lookup: returns the ClassName and Dll attributes of the first catalog element
        /// whose Name equals p_WriterName, ignoring case. Elements missing the Name, Dll or
        /// ClassName attribute are skipped. Both outputs stay empty if the file is missing,
        /// decrypts to nothing, has no match, or fails to parse.
        /// </summary>
        public void GetClassNameFromWriterXMLFile(string p_WriterName, out string p_FactoryClassName, out string p_DllName)
        {
            p_FactoryClassName = string.Empty;
            p_DllName = string.Empty;
            FileProtection fileProtection = null;
            XmlDocument doc = null;
            try
            {
                // The catalog lives at <assembly folder>\XML\<WriterXmlFilePath>.
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + @"XML\" + MessageClass.WriterXmlFilePath;
                if (File.Exists(path))
                {
                    fileProtection = new FileProtection();
                    // The file on disk is encrypted, so it is decrypted to XML text before
                    // parsing, and an empty result skips parsing altogether.
                    string strXMLData = fileProtection.DecryptXMLFile(path);
                    if (!string.IsNullOrEmpty(strXMLData))
                    {
                        doc = new XmlDocument();
                        doc.LoadXml(strXMLData);
                        // GetElementsByTagName searches the whole document in document order, so
                        // when several entries share a name the earliest one wins.
                        XmlNodeList elementsByTagName = doc.GetElementsByTagName(MessageClass.WriterXMLTagName);
                        foreach (XmlNode objWriterXML in elementsByTagName)
                        {
                            // The name comparison lower-cases both sides, so a catalog Name of
                            // "Alpha" matches a request for "ALPHA".
                            if (((((objWriterXML != null) && (objWriterXML.Name.ToLower() == MessageClass.WriterXMLTagName.ToLower())) && ((objWriterXML.Attributes[RdrWriXMlAttributes.Name] != null) && (objWriterXML.Attributes[RdrWriXMlAttributes.Dll] != null))) && (null != objWriterXML.Attributes[RdrWriXMlAttributes.ClassName])) && (objWriterXML.Attributes[RdrWriXMlAttributes.Name].Value.ToLower() == p_WriterName.ToLower()))
                            {
                                p_FactoryClassName = objWriterXML.Attributes[RdrWriXMlAttributes.ClassName].Value;
                                p_DllName = objWriterXML.Attributes[RdrWriXMlAttributes.Dll].Value;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->GetClassNameFromWriterXMLFile: ", exception);
            }
        }

        /// <summary>
        /// Versioned lookup, which is the one GetWriter uses. A null or empty p_Version falls back
        /// to the same name-only match as the other overload. Otherwise an element must also carry
        /// a Version attribute equal to p_Version, ignoring case, and entries without one are
        /// skipped.
        /// </summary>
        public void GetClassNameFromWriterXMLFile(string p_WriterName, out string p_FactoryClassName, out string p_DllName,string p_Version)
        {
            p_FactoryClassName = string.Empty;
            p_DllName = string.Empty;
            FileProtection fileProtection = null;
            XmlDocument doc = null;
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + @"XML\" + MessageClass.WriterXmlFilePath;
                if (File.Exists(path))
                {
                    fileProtection = new FileProtection();
                    string strXMLData = fileProtection.DecryptXMLFile(path);
                    if (!string.IsNullOrEmpty(strXMLData))
                    {
                        doc = new XmlDocument();
                        doc.LoadXml(strXMLData);
                        XmlNodeList elementsByTagName = doc.GetElementsByTagName(MessageClass.WriterXMLTagName);
                        foreach (XmlNode objWriterXML in elementsByTagName)
                        {
                            if (((((objWriterXML != null) && (objWriterXML.Name.ToLower() == MessageClass.WriterXMLTagName.ToLower())) && ((objWriterXML.Attributes[RdrWriXMlAttributes.Name] != null) && (objWriterXML.Attributes[RdrWriXMlAttributes.Dll] != null))) && (null != objWriterXML.Attributes[RdrWriXMlAttributes.ClassName])))
                            {
                                //Check for version as well
                                if (!string.IsNullOrEmpty(p_Version))
                                {
                                    // For example, a request for name "alpha" and version "V2"
                                    // matches Name="Alpha" Version="v2", but not an Alpha entry
                                    // that has no Version attribute.
                                    if (objWriterXML.Attributes[RdrWriXMlAttributes.Name].Value.ToLower() == p_WriterName.ToLower() && objWriterXML.Attributes[RdrWriXMlAttributes.Version] != null && objWriterXML.Attributes[RdrWriXMlAttributes.Version].Value.ToLower() == p_Version.ToLower())
                                    {
                                        p_FactoryClassName = objWriterXML.Attributes[RdrWriXMlAttributes.ClassName].Value;
                                        p_DllName = objWriterXML.Attributes[RdrWriXMlAttributes.Dll].Value;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (objWriterXML.Attributes[RdrWriXMlAttributes.Name].Value.ToLower() == p_WriterName.ToLower())
                                    {
                                        p_FactoryClassName = objWriterXML.Attributes[RdrWriXMlAttributes.ClassName].Value;
                                        p_DllName = objWriterXML.Attributes[RdrWriXMlAttributes.Dll].Value;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                m_objLogFile.Error(this.CLASS_NAME + "->GetClassNameFromWriterXMLFile: ", exception);
            }
        }

        /// <summary>
        /// Signature of eveExportDriveFull; it carries no data.
        /// </summary>
        public delegate void ExportDriveFull();

        /// <summary>
        /// Signature of eveExportFailure; it carries the ItemInfo of the item the writer reported.
        /// </summary>
        public delegate void ExportFailure(ItemInfo p_objItemInfo);
    }
}
