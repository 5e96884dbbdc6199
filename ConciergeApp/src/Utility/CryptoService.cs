using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ConciergeApp.Utility
{
    /// <summary>
    /// アプリ自身が設定ファイルに保存する値（パスワード等）を暗号化・復号する。
    /// 暗号文は Base64(IV + AES-CBC 暗号文)。鍵は利用者名とマシン名から作るので、別の利用者の設定では復号できない。
    /// </summary>
    public static class CryptoService
    {
        private static readonly byte[] SALT = Encoding.UTF8.GetBytes("ConciergeApp.CryptoService");

        /// <summary>
        /// 平文を暗号化する。null・空文字は空文字のまま。
        /// </summary>
        public static string encrypt(string plainText)
        {
            // Null and empty both give empty, and decrypt maps empty back to empty, so an unset
            // value round-trips.
            if (string.IsNullOrEmpty(plainText)) return "";

            using (Aes aes = createAes())
            {
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    // The IV is written ahead of the cipher text, where decrypt reads it back. A
                    // new IV on each call makes equal texts encrypt differently.
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(data, 0, data.Length);
                    }
                    // ToArray runs after the CryptoStream is disposed, which writes the final
                    // padded block. For example, 5 bytes of text give a 16-byte IV plus 16 bytes
                    // of cipher, which is 32 bytes or 44 Base64 characters.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// encryptの結果を復号する。null・空文字は空文字。
        /// </summary>
        public static string decrypt(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText)) return "";

            // Text that is not valid Base64 throws FormatException here.
            byte[] all = Convert.FromBase64String(encryptedText);
            using (Aes aes = createAes())
            {
                // BlockSize is 128 bits, so the IV is the first 16 bytes. Input shorter than that
                // makes Array.Copy throw.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(all, iv.Length, all.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes createAes()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(Environment.UserName + "@" + Environment.MachineName, SALT, 1000))
            {
                aes.Key = kdf.GetBytes(32);
            }
            return aes;
        }
    }
}
