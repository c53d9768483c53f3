// Stand-in for the Active Directory lookups: answers from ADDirectory.csv beside the program
// (one line per account: SamAccountName,SMTP address,Exchange server).
using System;
using System.IO;
using System.Reflection;
using log4net;

namespace TORTEZA.ADExchangeManager
{
    public class ADOperations
    {
        private const string CLASS_NAME = "ADOperations";
        private static ILog m_objLogFile = LogManager.GetLogger("ADOperations");

        public string getExchServerName(string p_strSamAccountName)
        {
            return FindColumn(p_strSamAccountName, 2);
        }

        public string getUserSMTPAddress(string p_strSamAccountName)
        {
            return FindColumn(p_strSamAccountName, 1);
        }

        private string FindColumn(string p_strSamAccountName, int p_iColumn)
        {
            try
            {
                string strPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ADDirectory.csv");
                foreach (string strLine in File.ReadAllLines(strPath))
                {
                    string[] strArrFields = strLine.Split(',');
                    if (strArrFields.Length > p_iColumn && string.Equals(strArrFields[0].Trim(), p_strSamAccountName, StringComparison.OrdinalIgnoreCase))
                        return strArrFields[p_iColumn].Trim();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->FindColumn: ", ex);
            }
            return "";
        }
    }
}
