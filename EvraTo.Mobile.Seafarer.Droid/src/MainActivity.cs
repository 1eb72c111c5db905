/*
 * Hosts the whole app on Android and wires platform code into the shared Xamarin.Forms app built
 * on Prism. OnCreate initializes the libraries and platform services, builds App with
 * AndroidInitializer, keeps the App's container in _container, and hands any notification payload
 * from the launch intent to AzureNotificationManger. Results from the gallery, document and camera
 * pickers come back through OnActivityResult, which turns each URI into a MediaModel, checks type
 * and size, and publishes the batch through the event aggregator. The static URI and
 * CameraImagePath, set by code elsewhere in this assembly, carry the camera target between the
 * launch of the camera and its result. Back presses and touches are also checked against the page
 * on top of the Forms navigation stack, for exit handling and the office-mode idle logout.
 */
namespace EvraTo.Mobile.Seafarer.Droid
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Database;
    using Android.Gms.Common;
    using Android.Net;
    using Android.OS;
    using Android.Provider;
    using Android.Runtime;
    using Android.Util;
    using Android.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Core.Content.PM;
    using FFImageLoading.Forms.Platform;
    using Plugin.CurrentActivity;
    using Prism;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Services;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using EvraTo.Mobile.Seafarer.Droid.DependencyServices;
    using EvraTo.Mobile.Seafarer.Droid.Helpers;
    using EvraTo.Mobile.Seafarer.Event;
    using EvraTo.Mobile.Seafarer.Interface;
    using EvraTo.Mobile.Seafarer.Models;
    using EvraTo.Mobile.Seafarer.Resources;
    using EvraTo.Mobile.Seafarer.Services.Helpers;
    using EvraTo.Mobile.Seafarer.Services.Services;
    using EvraTo.Mobile.Seafarer.ViewModels;
    using EvraTo.Mobile.Seafarer.Views;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using static Android.Provider.MediaStore;

    /// <summary>
    /// Portrait-only launcher activity; because ScreenSize and Orientation are listed as handled
    /// configuration changes, Android does not recreate the activity when they change.
    /// </summary>
    [Activity(MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Request codes that OnActivityResult compares to tell a gallery pick (100) from a
        /// document pick (101); a camera result is matched against MediaService.CAMERA instead.
        /// </summary>
        public static int OPENGALLERYCODE = 100;
        public static int PDFCode = 101;

        /// <summary>
        /// Assigned from the App's container in OnCreate; OnActivityResult and OnUserInteraction
        /// resolve the dialog service, the event aggregator and the security service through it.
        /// </summary>
        IContainerProvider _container;
        /// <summary>
        /// True for two seconds after a back press that showed the exit toast; a second press
        /// inside that window lets the base class close the activity.
        /// </summary>
        bool _backToExitPressedOnce;

        /// <summary>
        /// Set to the running activity near the start of OnCreate; only this class can change it.
        /// </summary>
        internal static MainActivity Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Camera target URI; the camera branch of OnActivityResult reads it, and GetImageDetails
        /// compares against it to decide whether CameraImagePath may be used.
        /// </summary>
        public static Android.Net.Uri URI { get; internal set; }

        public static string CameraImagePath { get; internal set; }

        /// <summary>
        /// Order matters: constants first, then base.OnCreate, then Forms flags, Forms.Init, the
        /// libraries and services, and only then App and the launch intent's notification payload.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                // Runs first because later steps read ApiUriConstants values such as
                // ListenConnectionString, NotificationHubName, DebugTag and
                // NotificationChannelName.
                ApiUriConstants.InitiatizeApplicationConstants();
                // Assigned before base.OnCreate so the base activity already has the toolbar
                // layout when it sets itself up.
                ToolbarResource = Resource.Layout.toolbar;
                base.OnCreate(bundle);
                MainActivity.Instance = this;

                // Xamarin.Forms only honours feature flags that are set before Forms.Init, so this
                // call has to stay ahead of it.
                Xamarin.Forms.Forms.SetFlags(new[]
                {
                    "CarouselView_Experimental",
                    "SwipeView_Experimental",
                    "Brush_Experimental",
                    "Shapes_Experimental",
                    "Expander_Experimental",
               });
                Xamarin.Forms.Forms.Init(this, bundle);
                CachedImageRenderer.Init(true);

                ChatService.Init(this, ApplicationContext, Application);
                CrossCurrentActivity.Current.Init(this, bundle);
                MediaService.Init(this, bundle);
                BiometricService.Init(this, bundle);
                AppUpdate.Init(this, bundle);

                Xamarin.Essentials.Platform.Init(this, bundle);
                CrossCurrentActivity.Current.Init(this, bundle);
                DLToolkit.Forms.Controls.FlowListView.Init();
                AzureNotificationManger.Initialize(this, ApiUriConstants.ListenConnectionString, ApiUriConstants.NotificationHubName);

                Rg.Plugins.Popup.Popup.Init(this, bundle);

                // Gives App a callback that ends this process by its own process id.
                App.Init(() => Process.KillProcess(Process.MyPid()));
                // Prism calls AndroidInitializer.RegisterTypes while building App, so the platform
                // services are registered before LoadApplication.
                var app = new App(new AndroidInitializer());
                _container = app.Container;
                LoadApplication(app);
                // A plain "message" extra is used as it is. Without one, but with other extras, a
                // JSON string is built from Action, Id and Description; for example Action "Open"
                // and Id "7" give {"Action":"Open","Id":"7","Description":""} when Description is
                // missing, because a null interpolates as empty text.
                var message = Intent.GetStringExtra("message");
                if (string.IsNullOrWhiteSpace(message) && Intent.Extras != null)
                {
                    NotificationMessage notificationMessage = new NotificationMessage();
                    var Action = Intent.GetStringExtra("Action");
                    var Id = Intent.GetStringExtra("Id");
                    var Description = Intent.GetStringExtra("Description");
                    notificationMessage.Data = $"{{\"Action\":\"{Action}\",\"Id\":\"{Id}\",\"Description\":\"{Description}\"}}";
                    notificationMessage.TimeStamp = DateTime.Now;
                    message = notificationMessage.ToString();
                }

                if (!string.IsNullOrWhiteSpace(message))
                {
                    // Runs only when the launch intent carried something, either the raw message
                    // or the text built from the notification's extras.
                    AzureNotificationManger.Current.InvokeNotificationAction(message);
                }

                // Only logs the result; startup goes on without Play Services.
                if (!IsPlayServiceAvailable())
                {
                    Log.Debug(ApiUriConstants.DebugTag, "This device does not have Google Play Services and cannot receive push notifications.");
                }

                // Runs on every launch, after the app has been loaded.
                CreateNotificationChannel();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            if (intent.Extras != null)
            {
                var message = intent.GetStringExtra("message");
            }

            base.OnNewIntent(intent);
        }

        /// <summary>
        /// Returns true only for ConnectionResult.Success. For any other code it logs the Play
        /// Services error text when the error is user-resolvable, or a generic line otherwise, and
        /// returns false without showing any dialog.
        /// </summary>
        bool IsPlayServiceAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Log.Debug(ApiUriConstants.DebugTag, GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    Log.Debug(ApiUriConstants.DebugTag, "This device is not supported");
                }
                return false;

            }
            else
                return true;

        }

        private void CreateNotificationChannel()
        {
            // Notification channels exist from API level 26 on; below that nothing is created.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                // The same constant serves as both id and name, so notifications must be posted to
                // this id to land on this channel. Creating a channel again with an existing id
                // leaves the importance already set on the device unchanged.
                var channelId = ApiUriConstants.NotificationChannelName;
                var channelName = ApiUriConstants.NotificationChannelName;
                var channelDescription = string.Empty;
                var channel = new NotificationChannel(channelId, channelName, NotificationImportance.Max)
                {
                    Description = channelDescription
                };
                channel.EnableLights(true);
                channel.EnableVibration(true);
                var notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        /// <summary>
        /// Every result goes to the base class and to AppUpdate first. After that, only results
        /// with Result.Ok are processed; any other result just clears the busy flag on the current
        /// page.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            AppUpdate.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                // Gallery data collection
                if (requestCode == OPENGALLERYCODE)
                {
                    var listResults = new List<MediaModel>();
                    if (data != null)
                    {
                        // ClipData holds several picked items; when it is null, the single pick is
                        // in data.Data.
                        var clipData = data.ClipData;
                        if (clipData != null)
                        {
                            for (int i = 0; i < clipData.ItemCount; i++)
                            {
                                var uri = clipData.GetItemAt(i).Uri;
                                // A URI that resolves to no path gives null and is left out of the
                                // batch without any message.
                                var result = GetImageDetails(uri);
                                if (result != null)
                                {
                                    listResults.Add(result);
                                }
                            }
                        }
                        else
                        {
                            var uri = data.Data;
                            var result = GetImageDetails(data.Data);
                            if (result != null)
                            {
                                listResults.Add(result);
                            }
                        }
                        // One bad file rejects the whole batch. For example, picking a.jpg and
                        // b.gif clears both, shows the invalid-type alert and publishes nothing.
                        // Extensions are lowercased in GetImageDetails, so ".JPG" passes.
                        string[] validExtension = { ".jpeg", ".jpg", ".png" };
                        var extensionResult = listResults.Where(a => !validExtension.Contains(a.FileExtension)).ToList();
                        if (extensionResult != null && extensionResult.Count > 0)
                        {
                            listResults.Clear();
                            await _container.Resolve<IPageDialogService>().DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.InvalidFileType, SeafarerResources.ButtonOk);
                            SwitchOffBusyIndicator();
                            return;
                        }
                        // 5242880 is 5 × 1024 × 1024 bytes. A file of 5242881 bytes rejects the
                        // whole batch, while one of exactly 5242880 bytes is accepted.
                        var maxFileSize = 5242880;
                        var fileSizeResult = listResults.Where(a => (a.ImageBytes.Length > maxFileSize)).ToList();
                        if (fileSizeResult != null && fileSizeResult.Count > 0)
                        {
                            listResults.Clear();
                            await _container.Resolve<IPageDialogService>().DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.InvalidFileSize, SeafarerResources.ButtonOk);
                            SwitchOffBusyIndicator();
                            return;
                        }
                        // Can publish an empty list when no pick resolved to a path. When data is
                        // null, nothing is published at all.
                        _container.Resolve<IEventAggregator>().GetEvent<GalleryUploadEvent>().Publish(listResults);
                    }
                }
                // PDF data collection
                if (requestCode == PDFCode)
                {
                    // Same as the gallery branch, except that each document is copied to a local
                    // file by GetPDFDetails and only ".pdf" is allowed. It publishes on the same
                    // GalleryUploadEvent.
                    var listResults = new List<MediaModel>();
                    if (data != null)
                    {
                        var clipData = data.ClipData;
                        if (clipData != null)
                        {
                            for (int i = 0; i < clipData.ItemCount; i++)
                            {
                                var uri = clipData.GetItemAt(i).Uri;
                                var result = GetPDFDetails(uri);
                                if (result != null)
                                {
                                    listResults.Add(result);
                                }
                            }
                        }
                        else
                        {
                            var uri = data.Data;
                            var result = GetPDFDetails(data.Data);
                            if (result != null)
                            {
                                listResults.Add(result);
                            }
                        }
                        string[] validExtension = { ".pdf" };
                        var extensionResult = listResults.Where(a => !validExtension.Contains(a.FileExtension)).ToList();
                        if (extensionResult != null && extensionResult.Count > 0)
                        {
                            listResults.Clear();
                            await this._container.Resolve<IPageDialogService>().DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.InvalidFileType, SeafarerResources.ButtonOk);
                            SwitchOffBusyIndicator();
                            return;
                        }
                        // Same 5 × 1024 × 1024 byte limit, measured on the bytes GetPDFBytes read
                        // from the local copy.
                        var maxFileSize = 5242880;
                        var fileSizeResult = listResults.Where(a => (a.ImageBytes.Length > maxFileSize)).ToList();
                        if (fileSizeResult != null && fileSizeResult.Count > 0)
                        {
                            listResults.Clear();
                            await _container.Resolve<IPageDialogService>().DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.InvalidFileSize, SeafarerResources.ButtonOk);
                            SwitchOffBusyIndicator();
                            return;
                        }
                        _container.Resolve<IEventAggregator>().GetEvent<GalleryUploadEvent>().Publish(listResults);
                    }
                }
                // Camera data collection
                if (requestCode == MediaService.CAMERA)
                {
                    var listResults = new List<MediaModel>();
                    var result = GetImageDetails(URI);
                    if (result != null)
                    {
                        listResults.Add(result);
                    }
                    _container.Resolve<IEventAggregator>().GetEvent<CameraCaptureEvent>().Publish(listResults);
                }
            }
            else
            {
                SwitchOffBusyIndicator();
            }
        }

        /// <summary>
        /// Takes the last page on the main page's navigation stack and sets Busy to false on its
        /// view model.
        /// </summary>
        private void SwitchOffBusyIndicator()
        {
            var page = Xamarin.Forms.Application.Current?.MainPage?.Navigation.NavigationStack.LastOrDefault();
            if (page != null)
            {
                (page.BindingContext as BaseViewModel).Busy = false;
            }
        }

        //for camera image path
        private MediaModel GetImageDetails(Android.Net.Uri uri)
        {
            // When the camera URI cannot be resolved, the last camera path is used instead.
            var imagePath = GetRealPathFromURI(uri);
            MediaModel metadata = null;
            // object.Equals is used so that a null uri or a null URI can be compared without
            // throwing. The fallback applies only to the camera target, so a gallery URI that
            // fails to resolve still gives null.
            if (imagePath == null && Equals(uri, URI))
            {
                imagePath = CameraImagePath;
            }
            if (imagePath != null)
            {
                // FileInfo is built from the bare file name only to read its Extension, which is
                // lowercased so that ".PNG" matches ".png".
                var fileName = Path.GetFileName(imagePath);
                var imageBytes = ImageHelpers.GetImageBytes(imagePath);
                FileInfo fileInfo = new FileInfo(fileName);
                // A file-based image source for showing a preview; documents get a null FileSource
                // instead.
                var imageSource = ImageSource.FromFile(imagePath);
                metadata = new MediaModel() { FileName = fileName, FilePath = imagePath, ImageBytes = imageBytes, FileSource = imageSource, FileExtension = fileInfo.Extension.ToLower() };
            }
            return metadata;
        }
        // FOR GETTING PDF
        private MediaModel GetPDFDetails(Android.Net.Uri uri)
        {
            // getfile copies the document behind the URI into a new local file, so the path
            // returned here is that copy and not the source.
            var imagePath = getfile(uri);
            MediaModel metadata = null;
            if (imagePath == null)
            {
                imagePath = CameraImagePath;
            }
            if (imagePath != null)
            {
                var fileName = Path.GetFileName(imagePath);
                var imageBytes = ImageHelpers.GetPDFBytes(imagePath);
                FileInfo fileInfo = new FileInfo(fileName);
                metadata = new MediaModel() { FileName = fileName, FilePath = imagePath, ImageBytes = imageBytes, FileSource = null, FileExtension = fileInfo.Extension.ToLower() };
            }
            return metadata;
        }

        /// <summary>
        /// Creates a new temp file in CacheDir when external storage is mounted, and in FilesDir
        /// otherwise, then copies the content stream behind the URI into it and returns the
        /// absolute path. Java's CreateTempFile adds a unique part between the timestamp prefix and
        /// ".pdf", so two calls in the same second do not collide.
        /// </summary>
        public string getfile(Android.Net.Uri uri)
        {
            string timeStamp = new Java.Text.SimpleDateFormat("YYYYHHDD_HHmmss").Format(new Java.Util.Date());

            var state = Android.OS.Environment.ExternalStorageState;
            Java.IO.File mediaStorageDir;
            // Copies go to the app-private cache when external storage is mounted, otherwise
            // to app-private files.
            if (Android.OS.Environment.MediaMounted.Equals(state))
            {
                // We can read and write the media
                mediaStorageDir = this.CacheDir;
            }
            else
            {
                // Load another directory, probably local memory
                mediaStorageDir = this.FilesDir;
            }

            // CreateTempFile leaves an empty file on disk; File.Create then opens the same path
            // and truncates it before writing.
            var path = Java.IO.File.CreateTempFile(timeStamp, ".pdf", mediaStorageDir);

            var documentPath = path.AbsolutePath;
            using (Stream input = this.ContentResolver.OpenInputStream(uri))
            {
                using (FileStream output = File.Create(documentPath))
                {
                    // Copies in 1024-byte chunks until Read returns 0 at the end of the stream,
                    // writing only the count actually read each time.
                    byte[] buffer = new byte[1024];
                    int read;
                    while ((read = input.Read(buffer, 0, 1024)) > 0)
                    {
                        output.Write(buffer, 0, read);
                    }
                }
            }
            return documentPath;
        }

        /// <summary>
        /// First asks the content provider for its "_data" column. If that column is absent, it
        /// takes the number after ':' in the document id, for example "image:42" gives "42", and
        /// looks it up by _id in the internal MediaStore images, then in the external ones. Any
        /// exception, such as an id without ':', gives null.
        /// </summary>
        public string GetRealPathFromURI(Android.Net.Uri contentURI)
        {
            try
            {
                ICursor cursor = null;
                string filePath = "";
                cursor = this.ContentResolver.Query(contentURI, null, null, null, null);
                cursor.MoveToFirst();
                int column_index = cursor.GetColumnIndex("_data");
                // When "_data" exists but holds an empty value, the empty string is returned, not
                // null.
                if (column_index != -1)
                {
                    filePath = cursor.GetString(column_index);
                }
                else
                {
                    ICursor cursor2 = null;
                    string id = DocumentsContract.GetDocumentId(contentURI).Split(':')[1];
                    string sel = "_id=?";
                    string[] project = { "_data" };
                    cursor2 = this.ContentResolver.Query(Android.Provider.MediaStore.Images.Media.InternalContentUri, project, sel, new string[] { id }, null);
                    // The external table is queried only when the internal one has no row for this
                    // id.
                    if (cursor2.Count == 0)
                    {
                        cursor2 = this.ContentResolver.Query(Android.Provider.MediaStore.Images.Media.ExternalContentUri, project, sel, new string[] { id }, null);
                    }
                    int column_index2 = cursor2.GetColumnIndexOrThrow("_data");
                    cursor2.MoveToFirst();
                    filePath = cursor2.GetString(column_index2);
                }
                return filePath;
            }
            catch (Exception)
            {
            }
            return null;
        }


        /// <summary>
        /// Passes permission results to Xamarin.Essentials and to Plugin.Permissions, so both
        /// libraries can finish their pending requests, then to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Set back to true on each back press; only DocUploadListPage turns it off for that press.
        /// </summary>
        bool _showExitMessage = true;
        /// <summary>
        /// First press on an ordinary page shows "Tap again to exit" and arms the flag; a second
        /// press within 2000 ms calls base.OnBackPressed. Some pages, or an active status view,
        /// swallow the press entirely.
        /// </summary>
        public override void OnBackPressed()
        {

            var page = Xamarin.Forms.Application.Current?.MainPage?.Navigation.NavigationStack.LastOrDefault();
            _showExitMessage = true;
            if (page != null)
            {
                // Clears the view model's navigation stack and suppresses the toast. If the flag
                // is still armed from an earlier press, the code below still exits.
                if (page.GetType() == typeof(DocUploadListPage))
                {
                    (page.BindingContext as BaseViewModel).ClearNavigationStack();
                    _showExitMessage = false;
                }
                // Back is ignored on these pages.
                if (page.GetType() == typeof(DocUploadStatusPage) || page.GetType() == typeof(TermsAndConditionsPage) || page.GetType() == typeof(DataConsentPage))
                    return;
                var vm = page.BindingContext as SeafarerBaseViewModel;
                // While the view model shows its status view, back does nothing.
                if (vm != null && vm.StatusVisibility) return;
            }

            if (_backToExitPressedOnce)
            {
                base.OnBackPressed();
            }
            else
            {
                if (_showExitMessage)
                {
                    _backToExitPressedOnce = true;
                    Toast.MakeText(this, "Tap again to exit", ToastLength.Short).Show();
                    // Disarms the flag 2000 ms later, so a second press after that shows the toast
                    // again.
                    new Handler().PostDelayed(() => { _backToExitPressedOnce = false; }, 2000);
                }
            }
        }

        /// <summary>
        /// Office-mode idle logout. For example, a touch after 1.5 minutes on any page but the
        /// login page ends the session and navigates to login. A touch under one minute restarts
        /// the clock from zero. At one minute or more with office mode off, the clock keeps
        /// running. Exceptions are swallowed.
        /// </summary>
        public override async void OnUserInteraction()
        {
            try
            {
                var page = Xamarin.Forms.Application.Current?.MainPage?.Navigation.NavigationStack.LastOrDefault();

                // The page is matched by its type name as a string, not by type.
                if (page != null && page.GetType().Name != "LoginSeafarerPage" && App.stopWatch.Elapsed.TotalMinutes >= 1 && App.OfficeModeVal)
                {
                    await _container.Resolve<ISecurityService>().EndSession();
                    // The idle time is spent, as App.OfficeMode's caller does after its logout; else
                    // every touch on the login page would end the session again.
                    App.stopWatch.Reset();
                    App.IsSessionOut = true;
                    await (page.BindingContext as BaseViewModel).Navigation.NavigateAsync("LoginSeafarerPage");
                    return;
                }
                else if (App.stopWatch.Elapsed.TotalMinutes < 1 && page != null && page.GetType().Name != "LoginSeafarerPage")
                {
                    // Stopwatch.Reset also stops the clock, so IsRunning is false here and Start
                    // always runs.
                    App.stopWatch.Reset();
                    if (!App.stopWatch.IsRunning)
                        App.stopWatch.Start();
                }
                page = null;
            }
            catch (Exception)
            {
            }
            // Reached on every path except the logout, which returns before it.
            base.OnUserInteraction();

        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public static void SetAlarmForBackgroundServices(Context context)
        {
        }

        /// <summary>
        /// Prism calls RegisterTypes while App is being built. Register creates a new instance on
        /// each Resolve rather than sharing one.
        /// </summary>
        public class AndroidInitializer : IPlatformInitializer
        {
            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
                containerRegistry.Register<IMediaService, MediaService>();
                containerRegistry.Register<IFileDownloader, AndroidFileDownloader>();
                containerRegistry.Register<IChatService, ChatService>();
                containerRegistry.Register<IBiometric, BiometricService>();
                containerRegistry.Register<INotificationManager, AzureNotificationManger>();
                containerRegistry.Register<IAppUpdate, AppUpdate>();
                containerRegistry.Register<IStatusBar, StatusBarImplementation>();
                containerRegistry.Register<IImageCompressionService, ImageCompression>();

                containerRegistry.Register<IWalletService, WalletService>();
            }
        }
    }
}
