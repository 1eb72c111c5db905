// Stand-in for Android.Hardware.Fingerprints of Mono.Android: the fingerprint sensor. A finger is put on it
// by the launcher ("finger yes|no") or a test (FingerprintManager.Touch), and it matches or not.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Hardware.Fingerprints
{
    public enum FingerprintState
    {
        ErrorHwUnavailable = 1,
        ErrorCanceled = 5,
        ErrorLockout = 7,
    }

    [Flags]
    public enum FingerprintAuthenticationFlags
    {
        None = 0,
    }

    public class FingerprintManager : Java.Lang.Object
    {
        private const int MaxFailedAttempts = 5;

        private static readonly Queue<bool> WaitingTouches = new Queue<bool>();
        private static Session _session;

        /// <summary>
        /// Whether the device has a sensor (a stand-in setting; true by default).
        /// </summary>
        public static bool HardwarePresent { get; set; } = true;

        /// <summary>
        /// Whether a fingerprint is enrolled (a stand-in setting; true by default).
        /// </summary>
        public static bool FingerprintEnrolled { get; set; } = true;

        /// <summary>
        /// True while an authentication waits for a finger.
        /// </summary>
        public static bool IsWaitingForFinger
        {
            get
            {
                lock (WaitingTouches)
                    return _session != null;
            }
        }

        public bool IsHardwareDetected => HardwarePresent;

        public bool HasEnrolledFingerprints => FingerprintEnrolled;

        /// <summary>
        /// Waits for a finger; the callback runs on the handler's thread (the main thread without one).
        /// </summary>
        public void Authenticate(CryptoObject crypto, CancellationSignal cancel, FingerprintAuthenticationFlags flags, AuthenticationCallback callback, Handler handler)
        {
            var session = new Session(crypto, callback, handler ?? new Handler(Looper.MainLooper));
            if (!HardwarePresent)
            {
                session.Post(c => c.OnAuthenticationError(FingerprintState.ErrorHwUnavailable, new Java.Lang.String("Fingerprint hardware not available.")));
                return;
            }
            bool? touch = null;
            lock (WaitingTouches)
            {
                _session = session;
                if (WaitingTouches.Count > 0)
                    touch = WaitingTouches.Dequeue();
            }
            cancel?.SetOnCancelListener(() => End(session, c => c.OnAuthenticationError(FingerprintState.ErrorCanceled, new Java.Lang.String("Fingerprint operation canceled."))));
            if (touch.HasValue)
                Touch(touch.Value);
        }

        /// <summary>
        /// A finger on the sensor: a matching one authenticates; a wrong one fails, five in a row lock the
        /// sensor out. With no authentication waiting, the touch is kept for the next one.
        /// </summary>
        public static void Touch(bool matches)
        {
            Session session;
            lock (WaitingTouches)
            {
                session = _session;
                if (session == null)
                {
                    WaitingTouches.Enqueue(matches);
                    return;
                }
            }
            if (matches)
            {
                End(session, c => c.OnAuthenticationSucceeded(new AuthenticationResult(session.Crypto)));
            }
            else if (++session.Failures >= MaxFailedAttempts)
            {
                session.Post(c => c.OnAuthenticationFailed());
                End(session, c => c.OnAuthenticationError(FingerprintState.ErrorLockout, new Java.Lang.String("Too many attempts. Try again later.")));
            }
            else
            {
                session.Post(c => c.OnAuthenticationFailed());
            }
        }

        internal static void ProcessEnded()
        {
            lock (WaitingTouches)
            {
                _session = null;
                WaitingTouches.Clear();
            }
        }

        private static void End(Session session, Action<AuthenticationCallback> last)
        {
            lock (WaitingTouches)
            {
                if (_session != session)
                    return;
                _session = null;
            }
            session.Post(last);
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError(FingerprintState errorCode, Java.Lang.ICharSequence errString)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }

            public virtual void OnAuthenticationHelp(FingerprintState helpCode, Java.Lang.ICharSequence helpString)
            {
            }

            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            internal AuthenticationResult(CryptoObject crypto)
            {
                CryptoObject = crypto;
            }

            public CryptoObject CryptoObject { get; }
        }

        public class CryptoObject : Java.Lang.Object
        {
        }

        private sealed class Session
        {
            public Session(CryptoObject crypto, AuthenticationCallback callback, Handler handler)
            {
                Crypto = crypto;
                Callback = callback;
                Handler = handler;
            }

            public CryptoObject Crypto { get; }

            public AuthenticationCallback Callback { get; }

            public Handler Handler { get; }

            public int Failures { get; set; }

            public void Post(Action<AuthenticationCallback> call) => Handler.Post(() => call(Callback));
        }
    }
}

namespace Android
{
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
            public const string UseBiometric = "android.permission.USE_BIOMETRIC";
        }
    }

    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Copy = 16908321;
        }
    }
}
