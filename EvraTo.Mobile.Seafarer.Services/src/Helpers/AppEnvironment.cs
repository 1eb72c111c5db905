/*
 * Names the deployment environments the app can be set to target.
 */
namespace EvraTo.Mobile.Seafarer.Services.Helpers
{
    public enum AppEnvironment
    {
        Dev,
        Demo,
        SIT,
        UAT,
        PROD,
        Training,
        LOCAL,
        Development,
        Staging,
        Production
    }
}
