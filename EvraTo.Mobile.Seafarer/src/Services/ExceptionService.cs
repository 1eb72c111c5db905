/*
 * Sends errors and activity to App Center Analytics and shows errors that are not silent in an
 * alert. Fatal and Error go through Track, which writes to debug output and then calls Info with
 * the source, exception type name and message. Info starts each event's properties from the traits
 * Identify last stored, so events sent before Identify carry no user.
 */
using System;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Resources;
using Microsoft.AppCenter.Analytics;
using Prism.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Services
{
    /// <summary>
    /// Reports the app's errors and activity as analytics events (with the traits of the user
    /// last identified) and shows an error to the user unless it is silent.
    /// </summary>
    public class ExceptionService : IExceptionService
    {
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Each Identify call replaces these traits, and every Info call copies them into its
        /// event.
        /// </summary>
        private readonly Dictionary<string, string> _traits = new Dictionary<string, string>();

        public ExceptionService(IPageDialogService pageDialogService)
        {
            _pageDialogService = pageDialogService;
        }

        public void Fatal(string log, Exception ex)
        {
            Track("Fatal", log, ex);
        }

        public void Error(string log, Exception ex, bool silent = false)
        {
            Track("Error", log, ex);
            if (!silent)
            {
                // The alert is queued on the UI thread, so Error can be called from any thread and
                // returns without waiting for the alert.
                Device.BeginInvokeOnMainThread(async () =>
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, ex?.Message, "OK"));
            }
        }

        public void Debug(string log)
        {
            System.Diagnostics.Debug.WriteLine(log);
        }

        public void Info(string activity, IDictionary<string, string> log)
        {
            // Entries from the log are written after the traits, so a log key that matches a trait
            // key replaces the trait's value in this event only.
            var properties = new Dictionary<string, string>(_traits);
            if (log != null)
            {
                foreach (var item in log)
                    properties[item.Key] = item.Value;
            }
            Analytics.TrackEvent(activity, properties);
        }

        public void Identify(string username, IDictionary<string, string> traits)
        {
            _traits.Clear();
            // "User" is set before the given traits, so a trait named "User" replaces the
            // username.
            _traits["User"] = username;
            if (traits != null)
            {
                foreach (var item in traits)
                    _traits[item.Key] = item.Value;
            }
        }

        private void Track(string level, string log, Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"{level} {log}: {ex}");
            Info(level, new Dictionary<string, string>
            {
                { "Source", log },
                { "Exception", ex?.GetType().Name },
                { "Message", ex?.Message }
            });
        }
    }
}
