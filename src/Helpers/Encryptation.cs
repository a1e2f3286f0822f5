/*
 * Decrypts Base64-encoded DES ciphertext into a UTF-8 string using a fixed key and IV built into
 * the method.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DrameVia.Helpers
{
    public static class Encryptation
    {
        public static string DecryptString(string Value)
        {
            try
            {
                string sKey = "UExBQ0VIT0w=";
                string sIV = "UExBQ0VIT0w=";
                ICryptoTransform ctDesencriptar = new DESCryptoServiceProvider().CreateDecryptor(Convert.FromBase64String(sKey), Convert.FromBase64String(sIV));
                byte[] inputByteArray = Convert.FromBase64String(Value);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, ctDesencriptar, CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock processes the last block and removes padding; reading ms before
                // it would miss the final plaintext bytes.
                cs.FlushFinalBlock();
                cs.Close();
                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (Exception ex)
            {
                // Bad Base64 or padding errors propagate to the caller.
                throw ex;
            }
        }
    }
}
