using System;
using System.Reflection;
using log4net;

namespace TORTEZA.WriterManager
{
    /// <summary>
    /// Creates the writer named in Writer.xml from the assembly that holds it.
    /// </summary>
    public class WriterManager
    {
        private const string CLASS_NAME = "WriterManager";
        private static ILog m_objLogFile = LogManager.GetLogger("WriterManager");

        /// <summary>
        /// Loads p_strDllPath and creates p_strClassName with p_objParams; null when that fails.
        /// </summary>
        public object GetWriter(string p_strDllPath, string p_strClassName, object[] p_objParams)
        {
            // Null is returned on any failure, so callers must check before casting.
            object objWriter = null;
            try
            {
                Assembly objAssembly = Assembly.LoadFrom(p_strDllPath);
                // throwOnError makes a missing class throw and be logged. Otherwise a null type
                // would reach CreateInstance. The constructor is chosen by the types of
                // p_objParams.
                objWriter = Activator.CreateInstance(objAssembly.GetType(p_strClassName, true), p_objParams);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetWriter: " + p_strClassName, ex);
            }
            return objWriter;
        }
    }
}
