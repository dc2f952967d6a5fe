/*
 * Encrypts strings with AES under a key derived from a password and a fixed salt, and returns
 * Base64 of a fresh random IV followed by the ciphertext. DecryptString splits that IV back off
 * and decrypts the rest, so both sides need the same password. Null or empty input gives an empty
 * string in both directions.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CryptUtil
{
    /// <summary>
    /// Round-trip cipher for the data the suite writes itself (stored passwords, install id,
    /// customisation files it creates). The keys below are placeholders.
    /// An empty text stays empty both ways (a preset's unset password is stored as "").
    /// </summary>
    public static class NovaCryptUtil
    {
        public const string FILE_ENCRYPTION_PASSWORD = "FILE_ENCRYPTION_KEY_PLACEHOLDER";
        public const string STRING_ENCRYPTION_PASSWORD = "STRING_ENCRYPTION_KEY_PLACEHOLDER";

        private static readonly byte[] salt = Encoding.ASCII.GetBytes("NovaCryptUtilSalt");

        public static string EncryptString(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            using (Aes aes = CreateAes(key))
            {
                // The IV is random on every call, so the same text encrypts differently each time.
                // It is written unencrypted ahead of the ciphertext so that decryption can recover
                // it.
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                        cs.Write(data, 0, data.Length);
                    }
                    // This read comes after the CryptoStream is disposed, because disposal writes
                    // the final padded block into ms.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string DecryptString(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            byte[] data = Convert.FromBase64String(text.Trim());
            using (Aes aes = CreateAes(key))
            {
                // The AES block is 128 bits, so the first 16 bytes of the decoded data are the IV.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(data, iv.Length, data.Length - iv.Length);
                    }
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            // Uses PBKDF2 with 1000 iterations, and the 32 derived bytes give an AES-256 key.
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key ?? string.Empty, salt, 1000))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }
    }
}
