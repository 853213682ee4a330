/*
 * Converts passwords between SecureString, plain string and encrypted forms. EncryptString and
 * DecryptString round-trip through the Windows data-protection API, scoped to the current user
 * with fixed entropy and carried as Base64. Aes256CbcEncrypt returns raw AES-CBC ciphertext for a
 * caller-supplied key and IV.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace UnattendedMassDeploymentTool
{
    /// <summary>
    /// Password protection: the stored domain passwords are encrypted for the current user with
    /// the data-protection API; the distribution agent gets its password as AES-256-CBC.
    /// </summary>
    public static class crypto_handler
    {
        /// <summary>
        /// Unprotect succeeds only with the same entropy bytes that Protect used, so changing this
        /// text strands every value already saved.
        /// </summary>
        private static readonly byte[] entropy = Encoding.Unicode.GetBytes("UnattendedMassDeploymentTool");

        public static string EncryptString(SecureString input)
        {
            byte[] encrypted = ProtectedData.Protect(Encoding.Unicode.GetBytes(ToInsecureString(input)), entropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encrypted);
        }

        public static SecureString DecryptString(string encryptedData)
        {
            // Data protected under another user account cannot be unprotected here, and Unprotect
            // then throws CryptographicException.
            byte[] decrypted = ProtectedData.Unprotect(Convert.FromBase64String(encryptedData), entropy, DataProtectionScope.CurrentUser);
            return ToSecureString(Encoding.Unicode.GetString(decrypted));
        }

        public static SecureString ToSecureString(string input)
        {
            SecureString secure = new SecureString();
            foreach (char c in input)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        public static string ToInsecureString(SecureString input)
        {
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                // Zeroes the unmanaged copy even on failure, but the returned managed string still
                // holds the text.
                Marshal.ZeroFreeBSTR(ptr);
            }
        }

        public static byte[] Aes256CbcEncrypt(string plainText, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                aes.IV = iv;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(data, 0, data.Length);
                    }
                    // The stream is read only after the CryptoStream is disposed, which writes the
                    // final padded block. With PKCS7, 5 bytes become 16 and 16 bytes become 32.
                    return ms.ToArray();
                }
            }
        }
    }
}
