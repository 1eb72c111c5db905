// Stand-in for Telerik's RadAutoCompleteView (Telerik.XamarinForms.Input): an Entry whose typed text filters the
// items source into a list of suggestions below it; tapping a suggestion selects it.
using System;
using System.Collections;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadAutoCompleteView : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RadAutoCompleteView), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((RadAutoCompleteView)bindable)._entry.Text = (string)newValue);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteView));

        private readonly Entry _entry = new Entry();
        /// <summary>
        /// Suggestions sit in a list stacked under the entry, so they push later content down,
        /// whereas Telerik's control shows them in a dropdown over the page.
        /// </summary>
        private readonly ListView _suggestions = new ListView { IsVisible = false, SelectionMode = ListViewSelectionMode.None };

        public RadAutoCompleteView()
        {
            // A suggestion shows the suggestion item template's view, else the item's TextSearchPath value.
            _suggestions.ItemTemplate = new DataTemplate(() =>
            {
                var view = (View)SuggestionItemTemplate?.CreateContent();
                if (view == null)
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, TextSearchPath ?? ".");
                    view = label;
                }
                return new ViewCell { View = view };
            });
            _suggestions.ItemTapped += (sender, e) => OnSuggestionTapped(e.Item);
            // Only text typed into the entry, not text set from outside, looks for suggestions.
            _entry.TextChanged += (sender, e) =>
            {
                if (e.NewTextValue != Text)
                {
                    Text = e.NewTextValue;
                    ShowSuggestions(e.NewTextValue);
                }
            };
            _entry.Focused += (sender, e) => ((IElementController)this).SetValueFromRenderer(IsFocusedProperty, true);
            _entry.Unfocused += (sender, e) => ((IElementController)this).SetValueFromRenderer(IsFocusedProperty, false);
            FocusChangeRequested += (sender, e) =>
            {
                if (e.Focus)
                    e.Result = _entry.Focus();
                else
                    _entry.Unfocus();
            };
            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        public event EventHandler<SuggestionItemSelectedEventArgs> SuggestionItemSelected;

        /// <summary>The view's automation id names its entry, where the text is typed.</summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(AutomationId) && _entry.AutomationId == null)
                _entry.AutomationId = AutomationId;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem { get; private set; }

        /// <summary>Decides which items match the typed text; without one, items whose TextSearchPath value starts with it match.</summary>
        public IAutoCompleteFilter Filter { get; set; }

        /// <summary>Name of the item property that is searched, shown in the suggestions and put into the text on selection.</summary>
        public string TextSearchPath { get; set; }

        /// <summary>
        /// Stored only: this stub always just lists suggestions and never appends a suggestion's
        /// text to what was typed, unlike Telerik's SuggestAppend mode, which also completes the
        /// text inline.
        /// </summary>
        public SuggestMode SuggestMode { get; set; }

        /// <summary>
        /// Stored only: the stub always acts as in plain mode and puts the chosen item's text into
        /// Text, whereas Telerik's control can also show chosen items as tokens.
        /// </summary>
        public SuggestionsDisplayMode DisplayMode { get; set; }

        public DataTemplate SuggestionItemTemplate { get; set; }

        public double FontSize
        {
            get => _entry.FontSize;
            set => _entry.FontSize = value;
        }

        public Color TextColor
        {
            get => _entry.TextColor;
            set => _entry.TextColor = value;
        }

        public string Watermark
        {
            get => _entry.Placeholder;
            set => _entry.Placeholder = value;
        }

        public Color WatermarkTextColor
        {
            get => _entry.PlaceholderColor;
            set => _entry.PlaceholderColor = value;
        }

        public Color SuggestionViewBackgroundColor
        {
            get => _suggestions.BackgroundColor;
            set => _suggestions.BackgroundColor = value;
        }

        public double SuggestionViewHeight
        {
            get => _suggestions.HeightRequest;
            set => _suggestions.HeightRequest = value;
        }

        private void ShowSuggestions(string text)
        {
            var matches = string.IsNullOrEmpty(text) || ItemsSource == null
                ? new object[0]
                : ItemsSource.Cast<object>().Where(item => Filter != null
                    ? Filter.Filter(item, text, CompletionMode.StartsWith)
                    : (GetSearchText(item) ?? string.Empty).StartsWith(text, StringComparison.CurrentCultureIgnoreCase)).ToArray();
            _suggestions.ItemsSource = matches;
            _suggestions.IsVisible = matches.Length > 0;
        }

        private void OnSuggestionTapped(object item)
        {
            SelectedItem = item;
            Text = GetSearchText(item);
            _suggestions.IsVisible = false;
            SuggestionItemSelected?.Invoke(this, new SuggestionItemSelectedEventArgs(item));
        }

        private string GetSearchText(object item)
        {
            var value = TextSearchPath == null ? item : item?.GetType().GetProperty(TextSearchPath)?.GetValue(item);
            return value?.ToString();
        }
    }
}

namespace Telerik.XamarinForms.Input.AutoComplete
{
    public interface IAutoCompleteFilter
    {
        bool Filter(object item, string searchText, CompletionMode completionMode);
    }

    public enum CompletionMode
    {
        StartsWith
    }

    public enum SuggestMode
    {
        SuggestAppend
    }

    public enum SuggestionsDisplayMode
    {
        Plain
    }

    public class SuggestionItemSelectedEventArgs : EventArgs
    {
        public SuggestionItemSelectedEventArgs(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; }
    }
}
