using System;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Both directions work on plain strings, so whatever Encrypt returns must survive storage as
    /// text to be handed back to Decrypt.
    /// </summary>
    public interface ICryptoService
    {
        /// <summary>
        /// Encrypt a given string
        /// </summary>
        /// <param name="val">String to be encrypted</param>
        /// <returns>encrypted value</returns>
        string Encrypt(string val);
        /// <summary>
        /// Decrypts a given string
        /// </summary>
        /// <param name="val">String to be decrypted</param>
        /// <returns>Decrypted value</returns>
        string Decrypt(string val);
        /// <summary>
        /// Decrypts the VEncryptedString
        /// </summary>
        /// <param name="val">VEncryptedString object</param>
        /// <returns>decrypted string</returns>
        string GetEncryptedString(VEncryptedString val);
    }
}
