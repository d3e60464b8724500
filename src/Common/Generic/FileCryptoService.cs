using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common.Generic
{
    /// <summary>
    /// Keeps a file encrypted on disk (AES, with a key derived from the user's and the machine's
    /// names), so only this user on this machine reads it back. The encrypted file starts with
    /// the random IV.
    /// </summary>
    public class FileCryptoService
    {
        #region Members
        private static readonly byte[] s_salt = Encoding.UTF8.GetBytes("FileCryptoService.salt");
        #endregion

        #region Public methods
        /// <summary>
        /// Writes the plain file's encrypted copy to encryptedPath.
        /// </summary>
        public void Encrypt(string plainPath, string encryptedPath)
        {
            using (Aes aes = CreateAes())
            using (FileStream output = File.Create(encryptedPath))
            {
                aes.GenerateIV();
                output.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                using (FileStream input = File.OpenRead(plainPath))
                {
                    input.CopyTo(crypto);
                }
            }
        }

        /// <summary>
        /// Writes the encrypted file's plain copy to plainPath; nothing when there is no encrypted
        /// file yet (first run).
        /// </summary>
        public void Decrypt(string encryptedPath, string plainPath)
        {
            if (!File.Exists(encryptedPath))
            {
                return;
            }
            using (Aes aes = CreateAes())
            using (FileStream input = File.OpenRead(encryptedPath))
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                input.Read(iv, 0, iv.Length);
                aes.IV = iv;
                using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (FileStream output = File.Create(plainPath))
                {
                    crypto.CopyTo(output);
                }
            }
        }

        /// <summary>
        /// The path without the file name's extension: "a\manuals.xml" gives "a\manuals".
        /// </summary>
        public string RemoveFileExtension(string path)
        {
            return Path.ChangeExtension(path, null);
        }
        #endregion

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Environment.UserName + "@" + Environment.MachineName, s_salt, 1000))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }
    }
}
