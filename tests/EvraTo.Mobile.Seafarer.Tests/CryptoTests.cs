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

            Assert.Equal("Pa55word!", VAppCrypto.Decrypt(key, "crew@crew.test"));
            Assert.ThrowsAny<CryptographicException>(() => VAppCrypto.Decrypt(key, "other@crew.test"));
        }
    }
}
