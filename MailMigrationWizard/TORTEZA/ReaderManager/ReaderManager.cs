using System;
using System.Reflection;
using log4net;

namespace TORTEZA.ReaderManager
{
    /// <summary>
    /// Creates the reader named in Reader.xml from the assembly that holds it.
    /// </summary>
    public class ReaderManager
    {
        private const string CLASS_NAME = "ReaderManager";
        private static ILog m_objLogFile = LogManager.GetLogger("ReaderManager");

        /// <summary>
        /// Loads p_strDllPath and creates p_strClassName with p_objParams; null when that fails.
        /// </summary>
        public object GetReader(string p_strDllPath, string p_strClassName, object[] p_objParams)
        {
            object objReader = null;
            try
            {
                Assembly objAssembly = Assembly.LoadFrom(p_strDllPath);
                // With throwOnError set, an unknown class name throws here instead of passing null
                // on. The constructor is chosen by the types in p_objParams; MBOXReader needs a
                // CreateParam and a string.
                objReader = Activator.CreateInstance(objAssembly.GetType(p_strClassName, true), p_objParams);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetReader: " + p_strClassName, ex);
            }
            // Null on any failure, so callers must check the result before casting it to IReader.
            return objReader;
        }
    }
}
