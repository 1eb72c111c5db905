/*
 * Holds one message key string and a mutable static flag that the whole app shares.
 */
namespace EvraTo.Mobile.Seafarer.Resources.Dictionary
{
    public static class AppConstant
    {
        public const string MessageRecieved= "MessageRecieved";
    }

    public static class AppKillStatus
    {

        public static bool IsAppLauchNew = false;

    }
}
