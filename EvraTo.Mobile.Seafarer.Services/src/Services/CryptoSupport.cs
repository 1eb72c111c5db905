/*
 * Exposes one constant pass phrase string to other service code.
 */
namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public static class CryptoSupport
    {
        public const string CPassPhrase = "PASSPHRASE_PLACEHOLDER";
    }
}
