/*
 * Looks up localised strings by name and culture in the resource set embedded in this assembly
 * under SYSLocalLibrary.StringResource, and logs failures instead of throwing them.
 */
using System;
using System.Globalization;
using System.Resources;
using log4net;

namespace SYSLocalLibrary
{
    /// <summary>
    /// Serves the program's localised strings from its embedded string resource.
    /// </summary>
    internal class ClassResourceManager
    {
        private const string CLASS_NAME = "ClassResourceManager";
        private static ILog m_objLogFile = LogManager.GetLogger("ClassResourceManager");
        private ResourceManager m_objResourceManager = null;

        public ClassResourceManager()
        {
            try
            {
                m_objResourceManager = new ResourceManager("SYSLocalLibrary.StringResource", typeof(ClassResourceManager).Assembly);
            }
            catch (Exception ex)
            {
                // If creation fails the field stays null, and every later GetString call then
                // fails inside its own catch and returns "".
                m_objLogFile.Error(CLASS_NAME + "->ClassResourceManager: ", ex);
            }
        }

        /// <summary>
        /// Returns the string stored under p_strName for the culture p_strCulture (e.g. "en-US").
        /// </summary>
        public string GetString(string p_strName, string p_strCulture)
        {
            string strValue = "";
            try
            {
                // An unknown culture name makes CultureInfo throw, so "" is returned; a name found
                // neither in that culture nor in its fallback cultures gives null from
                // ResourceManager.
                strValue = m_objResourceManager.GetString(p_strName, new CultureInfo(p_strCulture));
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetString: " + p_strName, ex);
            }
            return strValue;
        }
    }
}
