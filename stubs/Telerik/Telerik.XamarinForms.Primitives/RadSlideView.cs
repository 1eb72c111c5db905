// Stand-in for Telerik's RadSlideView (Telerik.XamarinForms.Primitives): shows one item of its items source at a time
// through the item template; the next/previous commands move between items.
using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Telerik.XamarinForms.Primitives.SlideView;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class RadSlideView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadSlideView),
            propertyChanged: (bindable, oldValue, newValue) => ((RadSlideView)bindable).ShowItem());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(RadSlideView), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((RadSlideView)bindable).OnSelectedIndexChanged());

        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(RadSlideView), Color.Default);

        private DataTemplate _itemTemplate;

        public RadSlideView()
        {
            NextItemCommand = new Command(() => Slide(1));
            PreviousItemCommand = new Command(() => Slide(-1));
        }

        public event EventHandler<SlideViewSlidedToIndexEventArgs> SlidedToIndex;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set
            {
                _itemTemplate = value;
                ShowItem();
            }
        }

        public Color IndicatorColor
        {
            get => (Color)GetValue(IndicatorColorProperty);
            set => SetValue(IndicatorColorProperty, value);
        }

        /// <summary>
        /// These indicator and button settings are only stored. This stub draws no indicators or
        /// slide buttons and has no swipe gesture, whereas Telerik's slide view shows them and
        /// slides on swipe.
        /// </summary>
        public double IndicatorFontSize { get; set; }

        public double SelectedIndicatorFontSize { get; set; }

        public bool IsInfiniteScrollingEnabled { get; set; }

        public LayoutOptions VerticalContentOptions { get; set; } = LayoutOptions.Fill;

        public bool ShowButtons { get; set; } = true;

        public bool ShowIndicators { get; set; } = true;

        public double SlideButtonsSize { get; set; }

        public DataTemplate IndicatorTemplate { get; set; }

        public DataTemplate SelectedIndicatorTemplate { get; set; }

        public ICommand NextItemCommand { get; }

        public ICommand PreviousItemCommand { get; }

        private void Slide(int step)
        {
            var count = ItemsSource?.Cast<object>().Count() ?? 0;
            var index = SelectedIndex + step;
            if (IsInfiniteScrollingEnabled && count > 0)
                index = (index + count) % count;
            if (index >= 0 && index < count)
                SelectedIndex = index;
        }

        private void OnSelectedIndexChanged()
        {
            ShowItem();
            SlidedToIndex?.Invoke(this, new SlideViewSlidedToIndexEventArgs(SelectedIndex));
        }

        private void ShowItem()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var view = item == null ? null : template?.CreateContent() as View;
            if (view != null)
            {
                view.BindingContext = item;
                view.VerticalOptions = VerticalContentOptions;
            }
            Content = view;
        }
    }
}
