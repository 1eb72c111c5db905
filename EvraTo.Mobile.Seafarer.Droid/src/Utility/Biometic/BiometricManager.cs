/*
 * Asks Android's FingerprintManager for one fingerprint check and reports every outcome through an
 * IBiometricCallback. A caller fills a BiometricBuilder with a context and dialog texts, calls
 * Build, then calls Authenticate, which stops at the first failing BiometricUtils check with its
 * matching callback. When all checks pass, a new CancellationSignal is stored in the manager and a
 * private FingerprintCallback relays the sensor's answers. CancelAuthentication cancels through
 * that stored signal.
 */
using System;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.OS;

namespace EvraTo.Mobile.Seafarer.Droid.Utility.Biometic
{
    /// <summary>
    /// Asks the fingerprint sensor for one authentication and reports the outcome to an
    /// IBiometricCallback. Made through BiometricBuilder.
    /// </summary>
    public class BiometricManager
    {
        private readonly Context _context;
        /// <summary>
        /// Replaced on each Authenticate that reaches the sensor, so cancelling only stops the
        /// latest request; it stays null until then.
        /// </summary>
        private CancellationSignal _cancellationSignal;

        /// <summary>
        /// Private, so instances come only from BiometricBuilder.Build; the builder's current
        /// values are copied here.
        /// </summary>
        private BiometricManager(BiometricBuilder builder)
        {
            _context = builder.Context;
            Title = builder.Title;
            Subtitle = builder.Subtitle;
            Description = builder.Description;
            NegativeButtonText = builder.NegativeButtonText;
        }

        public string Title { get; }

        public string Subtitle { get; }

        public string Description { get; }

        public string NegativeButtonText { get; }

        /// <summary>
        /// Runs the checks of BiometricUtils first, each failing one with its own callback, then
        /// waits for a finger.
        /// </summary>
        public void Authenticate(IBiometricCallback biometricCallback)
        {
            // The version check comes first because the hardware and enrolment checks use
            // FingerprintManager, which exists only from API 23.
            if (!BiometricUtils.IsSdkVersionSupported())
            {
                biometricCallback.OnSdkVersionNotSupported();
                return;
            }
            if (!BiometricUtils.IsPermissionGranted(_context))
            {
                biometricCallback.OnBiometricAuthenticationPermissionNotGranted();
                return;
            }
            if (!BiometricUtils.IsHardwareSupported(_context))
            {
                biometricCallback.OnBiometricAuthenticationNotSupported();
                return;
            }
            if (!BiometricUtils.IsFingerprintAvailable(_context))
            {
                biometricCallback.OnBiometricAuthenticationNotAvailable();
                return;
            }
            try
            {
                _cancellationSignal = new CancellationSignal();
                // A null crypto object means the result is not tied to a key. FingerprintCallback
                // wraps the app's callback, so all later answers arrive asynchronously.
                BiometricUtils.GetFingerprintManager(_context).Authenticate(null, _cancellationSignal, FingerprintAuthenticationFlags.None, new FingerprintCallback(biometricCallback), null);
            }
            catch (Exception ex)
            {
                // Any exception thrown while starting the request ends up here, and only its
                // message reaches the callback.
                biometricCallback.OnBiometricAuthenticationInternalError(ex.Message);
            }
        }

        /// <summary>
        /// Stops waiting for a finger; the sensor reports the cancellation as an error.
        /// </summary>
        public void CancelAuthentication()
        {
            // Does nothing if Authenticate never reached the sensor.
            _cancellationSignal?.Cancel();
        }

        /// <summary>
        /// Setters return the builder so calls chain; any text that is not set stays null in the
        /// built manager.
        /// </summary>
        public class BiometricBuilder
        {
            public BiometricBuilder(Context context)
            {
                Context = context;
            }

            internal Context Context { get; }

            internal string Title { get; private set; }

            internal string Subtitle { get; private set; }

            internal string Description { get; private set; }

            internal string NegativeButtonText { get; private set; }

            public BiometricBuilder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public BiometricBuilder SetSubtitle(string subtitle)
            {
                Subtitle = subtitle;
                return this;
            }

            public BiometricBuilder SetDescription(string description)
            {
                Description = description;
                return this;
            }

            public BiometricBuilder SetNegativeButtonText(string negativeButtonText)
            {
                NegativeButtonText = negativeButtonText;
                return this;
            }

            /// <summary>
            /// Each call makes a separate manager, so later setter calls don't change managers
            /// already built.
            /// </summary>
            public BiometricManager Build()
            {
                return new BiometricManager(this);
            }
        }

        /// <summary>
        /// Passes the sensor's answers on to the app's callback.
        /// </summary>
        private class FingerprintCallback : FingerprintManager.AuthenticationCallback
        {
            private readonly IBiometricCallback _biometricCallback;

            public FingerprintCallback(IBiometricCallback biometricCallback)
            {
                _biometricCallback = biometricCallback;
            }

            /// <summary>
            /// FingerprintState is cast to int so the callback interface needs no Android types; a
            /// null errString is passed on as null.
            /// </summary>
            public override void OnAuthenticationError(FingerprintState errorCode, Java.Lang.ICharSequence errString)
            {
                _biometricCallback.OnAuthenticationError((int)errorCode, errString?.ToString());
            }

            public override void OnAuthenticationFailed()
            {
                _biometricCallback.OnAuthenticationFailed();
            }

            public override void OnAuthenticationHelp(FingerprintState helpCode, Java.Lang.ICharSequence helpString)
            {
                _biometricCallback.OnAuthenticationHelp((int)helpCode, helpString?.ToString());
            }

            /// <summary>
            /// The AuthenticationResult is not passed on; only the success is reported.
            /// </summary>
            public override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
            {
                _biometricCallback.OnAuthenticationSuccessful();
            }
        }
    }
}
