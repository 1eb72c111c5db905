// Stand-in for Android.Content.Res.Resources and Configuration of Mono.Android: the app's view of the device's
// screen and configuration. The app is locked to portrait.
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>
        /// The metrics of the screen the app fills.
        /// </summary>
        public DisplayMetrics DisplayMetrics
        {
            get
            {
                var metrics = new DisplayMetrics();
                Android.Views.Display.Default.GetRealMetrics(metrics);
                return metrics;
            }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation => Orientation.Portrait;
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3,
    }
}
