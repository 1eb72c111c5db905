/*
 * Drives the app, started as the launcher starts it, through single device paths: picked files the
 * media service refuses, notification extras passed in at launch, the Back key on the upload
 * status page, and the office-mode idle check on a touch. Each test calls Start to build a fresh
 * AndroidApp, acts through Screen, and reads the outcome from the alert, the navigation stack, the
 * local store or the messages sent. Dispose undoes what would outlive a test in the process: the
 * MessagingCenter subscription and the static office-mode flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AndroidHost;
using Android.Content;
using Android.Widget;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Views;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.AndroidHead
{
    /// <summary>
    /// MainActivity's own rules, on the app started as the launcher starts it.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class MainActivityTests : IDisposable
    {
        /// <summary>
        /// Subscriber key for MessagingCenter. The same instance must be passed to Unsubscribe in
        /// Dispose, or the handler would stay registered for the next test's launch.
        /// </summary>
        private readonly object _subscriber = new object();
        private AndroidApp _app;

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<INotificationManager, NotificationMessage>(_subscriber, AppConstant.MessageRecieved);
            // App.OfficeModeVal is static, so a test that turns it on would leave it on for the
            // next test without this reset.
            App.OfficeModeVal = false;
            // Null-conditional because _app is set only once a test reaches Start.
            _app?.Dispose();
        }

        private void Start(Intent launch = null)
        {
            _app = new AndroidApp(launch);
        }

        private IContainerProvider Container => ((App)Xamarin.Forms.Application.Current).Container;

        private Screen Screen => _app.Screen;

        /// <summary>
        /// Read inside Screen.Run, like the other reads of app state in this class. The last entry
        /// of the navigation stack is the page on show.
        /// </summary>
        private Page TopPage => Screen.Run(() => Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last());

        private string NewFile(string name, int length)
        {
            // The file is zero-filled, so only its name and length vary between tests. That lets
            // the size test aim exactly one byte past a limit.
            var path = Path.Combine(_app.Store.Folder, name);
            File.WriteAllBytes(path, new byte[length]);
            return path;
        }

        [Fact]
        public void GalleryRefusesAFileThatIsNoJpegOrPng()
        {
            Start();
            var published = new List<List<MediaModel>>();
            Screen.Run(() => Container.Resolve<IEventAggregator>().GetEvent<GalleryUploadEvent>().Subscribe(published.Add));

            Screen.Run(() => Container.Resolve<IMediaService>().OpenGallery(1, false));
            Screen.Settle();
            Screen.File(NewFile("scan.gif", 100));

            // The refusal shows as a pending alert with the invalid-type message, and no
            // GalleryUploadEvent is published, so the file never reaches subscribers.
            Assert.Equal(SeafarerResources.InvalidFileType, AlertManager.Pending?.Message);
            Assert.Empty(published);
        }

        [Fact]
        public void PdfPickerRefusesAFileJustOverFiveMegabytes()
        {
            Start();
            var published = new List<List<MediaModel>>();
            Screen.Run(() => Container.Resolve<IEventAggregator>().GetEvent<GalleryUploadEvent>().Subscribe(published.Add));

            Screen.Run(() => Container.Resolve<IMediaService>().PickPdfFile());
            Screen.Settle();
            // 5 * 1024 * 1024 + 1 is 5,242,881 bytes, one over five mebibytes, so the refusal
            // shows the limit sits at or below 5,242,880 bytes.
            Screen.File(NewFile("contract.pdf", 5 * 1024 * 1024 + 1));

            Assert.Equal(SeafarerResources.InvalidFileSize, AlertManager.Pending?.Message);
            Assert.Empty(published);
        }

        [Fact]
        public void LaunchExtrasOfATappedNotificationBecomeTheMessageTheAppReceives()
        {
            NotificationMessage received = null;
            // Subscribed before Start because the message is sent while the activity starts;
            // subscribing afterwards would miss it.
            MessagingCenter.Subscribe<INotificationManager, NotificationMessage>(_subscriber, AppConstant.MessageRecieved, (sender, message) => received = message);
            var launch = new Intent(Intent.ActionMain);
            launch.PutExtra("Action", "MobileAppMessagePage");
            launch.PutExtra("Id", "7");

            Start(launch);

            // The extras arrive as JSON with Action and Id in that order, plus an empty
            // Description that was not among the extras.
            Assert.Equal("{\"Action\":\"MobileAppMessagePage\",\"Id\":\"7\",\"Description\":\"\"}", received?.Data);
        }

        [Fact]
        public void BackIsIgnoredOnTheUploadStatusPage()
        {
            Start();
            Screen.Run(() => ((BaseViewModel)TopPage.BindingContext).Navigation.NavigateAsync(PageLibrary.DocumentUploadStatus));
            Screen.Settle();
            // Counted after Settle, so only toasts raised by the Back presses below could change
            // it.
            int toasts = Toast.Shown.Count;

            // Pressed twice: neither press may pop the page, show a toast or end the activity.
            Screen.Back();
            Screen.Back();

            Assert.IsType<DocUploadStatusPage>(TopPage);
            Assert.Equal(toasts, Toast.Shown.Count);
            Assert.False(Screen.HasEnded);
        }

        [Fact]
        public async Task InOfficeModeATouchAfterAMinuteIdleEndsTheSession()
        {
            Start();
            // Moves off the login page first, so finding it on top at the end can only come from
            // the session ending.
            Screen.Tap("ForgotPassword");
            Assert.IsNotType<LoginSeafarerPage>(TopPage);
            await _app.Store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.SessionToken, SettingValue = "session-1" });
            App.OfficeModeVal = true;
            // Replaces the idle timer with one already reading 61 seconds, just past a minute, so
            // the next touch sees the app as idle.
            App.stopWatch = IdleFor(TimeSpan.FromSeconds(61));

            Screen.Run(() => Screen.Activity.OnUserInteraction());
            Screen.Settle();

            Assert.Null(await _app.Store.Settings.GetSetting(SettingConstants.SessionToken));
            Assert.IsType<LoginSeafarerPage>(TopPage);
        }

        /// <summary>
        /// A stopped stopwatch that has counted the given time.
        /// </summary>
        private static Stopwatch IdleFor(TimeSpan time)
        {
            var stopwatch = new Stopwatch();
            // Writes the stopwatch's private elapsed count, which is held in Stopwatch ticks,
            // hence seconds times Stopwatch.Frequency. For example, 61 s at a frequency of
            // 1,000,000,000 gives 61,000,000,000. The stopwatch is never started, so Elapsed stays
            // at that value.
            typeof(Stopwatch).GetField("_elapsed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stopwatch, (long)(time.TotalSeconds * Stopwatch.Frequency));
            return stopwatch;
        }
    }
}
