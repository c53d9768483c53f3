/*
 * Holds application-wide settings as static fields and three ways of finding out about the
 * installed Outlook. GetOutlookVersion scans a fixed list of Office registry keys and reports the
 * highest version found. CheckOutlookIs64Bit reads the processor identifier first; on a 64-bit
 * machine it then calls GetOutlookVersion and reads that version's Bitness value. IsOutlook64Bit
 * instead runs a helper executable from the application folder and parses its output. Every one of
 * the three catches all exceptions, logs them through the shared log4net logger and returns its
 * fallback result instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Win32;
using log4net;

namespace MailMigrationWizard
{
    /// <summary>
    /// Static members have one copy per process, so a change to any public field below is seen by
    /// every caller.
    /// </summary>
    public static class MessageClass
    {
        #region Variables

        /// <summary>
        /// Named logger shared by every method here; each catch block writes to it, so failures
        /// show only in the log, not as exceptions.
        /// </summary>
        public static ILog m_objLogFile = LogManager.GetLogger("MessageClass");

        /// <summary>
        /// Hard-coded title and version. ResourceFile exposes separate resource-backed APP_TITLE
        /// and APP_VERSION; these fields are not read from there, so editing one leaves the other
        /// unchanged.
        /// </summary>
        public static string strAppTitle = "PrinoVex MBOX to Office 365 Migrator v3.0";
        public static string strAppVersion = "v3.0.0.0";

        public static string strAppName = "PrinoVex MBOX to Office 365 Migrator";
        public static string strFolderName = "Mail M 2010";
        public static string CompanyName = "PrinoVex";

        #region XML File Path

        /// <summary>
        /// Bare file names with no directory; used as they stand, they resolve against the
        /// process's current working directory.
        /// </summary>
        public static string WriterXmlFilePath = "Writer.xml";

        public static string WriterXMLTagName = "Writer";
        public static string ReaderXMLTagName = "Reader";
        public static string ExportTypeXMLTagName = "ExportOption";

        public static string ReaderName = "NSF";
        public static string ReaderXmlFilePath = "Reader.xml";
        public static string ExportTypeXmlFilePath = "ExportOptions.xml";
        #endregion XML File Path

        /// <summary>
        /// Mutable shared state starting as an empty string, false and null; anything reading
        /// strNamesFilePath must allow for null until a value is assigned.
        /// </summary>
        public static string ServiceProcessName = "";
        public static bool bIsNamesFilePathAdded = false;
        public static string strNamesFilePath = null;
        #endregion Variables

        #region Outlook Version Check
        /// <summary>
        /// Runs SysCheckPrerequisite.exe from the application folder with the argument
        /// IsOutlook64Bit and reads its standard output. The first line, lowercased with its
        /// trailing carriage return removed, must equal "true" for a true result, and the second
        /// line becomes the version. Example: output "True\r\n16.0\r\n" splits on '\n' into
        /// "True\r", "16.0\r" and "", giving true and "16.0". On any exception the method logs it
        /// and returns false, and the ref version keeps whatever the caller passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOutlook64Bit(ref string f_strOutlookVersion)
        {
            bool bIsOutlook64Bit = false;
            try
            {
                string strCheckerPath = Application.StartupPath + "\\SysCheckPrerequisite.exe";

                Process objProcess = new Process();
                objProcess.StartInfo.CreateNoWindow = true;
                // UseShellExecute must be off for output redirection; otherwise StandardOutput
                // cannot be read below.
                objProcess.StartInfo.UseShellExecute = false;
                objProcess.StartInfo.RedirectStandardOutput = true;
                objProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                objProcess.StartInfo.FileName = strCheckerPath;
                objProcess.StartInfo.Arguments = "IsOutlook64Bit";
                objProcess.Start();

                if(File.Exists(strCheckerPath))
                {
                    // Reading to the end before WaitForExit drains the pipe first, so a child that
                    // writes a lot cannot stall on a full output buffer while this process waits
                    // for it to exit.
                    string strOutput = objProcess.StandardOutput.ReadToEnd();

                    objProcess.WaitForExit();

                    string[] strArrOutputLines = strOutput.Split('\n');
                    if (strArrOutputLines != null && strArrOutputLines.Length > 0)
                    {
                        if (strArrOutputLines[0].ToLower().Trim('\r') == "true")
                            bIsOutlook64Bit = true;
                        else bIsOutlook64Bit = false;
                        f_strOutlookVersion = strArrOutputLines[1].ToLower().Trim('\r');
                    }
                }
                objProcess.Dispose();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("MessageClass->IsOutlook64Bit: ", ex);
            }

            return bIsOutlook64Bit;
        }

        /// <summary>
        /// Decides bitness from the registry alone. The version is reset to empty on entry and then
        /// filled from GetOutlookVersion on both processor branches. On x86 the result is false
        /// without further checks. On x64, only versions 14.0, 15.0 and 16.0 read a Bitness value,
        /// so 10.0 to 12.0, or no version at all, leave the result false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckOutlookIs64Bit(ref string f_strOutlookVersion)
        {
            String strMthdName = "CheckOutlookIs64Bit";
            String strProcessorType = "";
            f_strOutlookVersion = "";
            object objBitness = null;
            bool bOutlook64Bit = false;

            try
            {
                RegistryKey key;

                // Processor 0's Identifier stands for the whole machine; "64" found at any
                // position after the first character counts as x64. Example: "Intel64 Family 6"
                // has "64" at index 5, which gives x64.
                key = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0");


                if (key.GetValue("Identifier").ToString().IndexOf("64") > 0)
                {
                    strProcessorType = "x64";
                }
                else
                {
                    strProcessorType = "x86";
                }
                key.Close();
                if (!string.IsNullOrEmpty(strProcessorType))
                {
                    if (strProcessorType == "x86")
                    {
                        bOutlook64Bit = false;
                        f_strOutlookVersion = GetOutlookVersion();
                    }
                    else
                    {
                        f_strOutlookVersion = GetOutlookVersion();
                        if (!string.IsNullOrEmpty(f_strOutlookVersion))
                        {
                            switch (f_strOutlookVersion)
                            {
                                case "10.0":
                                case "11.0":
                                case "12.0":
                                    break;

                                case "14.0":
                                    // Registry.GetValue returns null when the key or value is
                                    // missing, and Convert.ToString turns null into an empty
                                    // string, so a missing Bitness keeps the result false. Only
                                    // the exact text "x64" gives true.
                                    objBitness = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\14.0\\Outlook", "Bitness", null);
                                    if (!string.IsNullOrEmpty(Convert.ToString(objBitness)))
                                    {
                                        if (objBitness.ToString() == "x64")
                                            bOutlook64Bit = true;
                                        else
                                            bOutlook64Bit = false;
                                    }
                                    break;
                                case "15.0":
                                    // Same Bitness check as above, against the 15.0 key.
                                    objBitness = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\15.0\\Outlook", "Bitness", null);
                                    if (!string.IsNullOrEmpty(Convert.ToString(objBitness)))
                                    {
                                        if (objBitness.ToString() == "x64")
                                            bOutlook64Bit = true;
                                        else
                                            bOutlook64Bit = false;
                                    }
                                    break;
                                case "16.0":
                                    objBitness = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\16.0\\Outlook", "Bitness", null);
                                    if (!string.IsNullOrEmpty(Convert.ToString(objBitness)))
                                    {
                                        if (objBitness.ToString() == "x64")
                                            bOutlook64Bit = true;
                                        else
                                            bOutlook64Bit = false;
                                    }
                                    break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Error("MessageClass->" + strMthdName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }

            return bOutlook64Bit;
        }

        /// <summary>
        /// Opens each Outlook key under HKEY_LOCAL_MACHINE in ascending version order and
        /// overwrites the result for every key that exists, so the last match, the highest version,
        /// wins. Example: with 14.0 and 16.0 present it returns "16.0"; with none it returns an
        /// empty string. An exception partway through is logged, and the version found up to that
        /// point is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetOutlookVersion()
        {
            RegistryKey objKeyName = null;
            string strOutlookVersion = "";
            String strMthdName = "GetOutlookVersion";
            try
            {
                string[] OutlookVersions = {
                        "SOFTWARE\\Microsoft\\Office\\10.0\\Outlook",
                        "SOFTWARE\\Microsoft\\Office\\11.0\\Outlook",
                        "SOFTWARE\\Microsoft\\Office\\12.0\\Outlook",
                        "SOFTWARE\\Microsoft\\Office\\14.0\\Outlook",
                        "SOFTWARE\\Microsoft\\Office\\15.0\\Outlook", "SOFTWARE\\Microsoft\\Office\\16.0\\Outlook"
                    };
                foreach (string VersionKey in OutlookVersions)
                {
                    objKeyName = Registry.LocalMachine.OpenSubKey(VersionKey);
                    if (objKeyName != null)
                    {
                        // The opened key's Name includes the HKEY_LOCAL_MACHINE root, so each case
                        // string must carry that prefix to match.
                        switch (objKeyName.Name)
                        {
                            case "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\10.0\\Outlook":
                                strOutlookVersion = "10.0";
                                break;
                            case "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\11.0\\Outlook":
                                strOutlookVersion = "11.0";
                                break;
                            case "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\12.0\\Outlook":
                                strOutlookVersion = "12.0";
                                break;
                            case "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\14.0\\Outlook":
                                strOutlookVersion = "14.0";
                                break;
                            case "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\15.0\\Outlook":
                                strOutlookVersion = "15.0";
                                break;
                            case "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Office\\16.0\\Outlook":
                                strOutlookVersion = "16.0";
                                break;
                        }
                        objKeyName.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error("MessageClass->" + strMthdName + ": " + ex.Message);
                m_objLogFile.Error("Stack Trace : " + ex.StackTrace);
            }
            return strOutlookVersion;
        }
        #endregion Outlook Version Check
    }
}
