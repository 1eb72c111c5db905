using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using AndroidHost;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using Prism;
using Prism.Ioc;
using SeafarerBackend;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The backend stand-in on a free loopback port and the app started against it as the
    /// launcher starts it, on a fresh SEAFARER_DATA folder.
    /// </summary>
    public sealed class JobApp : IDisposable
    {
        public const string Email = "john.mariner@example.com";
        public const string Password = "Seafarer#2024";

        public JobApp()
        {
            Backend = SeafarerBackend.Backend.Start(0);
            Environment.SetEnvironmentVariable(ApiUriConstants.ApiSettingName, Backend.BaseUrl);
            App = new AndroidApp();
        }

        public BackendHost Backend { get; }

        public AndroidApp App { get; }

        public Screen Screen => App.Screen;

        /// <summary>The page on screen (a popup if one is open).</summary>
        public Page Page => Screen.TopPage;

        /// <summary>The message of the alert shown, if one is.</summary>
        public string Alert => AlertManager.Pending?.Message;

        /// <summary>The seeded crew member (or another) as the backend holds them.</summary>
        public JsonObject Crew(string email = Email) => Backend.Store.FindByEmail(email);

        /// <summary>The value the app's local store now holds under the setting's name.</summary>
        public string Setting(string name) => App.Store.Settings.GetSetting(name).Result?.SettingValue;

        /// <summary>The newest live code the backend sent to the email.</summary>
        public string Code(string email = Email) => (string)Backend.Store.CodesOf(email).First()["code"];

        /// <summary>Logs in on the login page, answering the offer of biometric login if it comes.</summary>
        public void LogIn(string email = Email, string password = Password, string biometric = "No")
        {
            Screen.Type("UserEmailId", email);
            Screen.Type("PasswordEntry", password);
            Screen.Tap("LogIn");
            if (AlertManager.Pending?.Message == "Do you want to enable biometric login?")
            {
                Screen.Answer(biometric);
            }
        }

        /// <summary>A service of the running app, from its container (call on the main thread).</summary>
        public T Resolve<T>() => ((PrismApplicationBase)Application.Current).Container.Resolve<T>();

        /// <summary>Sets the office-mode stopwatch as if the user had been idle for the time given.</summary>
        public static void IdleFor(TimeSpan time)
        {
            var stopwatch = new Stopwatch();
            typeof(Stopwatch).GetField("_elapsed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stopwatch, (long)(time.TotalSeconds * Stopwatch.Frequency));
            Seafarer.App.stopWatch = stopwatch;
        }

        /// <summary>A 320x240 photo (PNG when the name says so, else JPEG) written to a new temporary file, for the gallery or camera.</summary>
        public static string Photo(string name = "photo.jpg")
        {
            var path = System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory().FullName, name);
            using (var bitmap = new SkiaSharp.SKBitmap(320, 240))
            {
                bitmap.Erase(SkiaSharp.SKColors.SteelBlue);
                var format = name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? SkiaSharp.SKEncodedImageFormat.Png : SkiaSharp.SKEncodedImageFormat.Jpeg;
                using var data = SkiaSharp.SKImage.FromBitmap(bitmap).Encode(format, 80);
                System.IO.File.WriteAllBytes(path, data.ToArray());
            }
            return path;
        }

        /// <summary>A push message that opens the page with the id, as App.NotificationAction routes it.</summary>
        public void Push(string page, string id) => Screen.Push(new Dictionary<string, string> { { "Action", page }, { "Id", id } });

        /// <summary>Opens the account settings from the menu.</summary>
        public void OpenSettings()
        {
            Screen.Tap("menu");
            Screen.Tap("Settings");
        }

        public void Dispose()
        {
            // Android ends the process with the app; here the next test's app shares it, so this
            // app stops hearing push messages.
            Screen.Run(() => MessagingCenter.Instance.Unsubscribe<INotificationManager, NotificationMessage>(Application.Current, "MessageRecieved"));
            App.Dispose();
            Backend.Dispose();
            Seafarer.App.OfficeModeVal = false;
            Seafarer.App.IsSessionOut = false;
            Environment.SetEnvironmentVariable(ApiUriConstants.ApiSettingName, null);
        }
    }
}
