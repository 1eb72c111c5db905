// Stand-in for Android.Widget of Mono.Android: toasts (kept so the launcher can show them) and the text
// views the renderers use.
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.Text.Util;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Keeps toast texts and text view settings so they can be read back; nothing is drawn or shown
    /// on screen.
    /// </summary>
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private static readonly List<string> ShownList = new List<string>();

        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        /// <summary>
        /// Every toast text shown, oldest first.
        /// </summary>
        public static IReadOnlyList<string> Shown
        {
            get
            {
                lock (ShownList)
                    return ShownList.ToArray();
            }
        }

        public string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show()
        {
            lock (ShownList)
                ShownList.Add(Text);
        }
    }

    public class TextView : View
    {
        public TextView(Context context)
            : base(context)
        {
        }

        public string Text { get; set; }

        public string Hint { get; set; }

        public Color CurrentTextColor { get; private set; } = Color.Black;

        public Color CurrentHintTextColor { get; private set; } = Color.DarkGray;

        public float TextSize { get; private set; } = 14;

        public PaintFlags PaintFlags { get; set; }

        public bool TextIsSelectable { get; private set; }

        public MatchOptions AutoLinkMask { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public IKeyListener KeyListener { get; set; }

        public bool ShowSoftInputOnFocus { get; set; } = true;

        public ActionMode.ICallback CustomSelectionActionModeCallback { get; set; }

        public ActionMode.ICallback CustomInsertionActionModeCallback { get; set; }

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();

        public void SetTextColor(Color color) => CurrentTextColor = color;

        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;

        public void SetTextIsSelectable(bool selectable) => TextIsSelectable = selectable;

        /// <summary>
        /// Ignores the unit and keeps the size as given. Android converts it to pixels and TextSize
        /// reads back pixels, so 14 sp at density 3 and font scale 1 reads 42.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        public enum BufferType
        {
            Normal,
            Spannable,
            Editable,
        }
    }

    /// <summary>
    /// An editable text view; it starts with the platform's underline background.
    /// </summary>
    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
            Background = new ColorDrawable(Color.Transparent);
            Focusable = true;
        }
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context)
            : base(context)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // Puts every child at the top left and ignores margins and rules. Android's
                // RelativeLayout places children where onMeasure put them, based on their rules
                // and margins.
                int width = child.LayoutParameters.Width == LayoutParams.MatchParent ? r - l : child.LayoutParameters.Width < 0 ? child.MeasuredWidth : child.LayoutParameters.Width;
                int height = child.LayoutParameters.Height == LayoutParams.MatchParent ? b - t : child.LayoutParameters.Height < 0 ? child.MeasuredHeight : child.LayoutParameters.Height;
                child.Layout(0, 0, width, height);
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }
        }
    }
}
