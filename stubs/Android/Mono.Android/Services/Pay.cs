// Stand-in for the Google Pay passes API of Google Play services (the phone's wallet): saving a pass opens
// the wallet's confirmation screen, which waits for the user like any other activity; the pass is in the
// wallet once the user accepts.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Gms.Pay
{
    public interface IPayClient
    {
        void SavePasses(string json, Activity activity, int requestCode);

        void SavePassesJwt(string jwt, Activity activity, int requestCode);
    }

    public static class Pay
    {
        public const string SavePassesAction = "com.google.android.gms.pay.SAVE_PASSES";

        private static readonly List<string> Saved = new List<string>();

        /// <summary>
        /// The passes in the wallet, as they were handed to it.
        /// </summary>
        public static IReadOnlyList<string> SavedPasses
        {
            get
            {
                lock (Saved)
                    return Saved.ToArray();
            }
        }

        public static IPayClient GetClient(Activity activity) => new PayClient();

        private sealed class PayClient : IPayClient
        {
            public void SavePasses(string json, Activity activity, int requestCode) => Save(json, activity, requestCode);

            public void SavePassesJwt(string jwt, Activity activity, int requestCode) => Save(jwt, activity, requestCode);

            private static void Save(string pass, Activity activity, int requestCode)
            {
                activity.StartForResult(new Intent(SavePassesAction), requestCode, result =>
                {
                    if (result == Result.Ok)
                    {
                        lock (Saved)
                            Saved.Add(pass);
                    }
                });
            }
        }
    }
}
