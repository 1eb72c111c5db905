// Stand-in for Android.Content.Intent, ClipData and ClipboardManager of Mono.Android: what an activity asks
// another to do, the items it gets back, and the clipboard.
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }

        public ActivityFlags Flags { get; set; }

        public string Type { get; set; }

        public Android.Net.Uri Data { get; set; }

        public ClipData ClipData { get; set; }

        /// <summary>
        /// The extras, or null when none was put.
        /// </summary>
        public Bundle Extras => _extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        /// <summary>
        /// The activity that would carry the intent out, or null when no app on the device can.
        /// </summary>
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm)
        {
            var found = pm.QueryIntentActivities(this, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return found.Count > 0 ? found[0].Component : null;
        }

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public string GetStringExtra(string name) => _extras?.Get(name) as string;

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras?.Get(name) is bool value ? value : defaultValue;

        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.Get(name) as Java.Lang.Object;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        private Intent Put(string name, object value)
        {
            (_extras ?? (_extras = new Bundle())).Put(name, value);
            return this;
        }

        /// <summary>
        /// This stub writes typ before dat and leaves out categories, flags and extras, whereas
        /// Android's form lists dat ahead of typ.
        /// </summary>
        public override string ToString() => $"Intent {{ act={Action}{(Type != null ? " typ=" + Type : "")}{(Data != null ? " dat=" + Data : "")} }}";
    }

    [System.Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        LaunchAdjacent = 0x1000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
    }

    /// <summary>
    /// Several items handed back at once, e.g. the photos of a multiple selection.
    /// </summary>
    public class ClipData : Java.Lang.Object
    {
        private readonly List<Item> _items = new List<Item>();

        /// <summary>
        /// The label and MIME types are dropped here, so this stub keeps no description of the
        /// clip, unlike Android, whose ClipData holds both in its description.
        /// </summary>
        public ClipData(string label, string[] mimeTypes, Item item)
        {
            _items.Add(item);
        }

        public int ItemCount => _items.Count;

        public Item GetItemAt(int index) => _items[index];

        public void AddItem(Item item) => _items.Add(item);

        /// <summary>A clip of one piece of plain text, as the clipboard holds it.</summary>
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new[] { "text/plain" }, new Item(text));

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Item(string text)
            {
                Text = text;
            }

            public Android.Net.Uri Uri { get; }

            public string Text { get; }
        }
    }

    /// <summary>
    /// The device's clipboard: the clip last put there, and who is told when it changes.
    /// </summary>
    public class ClipboardManager : Java.Lang.Object
    {
        private readonly List<IOnPrimaryClipChangedListener> _listeners = new List<IOnPrimaryClipChangedListener>();
        private ClipData _primaryClip;

        public ClipData PrimaryClip
        {
            get => _primaryClip;
            set
            {
                _primaryClip = value;
                // Listeners are called at once, on the thread that sets the clip, whereas Android
                // routes the change through the clipboard service and calls them back later.
                _listeners.ToList().ForEach(l => l.OnPrimaryClipChanged());
            }
        }

        public bool HasPrimaryClip => _primaryClip != null;

        public void AddPrimaryClipChangedListener(IOnPrimaryClipChangedListener listener) => _listeners.Add(listener);

        public void RemovePrimaryClipChangedListener(IOnPrimaryClipChangedListener listener) => _listeners.Remove(listener);

        public interface IOnPrimaryClipChangedListener
        {
            void OnPrimaryClipChanged();
        }
    }

    /// <summary>
    /// Column values of a new content row.
    /// </summary>
    public class ContentValues : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public void Put(string key, string value) => _values[key] = value;

        public string GetAsString(string key) => _values.TryGetValue(key, out var value) ? value : null;
    }
}
