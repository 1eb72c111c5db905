// Stand-in for the Android platform services of Xamarin.Forms.Platform.Android: main-thread dispatch and
// timers on the main looper, hashes, font sizes, native sizes, URIs opened through other activities, the
// device info, system resources, the properties store and isolated storage.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        private readonly Context _context;
        private readonly Looper _looper;
        private readonly Handler _handler;

        public AndroidPlatformServices(Context context, Looper looper)
        {
            _context = context;
            _looper = looper;
            _handler = new Handler(looper);
        }

        public bool IsInvokeRequired => Thread.CurrentThread != _looper.Thread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This stub always gives light, whereas Xamarin.Forms reads the night-mode bits of the
        /// current configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _handler.Post(action);

        public Ticker CreateTicker() => new LooperTicker(_handler);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 12;
                case NamedSize.Medium:
                    return 16;
                case NamedSize.Large:
                    return 20;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub, whereas Xamarin.Forms looks the name up
        /// among Android's platform colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage(Path.Combine(_context.FilesDir.Path, ".isolated-storage"));

        /// <summary>
        /// Hands the URI to the app that views it (browser, dialer, mail), as Android does.
        /// </summary>
        public void OpenUriAction(Uri uri) => _context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString)));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            long delay = (long)interval.TotalMilliseconds;
            Action tick = null;
            tick = () =>
            {
                if (callback())
                    _handler.PostDelayed(tick, delay);
            };
            _handler.PostDelayed(tick, delay);
        }

        public void QuitApplication() => (_context as global::Android.App.Activity)?.Finish();

        /// <summary>
        /// With nothing drawn, a view's size comes from its text and font size, or Android's touch target
        /// height.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double fontSize = (view as IFontElement)?.FontSize ?? 14;
            string text = (view as Label)?.FormattedText?.ToString() ?? view.GetType().GetProperty("Text")?.GetValue(view) as string;
            double width;
            double height;
            if (text != null)
            {
                double lineWidth = text.Length * fontSize * 0.55;
                width = double.IsInfinity(widthConstraint) ? lineWidth : Math.Min(lineWidth, widthConstraint);
                int lines = width > 0 ? Math.Max(1, (int)Math.Ceiling(lineWidth / width)) : 1;
                height = Math.Max(view is Label ? 0 : 48, lines * fontSize * 1.3);
            }
            else
            {
                width = view is Switch || view is CheckBox || view is ActivityIndicator ? 48 : 0;
                height = view is Image ? 0 : 48;
            }
            return new SizeRequest(new Size(width, height));
        }
    }

    internal sealed class LooperTicker : Ticker
    {
        /// <summary>
        /// Frames come from a post on the main looper delayed by 16 ms, whereas Xamarin.Forms
        /// drives its ticker from an Android value animator.
        /// </summary>
        private const int FrameMillis = 16;

        private readonly Handler _handler;
        private readonly Action _tick;
        private bool _enabled;

        public LooperTicker(Handler handler)
        {
            _handler = handler;
            _tick = Tick;
        }

        protected override void EnableTimer()
        {
            if (_enabled)
                return;
            _enabled = true;
            _handler.PostDelayed(_tick, FrameMillis);
        }

        protected override void DisableTimer()
        {
            _enabled = false;
            _handler.RemoveCallbacks(_tick);
        }

        private void Tick()
        {
            if (!_enabled)
                return;
            SendSignals(-1);
            if (_enabled)
                _handler.PostDelayed(_tick, FrameMillis);
        }
    }

    /// <summary>
    /// The device's portrait phone screen (360 x 780 dp at 3 pixels per dp), as the context's display metrics give it.
    /// </summary>
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        private readonly global::Android.Util.DisplayMetrics _metrics;

        public AndroidDeviceInfo(Context context)
        {
            _metrics = context.Resources.DisplayMetrics;
            // The orientation is set once here and never changes, whereas Xamarin.Forms updates it
            // when the configuration changes.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / _metrics.Density, _metrics.HeightPixels / _metrics.Density);

        public override double ScalingFactor => _metrics.Density;
    }

    /// <summary>
    /// The platform's text styles behind Device.Styles.
    /// </summary>
    internal sealed class ResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// The sizes are fixed numbers and only the font size is set, whereas Xamarin.Forms builds
        /// these styles from the theme's text appearances.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            dictionary[Device.Styles.TitleStyleKey] = TextStyle(24);
            dictionary[Device.Styles.SubtitleStyleKey] = TextStyle(16);
            dictionary[Device.Styles.BodyStyleKey] = TextStyle(14);
            dictionary[Device.Styles.CaptionStyleKey] = TextStyle(12);
            dictionary[Device.Styles.ListItemTextStyleKey] = TextStyle(16);
            dictionary[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14);
            return dictionary;
        }

        private static Style TextStyle(double fontSize) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
    }

    /// <summary>
    /// Keeps Application.Properties in the file PropertyStore.forms of the app's files folder.
    /// </summary>
    internal sealed class Deserializer : IDeserializer
    {
        private const string FileName = "PropertyStore.forms";

        private readonly Context _context;

        public Deserializer(Context context)
        {
            _context = context;
        }

        private string FilePath => Path.Combine(_context.FilesDir.Path, FileName);

        public Task<System.Collections.Generic.IDictionary<string, object>> DeserializePropertiesAsync()
        {
            System.Collections.Generic.IDictionary<string, object> properties = null;
            if (File.Exists(FilePath))
            {
                try
                {
                    using (var stream = File.OpenRead(FilePath))
                        properties = (System.Collections.Generic.IDictionary<string, object>)new DataContractSerializer(typeof(System.Collections.Generic.Dictionary<string, object>)).ReadObject(stream);
                }
                catch (SerializationException)
                {
                }
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(System.Collections.Generic.IDictionary<string, object> properties)
        {
            string temp = FilePath + ".tmp";
            using (var stream = File.Create(temp))
                new DataContractSerializer(typeof(System.Collections.Generic.Dictionary<string, object>)).WriteObject(stream, new System.Collections.Generic.Dictionary<string, object>(properties));
            if (File.Exists(FilePath))
                File.Delete(FilePath);
            File.Move(temp, FilePath);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The app's isolated storage: a folder of its files folder.
    /// </summary>
    internal sealed class IsolatedStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public IsolatedStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));

        private string Full(string path) => Path.Combine(_root, path);
    }
}
