/*
 * Saves a caller's stream as a file in a Seafarer folder under the public Downloads directory and
 * opens saved files with an app the system offers. DownloadFile gets the folder from
 * CheckAndCreateLocalPath, copies the stream into a new file there and remembers that path.
 * ShowMediaFile falls back to the remembered path when given none, so it depends on an earlier
 * successful DownloadFile on the same instance.
 */
using System.IO;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Interface;
using Android.Content;
using Android.Webkit;
using Java.IO;
using static System.Net.Mime.MediaTypeNames;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Android.Preferences;
using Android.Graphics;
using System;
using System.Net.Http;
using EvraTo.Mobile.Seafarer.Droid.DependencyServices;
using Org.Apache.Http.Impl.Client;
using Org.Apache.Http.Client.Methods;
using Android.Media;


[assembly: Xamarin.Forms.Dependency(typeof(AndroidFileDownloader))]
namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Android file downloader.
    /// </summary>
    public class AndroidFileDownloader : IFileDownloader
    {
        string pathToNewFolder = string.Empty;
        /// <summary>
        /// Path of the most recent file written by DownloadFile; ShowMediaFile uses it when called
        /// with a blank path.
        /// </summary>
        string pathToNewFile = string.Empty;

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <returns>The file.</returns>
        /// <param name="stream">Stream.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="extension">Extension.</param>
        public async Task<string> DownloadFile(Stream stream, string fileName, string extension)
        {
            try
            {


                pathToNewFolder = CheckAndCreateLocalPath();
                // The file name is joined to the folder exactly as given, e.g. 'report.pdf' gives
                // '.../Download/Seafarer/report.pdf'.
                pathToNewFile = System.IO.Path.Combine(pathToNewFolder, fileName);


                //Open FileStream to begin writing data to

                using (var fs = new FileStream(pathToNewFile, FileMode.Create, FileAccess.Write))
                {
                    //Use CopyToAsync to write the stream to the FileStream
                    await stream.CopyToAsync(fs);
                    // The caller's stream is closed here after the copy, so the caller cannot
                    // reuse it.
                    stream.Close();
                }

                return pathToNewFile;
            }
            catch (System.Exception ex)
            {
                // Any failure, from folder access to the copy, returns null rather than throwing,
                // so callers must check for it.
                return null;
            }
        }

        public async void ShowMediaFile(string filepath,string mimeType)
        {
            try
            {
                // A blank path means the last downloaded file; if nothing was downloaded yet, the
                // next check skips the launch without any message.
                if (string.IsNullOrWhiteSpace(filepath))
                {
                    filepath = pathToNewFile;
                }
                if (!string.IsNullOrWhiteSpace(filepath))
                {
                    await Xamarin.Essentials.Launcher.OpenAsync(new Xamarin.Essentials.OpenFileRequest
                    {
                        File = new Xamarin.Essentials.ReadOnlyFile($"{filepath}")
                    });
                }
            }
            catch (System.Exception ex)
            {
                // An async void method cannot pass an error back to its caller, so launch failures
                // end in this toast.
                Android.Widget.Toast.MakeText(Xamarin.Forms.Forms.Context, "Something went wrong. Can you please try again.", ToastLength.Long).Show();
            }            
        }
        private string CheckAndCreateLocalPath()
        {
            try
            {
                var documentsPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
                
                // The trailing slash in the folder path is harmless, since Path.Combine with a
                // file name still yields one separator.
                pathToNewFolder = System.IO.Path.Combine(documentsPath, "Seafarer/");

                if (!Directory.Exists(pathToNewFolder))
                {
                    Directory.CreateDirectory(pathToNewFolder);
                }
            }
            catch (System.Exception ex)
            {

            }
            // If creating the folder throws, the path is still returned, so the later FileStream
            // open fails and DownloadFile returns null.
            return pathToNewFolder;
        }

    }
}
