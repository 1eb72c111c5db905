/*
 * Implements IMediaService on Android. It opens the image gallery, launches the camera or opens a
 * PDF picker, each time checking a runtime permission first and then starting another activity for
 * a result. On API 33 and above, permissions go through Xamarin.Essentials; below that, they go
 * through Plugin.Permissions' Storage and Camera permissions. None of these methods returns the
 * picked media: they only start activities under request codes from MainActivity or CAMERA.
 * TakePhoto also leaves the target Uri and file path in MainActivity's static fields. The static
 * Instance must be set by Init before TakePhoto runs, while OpenGallery and PickPdfFile start
 * their pickers from Xamarin.Forms' Forms.Context.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using AndroidX.Core.Content;
using Java.IO;
using Java.Text;
using Java.Util;
using Plugin.Permissions.Abstractions;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Essentials;
using Platform = Xamarin.Essentials.Platform;
using FileProvider = AndroidX.Core.Content.FileProvider;

namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Instances hold no state of their own; everything shared lives in the static Instance and
    /// CAMERA members and in the MainActivity fields that TakePhoto writes.
    /// </summary>
    public class MediaService : Java.Lang.Object, IMediaService
    {
       /// <summary>
       /// Activity registered through Init and used by TakePhoto and several toasts; TakePhoto
       /// calls StartActivityForResult on it, which throws NullReferenceException if Init has not
       /// run.
       /// </summary>
       public static Android.App.Activity Instance
        {
            get;
            set;
        }
        /// <summary>
        /// Request code for the camera capture, so the activity result for the picture arrives
        /// tagged 201.
        /// </summary>
        public static int CAMERA = 201;
        /// <summary>
        /// Compared after lowercasing both sides, so a Build.Manufacturer of "HUAWEI" or "huawei"
        /// both match.
        /// </summary>
        private static readonly string HUAWEI_MANUFACTURER = "Huawei";

        /// <summary>
        /// Returns a content Uri for the file through FileProvider. Only a Huawei device below N
        /// (API 23 or lower) gets a second chance: if FileProvider throws, a plain file Uri is
        /// returned instead.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, File file)
        {
            if (HUAWEI_MANUFACTURER.ToLower().Equals(Build.Manufacturer.ToLower()) && Build.VERSION.SdkInt < BuildVersionCodes.N)
            {
                Log.Warn("", "Using a Huawei device on pre-N. Increased likelihood of failure...");
                try
                {
                    return FileProvider.GetUriForFile(context, authority, file);
                }
                catch (System.Exception ex)
                {
                    Log.Warn("", "Returning Uri.fromFile to avoid Huawei 'external-files-path' bug", ex);
                    return Android.Net.Uri.FromFile(file);
                }
            }
            // On every other device, FileProvider errors, such as a file outside the provider's
            // configured paths, propagate to the caller.
            return FileProvider.GetUriForFile(context, authority, file);
        }

        /// <summary>
        /// Checks permission, shows a toast with the image limit, then opens a chooser for images
        /// under MainActivity.OPENGALLERYCODE; isSelectmultiple decides whether several images may
        /// be picked.
        /// </summary>
        public async Task OpenGallery(int maxCount, bool isSelectmultiple)
        {
            try
            {
                Context mContext = Xamarin.Forms.Forms.Context;
                // SV2 is API 32, so this branch covers API 33 and newer.
                if (Build.VERSION.SdkInt > BuildVersionCodes.SV2)
                {
                    Xamarin.Essentials.PermissionStatus status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Media>();

                    if (status != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        if (Xamarin.Essentials.Permissions.ShouldShowRationale<Xamarin.Essentials.Permissions.Media>())
                        {
                            Android.Widget.Toast.MakeText((Context)Instance, SeafarerResources.CameraPermission, Android.Widget.ToastLength.Long).Show();

                        }

                        status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Media>();
                        // The status used below comes from this second check; the value returned
                        // by RequestAsync is overwritten.
                        status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Media>();
                    }

                    if (status == Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        // maxCount only fills this message; nothing passed to the picker limits
                        // how many images can be chosen.
                        string textToShow = string.Format(SeafarerResources.MaximumImage, maxCount);
                        Android.Widget.Toast.MakeText(mContext, textToShow, Android.Widget.ToastLength.Long).Show();
                        Intent i = new Intent(Intent.ActionPick);
                        i.SetType("image/*");
                        i.PutExtra(Intent.ExtraAllowMultiple, isSelectmultiple);
                        i.PutExtra(Intent.ActionSendMultiple, isSelectmultiple);

                        // Replaces the ActionPick set in the constructor, so the chooser is built
                        // around a GET_CONTENT intent.
                        i.SetAction(Intent.ActionGetContent);
                        ((Android.App.Activity)mContext).StartActivityForResult(Intent.CreateChooser(i, SeafarerResources.SelectPhoto), MainActivity.OPENGALLERYCODE);
                    }
                    else if (status != Xamarin.Essentials.PermissionStatus.Unknown)
                    {
                        // Unknown shows nothing; every other non-granted status shows this toast.
                        Android.Widget.Toast.MakeText(mContext, SeafarerResources.PermissionDenied, Android.Widget.ToastLength.Long).Show();
                    }
                }
                else
                {
                    // Below API 33 the gallery is gated on the Plugin's Storage permission instead
                    // of Media.
                    var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                        {
                            Android.Widget.Toast.MakeText(mContext, SeafarerResources.StoragePermission, Android.Widget.ToastLength.Long).Show();

                        }

                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                        // The request returns a dictionary keyed by permission, so the new status
                        // is read back from it.
                        status = results[Permission.Storage];
                    }

                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        string textToShow = string.Format(SeafarerResources.MaximumImage, maxCount);
                        Android.Widget.Toast.MakeText(mContext, textToShow, Android.Widget.ToastLength.Long).Show();
                        Intent i = new Intent(Intent.ActionPick);
                        i.SetType("image/*");
                        i.PutExtra(Intent.ExtraAllowMultiple, isSelectmultiple);
                        i.PutExtra(Intent.ActionSendMultiple, isSelectmultiple);

                        i.SetAction(Intent.ActionGetContent);
                        ((Android.App.Activity)mContext).StartActivityForResult(Intent.CreateChooser(i, SeafarerResources.SelectPhoto), MainActivity.OPENGALLERYCODE);
                    }
                    else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                    {
                        Android.Widget.Toast.MakeText(mContext, SeafarerResources.PermissionDenied, Android.Widget.ToastLength.Long).Show();
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Exceptions stop here and are not rethrown, so the returned Task completes
                // normally and the caller gets no signal of failure.
                string str = ex.Message;
            }
        }

        /// <summary>
        /// Must run before TakePhoto; each call replaces the stored activity, and
        /// savedInstanceState is not used.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle savedInstanceState)
        {
            Instance = activity;
        }

        /// <summary>
        /// Gets camera permission and creates an empty .jpg to receive the picture. It then starts
        /// the capture activity on Instance with request code CAMERA. Any exception is logged and
        /// rethrown, unlike in the gallery and PDF methods.
        /// </summary>
        public async Task TakePhoto()
        {
            try
            {
                Intent intent = null;
                if (Build.VERSION.SdkInt > BuildVersionCodes.SV2)
                {
                    Xamarin.Essentials.PermissionStatus status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();

                    if (status != Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        if (Xamarin.Essentials.Permissions.ShouldShowRationale<Xamarin.Essentials.Permissions.Camera>())
                        {
                            Android.Widget.Toast.MakeText((Context)Instance, SeafarerResources.CameraPermission, Android.Widget.ToastLength.Long).Show();
                        }

                        status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                        // As in OpenGallery, the status comes from a fresh check after the
                        // request.
                        status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                    }

                    if (status == Xamarin.Essentials.PermissionStatus.Granted)
                    {
                        intent = new Intent(MediaStore.ActionImageCapture);
                        Java.IO.File file = null;
                        // CreateImageFileAsync runs its own storage or media permission check, so
                        // one photo can lead to two permission prompts; it returns null when that
                        // permission is refused.
                        file = await CreateImageFileAsync((Android.App.Activity)Instance);
                        if (file != null)
                        {
                            Android.Net.Uri uri = null;
                            // The authority is the package name plus ".fileprovider" and must
                            // match a FileProvider declared for the app, or FileProvider throws.
                            uri = GetUriForFile((Android.App.Activity)Instance, Xamarin.Essentials.AppInfo.PackageName + ".fileprovider", file);
                            // Stored before the camera starts. With ExtraOutput set, the camera
                            // app writes the full picture to this Uri rather than returning it in
                            // the result intent.
                            MainActivity.URI = uri;
                            intent.PutExtra(MediaStore.ExtraOutput, uri);
                            MainActivity.CameraImagePath = file.AbsolutePath;

                            // Started on Instance, not on Forms.Context as the pickers are.
                            Instance.StartActivityForResult(intent, CAMERA);
                        }
                    }
                    else
                    {
                        // Unlike OpenGallery, this toast also appears when the status is Unknown.
                        Android.Widget.Toast.MakeText((Context)Instance, SeafarerResources.CameraPermission, Android.Widget.ToastLength.Long).Show();
                    }
                }
                else
                {
                    // Below API 33 the flow is the same, using the Plugin's Camera permission.
                    var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                        {
                            Android.Widget.Toast.MakeText((Context)Instance, SeafarerResources.StoragePermission, Android.Widget.ToastLength.Long).Show();

                        }

                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                        status = results[Permission.Camera];
                    }

                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        intent = new Intent(MediaStore.ActionImageCapture);
                        Java.IO.File file = null;
                        file = await CreateImageFileAsync((Android.App.Activity)Instance);
                        if (file != null)
                        {
                            Android.Net.Uri uri = null;
                            uri = GetUriForFile((Android.App.Activity)Instance, Xamarin.Essentials.AppInfo.PackageName + ".fileprovider", file);
                            MainActivity.URI = uri;
                            intent.PutExtra(MediaStore.ExtraOutput, uri);
                            MainActivity.CameraImagePath = file.AbsolutePath;

                            Instance.StartActivityForResult(intent, CAMERA);
                        }
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText((Context)Instance, SeafarerResources.CameraPermission, Android.Widget.ToastLength.Long).Show();
                    }
                }

            }

            catch (System.Exception e)
            {
                // The log tag is built from the exception type, for example "OpenCameraError
                // Java.IO.IOException"; the exception then propagates to the caller.
                Log.Debug("OpenCameraError " + e.GetType().ToString(), e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Returns a new empty .jpg file in the public Pictures directory, or in the activity's
        /// FilesDir when external storage is not mounted. It returns null after a toast when
        /// storage or media permission is refused.
        /// </summary>
        private async System.Threading.Tasks.Task<Java.IO.File> CreateImageFileAsync(Android.App.Activity mContext)
        {
            if (Build.VERSION.SdkInt > BuildVersionCodes.SV2)
            {
                Xamarin.Essentials.PermissionStatus Storagestatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Media>();

                if (Storagestatus != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    if (Xamarin.Essentials.Permissions.ShouldShowRationale<Xamarin.Essentials.Permissions.Media>())
                    {
                        Android.Widget.Toast.MakeText((Context)Instance, SeafarerResources.CameraPermission, Android.Widget.ToastLength.Long).Show();

                    }

                    Storagestatus = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Media>();
                    Storagestatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Media>();
                }

                if (Storagestatus == Xamarin.Essentials.PermissionStatus.Granted)
                {
                    // The formatted current time becomes the temp file's name prefix.
                    var timeStamp = new SimpleDateFormat("YYYYHHDD_HHmmss").Format(new Date());

                    string extStorageState = Android.OS.Environment.ExternalStorageState;
                    Java.IO.File path;
                    if (Android.OS.Environment.MediaMounted.Equals(extStorageState))
                    {
                        // Used only when the storage state equals MediaMounted; any other state,
                        // such as read-only or removed, falls through to internal storage.
                        path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
                    }
                    else
                    {
                        // FilesDir is private to the app and needs no storage permission.
                        path = mContext.FilesDir;
                    }

                    // CreateTempFile inserts generated digits between the prefix and ".jpg" and
                    // creates the empty file on disk; an IOException here propagates through
                    // TakePhoto's catch.
                    return File.CreateTempFile(timeStamp, ".jpg", path);
                }
                else
                {
                    Android.Widget.Toast.MakeText((Context)Instance, SeafarerResources.StoragePermission, Android.Widget.ToastLength.Long).Show();
                    // A null result makes TakePhoto skip the capture without a further toast.
                    return null;
                }
            }
            else
            {
                // Used only for the rationale toast in this branch.
                Context formsContext = Xamarin.Forms.Forms.Context;

                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        Android.Widget.Toast.MakeText(formsContext, SeafarerResources.StoragePermission, Android.Widget.ToastLength.Long).Show();

                    }

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    status = results[Permission.Storage];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var timeStamp = new SimpleDateFormat("YYYYHHDD_HHmmss").Format(new Date());

                    string extStorageState = Android.OS.Environment.ExternalStorageState;
                    Java.IO.File path;
                    if (Android.OS.Environment.MediaMounted.Equals(extStorageState))
                    {
                        path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures);
                    }
                    else
                    {
                        // Uses the activity parameter, not formsContext.
                        path = mContext.FilesDir;
                    }

                    return File.CreateTempFile(timeStamp, ".jpg", path);
                }
                else
                {
                    // The denial toast uses Instance, while the rationale toast above uses
                    // formsContext.
                    Android.Widget.Toast.MakeText((Context)Instance, SeafarerResources.StoragePermission, Android.Widget.ToastLength.Long).Show();
                    return null;
                }
            }
        }

        /// <summary>
        /// Below API 33 this uses the Plugin Storage permission; on newer versions the picker
        /// needs no storage permission, so none is checked. It picks one PDF, with the result delivered under
        /// MainActivity.PDFCode, and exceptions are swallowed.
        /// </summary>
        public async Task PickPdfFile()
        {
            try
            {
                Context mContext = Xamarin.Forms.Forms.Context;

                // On API 33 and newer the status starts as Granted, so the request block below is
                // skipped.
                var status = Build.VERSION.SdkInt > BuildVersionCodes.SV2 ? Plugin.Permissions.Abstractions.PermissionStatus.Granted : await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        Android.Widget.Toast.MakeText(mContext, SeafarerResources.StoragePermission, Android.Widget.ToastLength.Long).Show();

                    }

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    status = results[Permission.Storage];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    Intent intent = new Intent(Intent.ActionPick);
                    intent.SetType("application/pdf");
                    intent.PutExtra(Intent.ExtraAllowMultiple, false);
                    intent.PutExtra(Intent.ActionSendMultiple, false);
                    intent.SetAction(Intent.ActionGetContent);
                    ((Android.App.Activity)mContext).StartActivityForResult(Intent.CreateChooser(intent, "Select PDF file"), MainActivity.PDFCode);
                }
                else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    // As in OpenGallery, an Unknown status ends silently without a toast.
                    Android.Widget.Toast.MakeText(mContext, SeafarerResources.PermissionDenied, Android.Widget.ToastLength.Long).Show();
                }
            }
            catch (System.Exception ex)
            {
                // The message is read into a local that is never used, so failures are invisible
                // to the caller.
                string str = ex.Message;
            }
        }
    }
}
