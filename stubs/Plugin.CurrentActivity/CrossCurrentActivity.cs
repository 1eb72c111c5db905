// Stand-in for Plugin.CurrentActivity: CrossCurrentActivity.Current, settable, holding the activity the Android head hands over.
namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        /// <summary>The current-activity holder; launchers and tests may replace it.</summary>
        public static ICurrentActivity Current { get; set; } = new CurrentActivityImplementation();
    }

    /// <summary>
    /// Android types (Activity, Bundle) are typed object so this assembly does not depend on the
    /// Android stand-in.
    /// </summary>
    public interface ICurrentActivity
    {
        /// <summary>The activity in front, or null before <see cref="Init"/>.</summary>
        object Activity { get; set; }

        void Init(object activity, object bundle);
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        public object Activity { get; set; }

        /// <summary>Takes the activity that is starting as the current one; the bundle is not needed.</summary>
        public void Init(object activity, object bundle)
        {
            Activity = activity;
        }
    }
}
