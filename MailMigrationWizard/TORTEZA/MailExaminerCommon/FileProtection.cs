/*
 * Decrypts the program's AES-encrypted XML files into text, for example for MMReaderManager's
 * reader lookup. The key and IV are kept as hex strings and turned into bytes by FromHex on each
 * call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using log4net;

namespace TORTEZA.MailExaminerCommon
{
    /// <summary>
    /// Reads the program's encrypted XML files (AES-256-CBC, PKCS7 padding).
    /// </summary>
    public class FileProtection
    {
        private const string CLASS_NAME = "FileProtection";
        private static ILog m_objLogFile = LogManager.GetLogger("FileProtection");
        /// <summary>
        /// 64 hex digits give the 32-byte key that AES-256 needs, and the IV's 32 digits give the
        /// 16 bytes of one AES block.
        /// </summary>
        private const string KEY_HEX = "17bfe5f3e78cbbb4c138363b0200cffb5b93680b1ded6c8807afeca4756628fc";
        private const string IV_HEX = "36280cb008b3896137ad8e22def010a1";

        /// <summary>
        /// Returns the plain text of the encrypted file at p_strPath, or "" when it cannot be read.
        /// </summary>
        public string DecryptXMLFile(string p_strPath)
        {
            string strXML = "";
            try
            {
                using (Aes objAes = Aes.Create())
                {
                    objAes.Mode = CipherMode.CBC;
                    objAes.Padding = PaddingMode.PKCS7;
                    objAes.Key = FromHex(KEY_HEX);
                    objAes.IV = FromHex(IV_HEX);
                    // The whole file is read into memory and decrypted in one TransformFinalBlock
                    // call, which also strips the PKCS7 padding; a missing file, wrong key or
                    // damaged data throws, and the method returns "".
                    byte[] bytData = File.ReadAllBytes(p_strPath);
                    using (ICryptoTransform objDecryptor = objAes.CreateDecryptor())
                    {
                        byte[] bytPlain = objDecryptor.TransformFinalBlock(bytData, 0, bytData.Length);
                        // The decrypted bytes are read as UTF-8 text.
                        strXML = Encoding.UTF8.GetString(bytPlain);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->DecryptXMLFile: " + p_strPath, ex);
            }
            return strXML;
        }

        private static byte[] FromHex(string p_strHex)
        {
            // Two hex digits make one byte, e.g. "0a1f" gives 2 bytes, 0x0A then 0x1F; with an odd
            // length the integer division drops the last digit.
            byte[] bytValue = new byte[p_strHex.Length / 2];
            for (int iIndex = 0; iIndex < bytValue.Length; iIndex++)
            {
                bytValue[iIndex] = Convert.ToByte(p_strHex.Substring(iIndex * 2, 2), 16);
            }
            return bytValue;
        }
    }
}
