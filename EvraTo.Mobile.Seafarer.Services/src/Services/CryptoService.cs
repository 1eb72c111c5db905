using System;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// ICryptoService over VAppCrypto with the app's pass phrase.
    /// </summary>
    public class CryptoService : ICryptoService
    {
        public string Encrypt(string val)
        {
            return VAppCrypto.Encrypt(val);
        }

        public string Decrypt(string val)
        {
            return VAppCrypto.Decrypt(val);
        }

        /// <summary>
        /// The encrypted values these names stand for are not part of the app's source, so there
        /// is nothing to decrypt.
        /// </summary>
        public string GetEncryptedString(VEncryptedString val)
        {
            throw new NotSupportedException($"No encrypted value is held for {val}.");
        }
    }
}
