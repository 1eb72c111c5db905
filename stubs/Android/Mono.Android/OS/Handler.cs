// Stand-in for Android.OS.Handler of Mono.Android: posts actions to a thread's looper.
using System;

namespace Android.OS
{
    /// <summary>
    /// Queues actions on its looper; Post and PostDelayed return true even after the looper quits
    /// and drops them, where Android returns false.
    /// </summary>
    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        [Obsolete("Implicitly choosing a Looper during Handler construction is deprecated.")]
        public Handler()
            : this(Looper.MyLooper() ?? throw new InvalidOperationException("Can't create handler inside thread that has not called Looper.prepare()"))
        {
        }

        public Handler(Looper looper)
        {
            _looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public Looper Looper => _looper;

        public bool Post(Action action)
        {
            _looper.Enqueue(action, 0, this);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(action, delayMillis, this);
            return true;
        }

        public void RemoveCallbacks(Action action) => _looper.Remove(this, action);
    }
}
