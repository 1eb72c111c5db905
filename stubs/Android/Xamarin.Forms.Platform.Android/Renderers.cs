// Stand-in for the renderer base classes of Xamarin.Forms.Platform.Android: a renderer is a native view
// group holding the native control of one Xamarin.Forms element; it is told when the element changes and
// keeps the control's text in step with the element, so the control shows what the user sees.
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Xamarin.Forms.Internals;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AEditText = Android.Widget.EditText;
using ATextView = Android.Widget.TextView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(Xamarin.Forms.Platform.Android.WebViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context)
            : base(context)
        {
        }

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (element != null && !(element is TElement))
                throw new ArgumentException("element is not of type " + typeof(TElement), nameof(element));
            SetElement((TElement)element);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// This is empty here, so child views are never placed, whereas Xamarin.Forms lays out the
        /// renderers of the element's children.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context)
            : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer()
            : base(Forms.Context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
                AddView(control);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Control == null)
                return;
            Control.Measure(MeasureSpec.MakeMeasureSpec(r - l, global::Android.Views.MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(b - t, global::Android.Views.MeasureSpecMode.Exactly));
            Control.Layout(0, 0, r - l, b - t);
        }
    }

    public class ViewRenderer : ViewRenderer<View, AView>
    {
        public ViewRenderer(Context context)
            : base(context)
        {
        }
    }

    /// <summary>
    /// The native text box of entries and editors.
    /// </summary>
    public class FormsEditText : AEditText
    {
        public FormsEditText(Context context)
            : base(context)
        {
        }
    }

    /// <summary>
    /// A renderer whose control is a text view that shows one text of the element.
    /// </summary>
    public abstract class TextControlRenderer<TView, TNativeView> : ViewRenderer<TView, TNativeView> where TView : View where TNativeView : ATextView
    {
        protected TextControlRenderer(Context context)
            : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use the one with a Context instead.")]
        protected TextControlRenderer()
        {
        }

        protected abstract TNativeView CreateNativeControl();

        protected abstract string TextOf(TView element);

        protected virtual string HintOf(TView element) => null;

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateNativeControl());
                UpdateControl();
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && Element != null)
                UpdateControl();
        }

        private void UpdateControl()
        {
            string text = TextOf(Element);
            if (Control.Text != text)
                Control.Text = text;
            Control.Hint = HintOf(Element);
            Control.Enabled = Element.IsEnabled;
        }
    }

    /// <summary>
    /// The control's text only follows the element: what the user types into the native box never
    /// goes back to Entry.Text or Editor.Text, as it does with the entry and editor renderers of
    /// Xamarin.Forms.
    /// </summary>
    public class EntryRenderer : TextControlRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context)
            : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override string TextOf(Entry element) => element.Text;

        protected override string HintOf(Entry element) => element.Placeholder;
    }

    public class EditorRenderer : TextControlRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context)
            : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected override string TextOf(Editor element) => element.Text;

        protected override string HintOf(Editor element) => element.Placeholder;
    }

    public class LabelRenderer : TextControlRenderer<Label, ATextView>
    {
        public LabelRenderer(Context context)
            : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use LabelRenderer(Context) instead.")]
        public LabelRenderer()
        {
        }

        protected override ATextView CreateNativeControl() => new ATextView(Context);

        /// <summary>
        /// Span texts are joined as plain text here, without the per-span fonts and colours that
        /// Xamarin.Forms applies.
        /// </summary>
        protected override string TextOf(Label element) => element.FormattedText != null ? string.Concat(element.FormattedText.Spans.Select(s => s.Text)) : element.Text;
    }

    public class ButtonRenderer : TextControlRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context)
            : base(context)
        {
        }

        protected override AButton CreateNativeControl() => new AButton(Context);

        protected override string TextOf(Button element) => element.UpdateFormsText(element.Text, element.TextTransform);
    }

    /// <summary>
    /// Tapping the box opens no date dialog, as it does in Xamarin.Forms; the box only shows the
    /// formatted date, and the time picker below behaves the same way.
    /// </summary>
    public class DatePickerRenderer : TextControlRenderer<DatePicker, AEditText>
    {
        public DatePickerRenderer(Context context)
            : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use DatePickerRenderer(Context) instead.")]
        public DatePickerRenderer()
        {
        }

        protected override AEditText CreateNativeControl() => new AEditText(Context);

        protected override string TextOf(DatePicker element) => element.Date.ToString(element.Format);
    }

    public class TimePickerRenderer : TextControlRenderer<TimePicker, AEditText>
    {
        public TimePickerRenderer(Context context)
            : base(context)
        {
        }

        protected override AEditText CreateNativeControl() => new AEditText(Context);

        protected override string TextOf(TimePicker element) => DateTime.Today.Add(element.Time).ToString(element.Format);
    }

    /// <summary>
    /// Loads the web view's source (nothing is drawn) and, once it is loaded, tells the element it navigated
    /// there, as Android's web view client does when a page finishes.
    /// </summary>
    public class WebViewRenderer : ViewRenderer<WebView, AView>, IWebViewDelegate
    {
        public WebViewRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            e.NewElement?.Source?.Load(this);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Element?.Source?.Load(this);
        }

        public void LoadHtml(string html, string baseUrl) => Loaded(new HtmlWebViewSource { Html = html, BaseUrl = baseUrl }, baseUrl ?? "about:blank");

        public void LoadUrl(string url) => Loaded(new UrlWebViewSource { Url = url }, url);

        private void Loaded(WebViewSource source, string url) =>
            ((IWebViewController)Element).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
    }

    public abstract class CellRenderer : IRegisterable
    {
        public AView GetCell(Cell item, AView convertView, AViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

        /// <summary>
        /// Whatever the cell, this gives back the recycled view or a new empty one, whereas
        /// Xamarin.Forms builds the cell's own content.
        /// </summary>
        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context) => convertView ?? new CellView(context);

        private sealed class CellView : AViewGroup
        {
            public CellView(Context context)
                : base(context)
            {
            }

            protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
            }
        }
    }

    public class ViewCellRenderer : CellRenderer
    {
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
    }

    public static class ColorExtensions
    {
        /// <summary>
        /// The Android colour of a Xamarin.Forms colour; the default colour is opaque black.
        /// </summary>
        public static AColor ToAndroid(this Color self)
        {
            if (self.IsDefault)
                return AColor.Black;
            return new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    using AEditTextCompat = global::Android.Widget.EditText;

    /// <summary>
    /// Tapping opens no list of items, as it does in Xamarin.Forms. The box shows only the selected
    /// item, or the title as a hint when the index is out of range.
    /// </summary>
    public class PickerRenderer : TextControlRenderer<Picker, AEditTextCompat>
    {
        public PickerRenderer(Context context)
            : base(context)
        {
        }

        protected override AEditTextCompat CreateNativeControl() => new AEditTextCompat(Context);

        protected override string TextOf(Picker element) => element.SelectedIndex >= 0 && element.SelectedIndex < element.Items.Count ? element.Items[element.SelectedIndex] : null;

        protected override string HintOf(Picker element) => element.Title;
    }
}
