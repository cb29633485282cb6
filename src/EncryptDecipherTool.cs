using System;
using System.Security.Cryptography;
using System.Text;

namespace LSCommon.Machine
{
    /// <summary>
    /// The protocol's cipher for request parameters and answers: AES-128-CBC with PKCS7 padding and
    /// the key and IV below, the cipher text as Base64. Text that is not such a cipher comes back
    /// from Decipher unchanged.
    /// </summary>
    public static class EncryptDecipherTool
    {
        private static readonly byte[] key = Encoding.UTF8.GetBytes("hy7Gk2Lp9QzR4sVw");
        private static readonly byte[] iv = Encoding.UTF8.GetBytes("Ld3Xq8Tn5Bc1Mf6J");

        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(aes.EncryptCbc(plain, iv, PaddingMode.PKCS7));
            }
        }

        public static string Decipher(string text)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    byte[] cipher = Convert.FromBase64String(text);
                    return new UTF8Encoding(false, true).GetString(aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7));
                }
            }
            catch (Exception)
            {
                return text;
            }
        }
    }
}
