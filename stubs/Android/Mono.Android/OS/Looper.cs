// Stand-in for Android.OS.Looper of Mono.Android: the main thread's message queue. Android runs every UI
// callback, posted action and async continuation of the main thread through it; so does this stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// Runs the messages posted to a thread, in the order they fall due. The main looper also serves as
    /// the main thread's SynchronizationContext, so awaits on the main thread come back to it.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static Looper _mainLooper;
        [ThreadStatic]
        private static Looper _myLooper;

        private readonly object _gate = new object();
        private readonly List<Message> _queue = new List<Message>();
        private long _sequence;
        private int _operations;
        private bool _running;
        private bool _quit;
        private long _lastActivity;

        private Looper(Thread thread)
        {
            Thread = thread;
            _lastActivity = Now;
        }

        public static Looper MainLooper => _mainLooper;

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        /// <summary>
        /// Set when a message threw: on Android an uncaught exception on the main thread ends the app.
        /// </summary>
        public Exception Crash { get; private set; }

        /// <summary>
        /// Async void methods started on this thread and not yet finished.
        /// </summary>
        public int PendingOperations => Volatile.Read(ref _operations);

        /// <summary>
        /// True while a message runs or one is due to run.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (_gate)
                {
                    return _running || (_queue.Count > 0 && _queue[0].Due <= Now);
                }
            }
        }

        /// <summary>
        /// Milliseconds since a message last finished running (or since the looper began).
        /// </summary>
        public long IdleMillis
        {
            get
            {
                lock (_gate)
                {
                    return Now - _lastActivity;
                }
            }
        }

        public bool IsQuit
        {
            get
            {
                lock (_gate)
                {
                    return _quit;
                }
            }
        }

        internal static long Now => Clock.ElapsedMilliseconds;

        public static Looper MyLooper() => _myLooper;

        /// <summary>
        /// Makes the calling thread the app's main thread.
        /// </summary>
        public static void PrepareMainLooper()
        {
            var looper = new Looper(Thread.CurrentThread);
            _myLooper = looper;
            _mainLooper = looper;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(looper));
        }

        /// <summary>
        /// Runs the calling thread's messages until Quit. A message that throws ends the loop and is kept
        /// in Crash.
        /// </summary>
        public static void Loop()
        {
            var looper = _myLooper ?? throw new InvalidOperationException("No Looper; Looper.prepare() wasn't called on this thread.");
            while (true)
            {
                Action action;
                lock (looper._gate)
                {
                    while (true)
                    {
                        if (looper._quit)
                            return;
                        long wait = looper._queue.Count == 0 ? Timeout.Infinite : Math.Max(0, looper._queue[0].Due - Now);
                        if (wait == 0)
                            break;
                        Monitor.Wait(looper._gate, (int)Math.Min(wait, int.MaxValue));
                    }
                    action = looper._queue[0].Action;
                    looper._queue.RemoveAt(0);
                    looper._running = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    lock (looper._gate)
                    {
                        looper.Crash = e;
                        looper._quit = true;
                        Monitor.PulseAll(looper._gate);
                    }
                }
                finally
                {
                    lock (looper._gate)
                    {
                        looper._running = false;
                        looper._lastActivity = Now;
                        Monitor.PulseAll(looper._gate);
                    }
                }
            }
        }

        /// <summary>
        /// Ends the loop. The main looper ends with the app's process, and so does what the process held in
        /// memory: a screen waiting for a result, a fingerprint authentication, the push and chat SDKs, and
        /// the files it asked to have deleted on exit.
        /// </summary>
        public void Quit()
        {
            lock (_gate)
            {
                _quit = true;
                _queue.Clear();
                Monitor.PulseAll(_gate);
            }
            if (this == _mainLooper)
            {
                Android.App.Instrumentation.ProcessEnded();
                Java.IO.File.ProcessEnded();
                Android.Hardware.Fingerprints.FingerprintManager.ProcessEnded();
                WindowsAzure.Messaging.NotificationHubs.NotificationHub.ProcessEnded();
                Com.Freshchat.Consumer.Sdk.Freshchat.ProcessEnded();
            }
        }

        internal void Enqueue(Action action, long delayMillis, object owner)
        {
            lock (_gate)
            {
                if (_quit)
                    return;
                var message = new Message(action, Now + Math.Max(0, delayMillis), _sequence++, owner);
                int index = _queue.FindIndex(m => m.Due > message.Due);
                _queue.Insert(index < 0 ? _queue.Count : index, message);
                Monitor.PulseAll(_gate);
            }
        }

        internal void Remove(object owner, Action action)
        {
            lock (_gate)
            {
                _queue.RemoveAll(m => m.Owner == owner && (action == null || m.Action == action));
            }
        }

        internal void OperationStarted() => Interlocked.Increment(ref _operations);

        internal void OperationCompleted() => Interlocked.Decrement(ref _operations);

        private sealed class Message
        {
            public Message(Action action, long due, long sequence, object owner)
            {
                Action = action;
                Due = due;
                Sequence = sequence;
                Owner = owner;
            }

            public Action Action { get; }

            public long Due { get; }

            public long Sequence { get; }

            public object Owner { get; }
        }
    }

    /// <summary>
    /// Sends the continuations of awaits made on the main thread back through its looper.
    /// </summary>
    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state), 0, null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == _looper.Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                _looper.Enqueue(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0, null);
                done.Wait();
            }
        }

        public override void OperationStarted() => _looper.OperationStarted();

        public override void OperationCompleted() => _looper.OperationCompleted();

        public override SynchronizationContext CreateCopy() => this;
    }
}
