using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Encrypts text with AES under a key derived from a pass phrase (by default the app's
    /// CryptoSupport.CPassPhrase; the stored login key uses the user's e-mail). The result is
    /// Base64 text of salt, IV and cipher text, so it can be stored as a setting.
    /// </summary>
    public static class VAppCrypto
    {
        private const int SaltSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        public static string Encrypt(string plainText)
        {
            return Encrypt(plainText, CryptoSupport.CPassPhrase);
        }

        public static string Encrypt(string plainText, string passPhrase)
        {
            byte[] salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            using (var aes = Aes.Create())
            using (var keyBytes = new Rfc2898DeriveBytes(passPhrase, salt, Iterations))
            {
                aes.Key = keyBytes.GetBytes(KeySize);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            return Decrypt(cipherText, CryptoSupport.CPassPhrase);
        }

        /// <summary>
        /// A pass phrase other than the one it was encrypted with throws a CryptographicException,
        /// or now and then (when the padding happens to check out) gives other text.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[SaltSize];
            Array.Copy(data, 0, salt, 0, SaltSize);

            using (var aes = Aes.Create())
            using (var keyBytes = new Rfc2898DeriveBytes(passPhrase, salt, Iterations))
            {
                aes.Key = keyBytes.GetBytes(KeySize);
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = SaltSize + iv.Length;
                using (var input = new MemoryStream(data, offset, data.Length - offset))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
