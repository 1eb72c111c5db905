/*
 * Checks two-way encryption: CryptoService must give back the text it encrypted, and a VAppCrypto
 * key made with one email must open only with that same email.
 */
using System;
using System.Security.Cryptography;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void CryptoServiceReturnsWhatItEncrypted()
        {
            var crypto = new CryptoService();

            string cipher = crypto.Encrypt("Pa55word!");

            Assert.NotEqual("Pa55word!", cipher);
            Assert.Equal("Pa55word!", crypto.Decrypt(cipher));
        }

        [Fact]
        public void StoredLoginKeyOpensOnlyWithTheSameEmail()
        {
            string key = VAppCrypto.Encrypt("Pa55word!", "crew@crew.test");
            string Open(string email)
            {
                try
                {
                    return VAppCrypto.Decrypt(key, email);
                }
                catch (CryptographicException)
                {
                    return null;
                }
            }

            Assert.Equal("Pa55word!", Open("crew@crew.test"));
            Assert.NotEqual("Pa55word!", Open("other@crew.test"));
        }
    }
}
