// Stand-in for Android's screen and touch (the launcher's core): it runs the app's main thread, starts the
// launcher activity as Android does, and carries out what a user does on the phone (typing, tapping,
// picking, answering dialogs, the back key, files chosen in pickers, a finger on the sensor, the network on or off).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Provider;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WindowsAzure.Messaging.NotificationHubs;

namespace AndroidHost
{
    /// <summary>
    /// Something the user tried that the screen does not offer (no such element, nothing to answer).
    /// </summary>
    public class ScreenException : Exception
    {
        public ScreenException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// An exception reached the main thread: on Android the app stops.
    /// </summary>
    public class AppCrashedException : Exception
    {
        public AppCrashedException(Exception crash)
            : base("The app stopped: " + crash.GetType().Name + ": " + crash.Message, crash)
        {
        }
    }

    public sealed partial class Screen : IDisposable
    {
        public const string Help = "commands: show | type <id> <text> | enter <id> | tap <id|text|#n> | item <list> <n> [<id|text>] | pick <id> <n|text|date|time> | toggle <id> | answer <button> | back | file <path> [<path>...] | ok | cancel | fail | finger yes|no | network on|off | push <key>=<value>... | home | open | wait <ms> | help | quit";

        private const int QuietChecks = 10;

        /// <summary>
        /// Async work that lets the main thread sit idle this long, with no HTTP request under way, is taken to
        /// wait for something the screen can't see (a reply that never comes, a popup's choice).
        /// </summary>
        private const long StalledMillis = 3000;

        /// <summary>
        /// The process's HTTP requests under way (HttpClient's own diagnostic events): a slow reply is awaited.
        /// </summary>
        private static int _requests;

        static Screen() => System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new HttpRequests());

        private readonly Thread _thread;
        private Looper _looper;

        private Screen()
        {
            using (var ready = new ManualResetEventSlim())
            {
                _thread = new Thread(() =>
                {
                    Looper.PrepareMainLooper();
                    _looper = Looper.MainLooper;
                    ready.Set();
                    Looper.Loop();
                })
                {
                    IsBackground = true,
                    Name = "main",
                };
                _thread.Start();
                ready.Wait();
            }
        }

        /// <summary>
        /// The activity the screen started.
        /// </summary>
        public Activity Activity { get; private set; }

        /// <summary>
        /// How long a step may keep the app busy before the screen is read anyway.
        /// </summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Whether the last step ended with the app still busy.
        /// </summary>
        public bool TimedOut { get; private set; }

        public bool HasEnded => _looper.IsQuit || Activity?.Lifecycle == ActivityLifecycle.Destroyed;

        /// <summary>
        /// Starts the app on a new main thread: creates the activity and calls OnCreate, OnStart and OnResume,
        /// then waits until the app settles.
        /// </summary>
        public static Screen Start(Type activityType, Intent intent = null)
        {
            var screen = new Screen();
            screen.Run(() =>
            {
                screen.MarkSeen();
                screen.Activity = Instrumentation.NewActivity(activityType, intent);
                Instrumentation.CallActivityOnCreate(screen.Activity, null);
                Instrumentation.CallActivityOnStart(screen.Activity);
                Instrumentation.CallActivityOnResume(screen.Activity);
            });
            screen.Settle();
            return screen;
        }

        /// <summary>
        /// The activity Android launches: the one marked MainLauncher in the given assemblies.
        /// </summary>
        public static Type FindLauncherActivity(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                var found = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Runs the function on the app's main thread and gives its result.
        /// </summary>
        public T Run<T>(Func<T> function)
        {
            if (Thread.CurrentThread == _thread)
                return function();
            if (_looper.IsQuit)
                throw Ended();
            T result = default;
            Exception screenError = null;
            Exception crash = null;
            using (var done = new ManualResetEventSlim())
            {
                new Handler(_looper).Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (ScreenException e)
                    {
                        screenError = e;
                    }
                    catch (Exception e)
                    {
                        crash = e;
                        throw;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                while (!done.Wait(50))
                {
                    if (_looper.IsQuit)
                        throw Ended();
                }
            }
            if (crash != null)
                throw new AppCrashedException(crash);
            if (screenError != null)
                throw new ScreenException(screenError.Message);
            return result;
        }

        public void Run(Action action) => Run(() =>
        {
            action();
            return true;
        });

        /// <summary>
        /// Waits until the app is idle: no message due on the main thread, and no async work running
        /// unless it waits for the user (a dialog, a picker, the fingerprint sensor) or has left the main
        /// thread idle for three seconds.
        /// </summary>
        public void Settle()
        {
            var deadline = DateTime.UtcNow + SettleTimeout;
            int quiet = 0;
            TimedOut = false;
            while (quiet < QuietChecks)
            {
                if (_looper.IsQuit)
                    return;
                bool idle = !_looper.IsBusy && (_looper.PendingOperations <= 0 || IsWaitingForUser || (_looper.IdleMillis > StalledMillis && Volatile.Read(ref _requests) == 0));
                quiet = idle ? quiet + 1 : 0;
                if (DateTime.UtcNow > deadline)
                {
                    TimedOut = true;
                    return;
                }
                Thread.Sleep(10);
            }
        }

        private static bool IsWaitingForUser => AlertManager.Pending != null || Instrumentation.PendingRequest != null || FingerprintManager.IsWaitingForFinger;

        /// <summary>
        /// Types the text into an entry, editor or search bar: it gets the focus, takes the text and loses the
        /// focus.
        /// </summary>
        public void Type(string id, string text) => Act(() =>
        {
            var element = FindElement(id, e => e is InputView || WritableText(e) != null, "text field");
            if (!element.IsEnabled)
                throw new ScreenException($"{Name(element)} is disabled.");
            Focus(element, true);
            if (element is InputView input)
            {
                if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                    text = text.Substring(0, input.MaxLength);
                element.SetValueFromRenderer(TextPropertyOf(input), text);
            }
            else
            {
                WritableText(element).SetValue(element, text);
            }
            Focus(element, false);
        });

        /// <summary>
        /// Presses the keyboard's enter key in an entry or search bar.
        /// </summary>
        public void Enter(string id) => Act(() =>
        {
            var element = FindElement(id, e => e is Entry || e is SearchBar, "entry");
            if (element is Entry entry)
                entry.SendCompleted();
            else
                ((SearchBar)element).OnSearchButtonPressed();
        });

        /// <summary>
        /// Taps a button, tappable element, switch, check box, toolbar item or list item, found by its id, its
        /// text or its number in the last description.
        /// </summary>
        public void Tap(string idOrText) => Act(() => TapTarget(FindTarget(idOrText)));

        /// <summary>
        /// Taps the n-th item (from 1) of a list, or an element inside that item.
        /// </summary>
        public void Item(string listId, int n, string inside = null) => Act(() =>
        {
            var list = FindElement(listId, e => e is ListView || e is ItemsView, "list");
            var items = ListItems(list);
            if (n < 1 || n > items.Count)
                throw new ScreenException($"{Name(list)} has {items.Count} items.");
            var item = items[n - 1];
            if (inside != null)
            {
                var target = Targets(item.View ?? (Element)item.Cell).FirstOrDefault(t => Matches(t, inside))
                    ?? throw new ScreenException($"Item {n} of {Name(list)} has no \"{inside}\".");
                TapTarget(target);
            }
            else
            {
                TapItem(list, item);
            }
        });

        /// <summary>
        /// Picks in a picker (the n-th item from 1, or an item's text), a date picker (a date) or a time
        /// picker (a time).
        /// </summary>
        public void Pick(string id, string value) => Act(() =>
        {
            var element = FindElement(id, e => e is Picker || e is Xamarin.Forms.DatePicker || e is Xamarin.Forms.TimePicker, "picker");
            if (!element.IsEnabled)
                throw new ScreenException($"{Name(element)} is disabled.");
            Focus(element, true);
            switch (element)
            {
                case Picker picker:
                    int index = int.TryParse(value, out int n) ? n - 1 : picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase)));
                    if (index < 0 || index >= picker.Items.Count)
                        throw new ScreenException($"{Name(picker)} has no item \"{value}\"; it has {picker.Items.Count} items.");
                    picker.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    break;
                case Xamarin.Forms.DatePicker date:
                    if (!DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var day))
                        throw new ScreenException($"\"{value}\" is not a date (e.g. 2024-05-31).");
                    date.SetValueFromRenderer(Xamarin.Forms.DatePicker.DateProperty, day.Date);
                    break;
                case Xamarin.Forms.TimePicker time:
                    if (!TimeSpan.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, out var clock))
                        throw new ScreenException($"\"{value}\" is not a time (e.g. 13:30).");
                    time.SetValueFromRenderer(Xamarin.Forms.TimePicker.TimeProperty, clock);
                    break;
            }
            Focus(element, false);
        });

        /// <summary>
        /// Turns a switch or check box over, or checks a radio button.
        /// </summary>
        public void Toggle(string id) => Act(() =>
        {
            var element = FindElement(id, e => e is Switch || e is CheckBox || e is RadioButton, "switch or check box");
            TapTarget(new Target(element));
        });

        /// <summary>
        /// Taps a button of the dialog shown.
        /// </summary>
        public void Answer(string button) => Step(() =>
        {
            if (AlertManager.Pending == null)
                throw new ScreenException("No dialog is shown.");
            try
            {
                AlertManager.Answer(button);
            }
            catch (ArgumentException e)
            {
                throw new ScreenException(e.Message);
            }
        });

        /// <summary>
        /// The back key: it closes a dialog or a picker if one is shown, else goes to the activity.
        /// </summary>
        public void Back() => Step(() =>
        {
            if (AlertManager.Pending != null)
            {
                AlertManager.Dismiss();
                return;
            }
            if (Instrumentation.PendingRequest != null)
            {
                Instrumentation.DeliverResult(Result.Canceled, null);
                return;
            }
            RequireForeground();
            Activity.OnUserInteraction();
            Activity.OnBackPressed();
        });

        /// <summary>
        /// Answers the picker or camera the app opened with files: a picker returns them as media documents, the
        /// camera writes the photo where the app asked.
        /// </summary>
        public void File(params string[] paths) => Step(() =>
        {
            var request = Instrumentation.PendingRequest ?? throw new ScreenException("The app is not asking for a file.");
            if (paths.Length == 0)
                throw new ScreenException("Give the path of a file.");
            var missing = paths.FirstOrDefault(p => !System.IO.File.Exists(p));
            if (missing != null)
                throw new ScreenException("No file " + missing);
            var asked = Asked(request.Intent);
            if (asked.Action == MediaStore.ActionImageCapture)
            {
                if (paths.Length > 1)
                    throw new ScreenException("The camera takes one photo.");
                if (asked.GetParcelableExtra(MediaStore.ExtraOutput) is Android.Net.Uri output)
                {
                    using (var source = System.IO.File.OpenRead(paths[0]))
                    using (var target = Activity.ContentResolver.OpenOutputStream(output))
                        source.CopyTo(target);
                }
                Instrumentation.DeliverResult(Result.Ok, null);
                return;
            }
            if (asked.Action != Intent.ActionGetContent && asked.Action != Intent.ActionPick)
                throw new ScreenException("The app is not asking for a file; answer with ok, cancel or fail.");
            if (paths.Length > 1 && !asked.GetBooleanExtra(Intent.ExtraAllowMultiple, false))
                throw new ScreenException("The picker takes one file.");
            var uris = new List<Android.Net.Uri>();
            foreach (var path in paths)
            {
                var full = Path.GetFullPath(path);
                var type = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(full).TrimStart('.').ToLowerInvariant()) ?? "application/octet-stream";
                if (!MimeMatches(asked.Type, type))
                    throw new ScreenException($"The picker shows only {asked.Type} files; {Path.GetFileName(full)} is {type}.");
                var values = new ContentValues();
                values.Put("_data", full);
                var row = Activity.ContentResolver.Insert(MediaStore.Files.GetContentUri("external"), values);
                var kind = type.StartsWith("image/", StringComparison.Ordinal) ? "image" : type.StartsWith("video/", StringComparison.Ordinal) ? "video" : "document";
                uris.Add(DocumentsContract.BuildDocumentUri("com.android.providers.media.documents", kind + ":" + row.LastPathSegment));
            }
            var data = new Intent();
            if (uris.Count == 1)
            {
                data.SetData(uris[0]);
            }
            else
            {
                var clip = new ClipData("files", new[] { asked.Type }, new ClipData.Item(uris[0]));
                foreach (var uri in uris.Skip(1))
                    clip.AddItem(new ClipData.Item(uri));
                data.ClipData = clip;
            }
            Instrumentation.DeliverResult(Result.Ok, data);
        });

        /// <summary>
        /// Answers the other app's screen the app opened (Play Store update, wallet) with OK, cancel or
        /// failure.
        /// </summary>
        public void Respond(Result result) => Step(() =>
        {
            if (Instrumentation.PendingRequest == null)
                throw new ScreenException("The app is not waiting for another app.");
            Instrumentation.DeliverResult(result, null);
        });

        /// <summary>
        /// Puts a finger on the fingerprint sensor: one that matches, or not.
        /// </summary>
        public void Finger(bool matches) => Step(() => FingerprintManager.Touch(matches));

        /// <summary>
        /// Turns the phone's network (mobile data and Wi-Fi) on or off, as the connectivity plugin sees it.
        /// </summary>
        public void Network(bool on) => Step(() => ((ConnectivityImplementation)CrossConnectivity.Current).IsConnected = on);

        /// <summary>
        /// A push message arrives from the notification hub.
        /// </summary>
        public void Push(IDictionary<string, string> data) => Step(() =>
        {
            data.TryGetValue("title", out var title);
            data.TryGetValue("body", out var body);
            if (!NotificationHub.Receive(title, body, data))
                throw new ScreenException("The app has not registered for push messages.");
        });

        /// <summary>
        /// The home key: the app goes to the background.
        /// </summary>
        public void Home() => Step(() =>
        {
            RequireForeground();
            Activity.MoveTaskToBack(true);
        });

        /// <summary>
        /// Opens the app again from the background.
        /// </summary>
        public void Open() => Step(() =>
        {
            if (Activity.Lifecycle != ActivityLifecycle.Stopped || Instrumentation.PendingRequest != null)
                throw new ScreenException("The app is not in the background.");
            Instrumentation.ToForeground(Activity);
        });

        /// <summary>
        /// Lets time pass, then waits until the app settles.
        /// </summary>
        public void Wait(int milliseconds)
        {
            Thread.Sleep(milliseconds);
            Settle();
        }

        /// <summary>
        /// Ends the app as Android does when it is closed: pause, stop, destroy; then the main thread ends.
        /// </summary>
        public void Quit()
        {
            if (!_looper.IsQuit && Activity != null && Activity.Lifecycle != ActivityLifecycle.Destroyed)
            {
                try
                {
                    Run(() =>
                    {
                        if (Activity.Lifecycle == ActivityLifecycle.Resumed)
                            Instrumentation.CallActivityOnPause(Activity);
                        if (Activity.Lifecycle == ActivityLifecycle.Paused)
                            Instrumentation.CallActivityOnStop(Activity);
                        Instrumentation.CallActivityOnDestroy(Activity);
                    });
                }
                catch (AppCrashedException)
                {
                }
            }
            _looper.Quit();
            _thread.Join(TimeSpan.FromSeconds(5));
        }

        public void Dispose() => Quit();

        /// <summary>
        /// The exception that stopped the app, if one did.
        /// </summary>
        public Exception Crash => _looper.Crash;

        /// <summary>
        /// A touch on the activity: Android tells the activity of the interaction first.
        /// </summary>
        private void Act(Action action) => Step(() =>
        {
            RequireForeground();
            if (AlertManager.Pending != null)
                throw new ScreenException("A dialog is shown; answer it first.");
            if (Instrumentation.PendingRequest != null)
                throw new ScreenException("Another app's screen is open; answer it first.");
            Activity.OnUserInteraction();
            action();
        });

        private void Step(Action action)
        {
            Run(action);
            Settle();
        }

        private void RequireForeground()
        {
            if (Activity.Lifecycle == ActivityLifecycle.Destroyed)
                throw new ScreenException("The app has ended.");
            if (Activity.Lifecycle != ActivityLifecycle.Resumed)
                throw new ScreenException("The app is in the background; open brings it back.");
        }

        private Exception Ended() => Crash != null ? (Exception)new AppCrashedException(Crash) : new ScreenException("The app has ended.");

        private static Intent Asked(Intent intent) => intent.Action == Intent.ActionChooser ? intent.GetParcelableExtra(Intent.ExtraIntent) as Intent ?? intent : intent;

        private static bool MimeMatches(string pattern, string type)
        {
            if (string.IsNullOrEmpty(pattern) || pattern == "*/*")
                return true;
            if (pattern.EndsWith("/*", StringComparison.Ordinal))
                return type.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.OrdinalIgnoreCase);
            return string.Equals(pattern, type, StringComparison.OrdinalIgnoreCase);
        }

        private static void Focus(VisualElement element, bool focused) => element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        private static BindableProperty TextPropertyOf(InputView input) => input is Entry ? Entry.TextProperty : input is Editor ? Editor.TextProperty : input is SearchBar ? SearchBar.TextProperty : InputView.TextProperty;

        private static PropertyInfo WritableText(Element element)
        {
            var property = element.GetType().GetProperty("Text");
            return property != null && property.PropertyType == typeof(string) && property.CanWrite && !(element is Label) && !(element is Button) ? property : null;
        }

        /// <summary>
        /// Carries out one typed line; it gives what to print (the screen after a step, or an error).
        /// </summary>
        public string Execute(string line)
        {
            var words = (line ?? string.Empty).Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return string.Empty;
            string rest(int from) => string.Join(" ", words.Skip(from));
            string Need(int count, string usage) => words.Length >= count ? null : throw new ScreenException("usage: " + usage);
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "help":
                    case "?":
                        return Help;
                    case "show":
                        Settle();
                        break;
                    case "type":
                        Need(2, "type <id> <text>");
                        Type(words[1], TextAfter(line, 2));
                        break;
                    case "enter":
                        Need(2, "enter <id>");
                        Enter(words[1]);
                        break;
                    case "tap":
                        Need(2, "tap <id|text|#n>");
                        Tap(rest(1));
                        break;
                    case "item":
                        Need(3, "item <list> <n> [<id|text>]");
                        if (!int.TryParse(words[2], out int n))
                            throw new ScreenException("usage: item <list> <n> [<id|text>]");
                        Item(words[1], n, words.Length > 3 ? rest(3) : null);
                        break;
                    case "pick":
                        Need(3, "pick <id> <n|text|date|time>");
                        Pick(words[1], rest(2));
                        break;
                    case "toggle":
                        Need(2, "toggle <id>");
                        Toggle(rest(1));
                        break;
                    case "answer":
                        Need(2, "answer <button>");
                        Answer(rest(1));
                        break;
                    case "back":
                        Back();
                        break;
                    case "file":
                        File(words.Skip(1).ToArray());
                        break;
                    case "ok":
                        Respond(Android.App.Result.Ok);
                        break;
                    case "cancel":
                        Respond(Android.App.Result.Canceled);
                        break;
                    case "fail":
                        Respond(Android.App.Result.FirstUser);
                        break;
                    case "finger":
                        Need(2, "finger yes|no");
                        Finger(words[1].Equals("yes", StringComparison.OrdinalIgnoreCase));
                        break;
                    case "network":
                        Need(2, "network on|off");
                        Network(words[1].Equals("on", StringComparison.OrdinalIgnoreCase));
                        break;
                    case "push":
                        Push(words.Skip(1).Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : string.Empty));
                        break;
                    case "home":
                        Home();
                        break;
                    case "open":
                        Open();
                        break;
                    case "wait":
                        Need(2, "wait <ms>");
                        Wait(int.TryParse(words[1], out int ms) ? ms : throw new ScreenException("usage: wait <ms>"));
                        break;
                    default:
                        return "unknown command \"" + words[0] + "\"; " + Help;
                }
                return Describe() + (TimedOut ? System.Environment.NewLine + "(the app is still busy)" : string.Empty);
            }
            catch (ScreenException e)
            {
                return "! " + e.Message;
            }
        }

        private sealed class HttpRequests : IObserver<System.Diagnostics.DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(System.Diagnostics.DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref _requests);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref _requests);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        private static string TextAfter(string line, int words)
        {
            int index = 0;
            string trimmed = line.TrimStart();
            for (int i = 0; i < words; i++)
            {
                while (index < trimmed.Length && !char.IsWhiteSpace(trimmed[index]))
                    index++;
                if (i < words - 1)
                {
                    while (index < trimmed.Length && char.IsWhiteSpace(trimmed[index]))
                        index++;
                }
            }
            return index < trimmed.Length ? trimmed.Substring(index + 1) : string.Empty;
        }
    }
}
