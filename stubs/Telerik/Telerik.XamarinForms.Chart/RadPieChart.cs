// Stand-in for Telerik's pie chart (Telerik.XamarinForms.Chart): the chart, its series, palette and legend keep
// their settings and bound data on plain Xamarin.Forms views; no pie is drawn, the legend lists its entries' titles.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    [ContentProperty(nameof(Series))]
    public class RadPieChart : View
    {
        public RadPieChart()
        {
            // The series bind against the chart's binding context.
            Series.CollectionChanged += (sender, e) =>
            {
                foreach (PieSeries series in e.NewItems ?? new PieSeries[0])
                    SetInheritedBindingContext(series, BindingContext);
            };
        }

        public ObservableCollection<PieSeries> Series { get; } = new ObservableCollection<PieSeries>();

        public ChartPalette Palette { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series)
                SetInheritedBindingContext(series, BindingContext);
        }
    }

    public class PieSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(PieSeries),
            propertyChanged: (bindable, oldValue, newValue) => ((PieSeries)bindable).ItemsChanged?.Invoke(bindable, System.EventArgs.Empty));

        /// <summary>Raised when the series gets another data source (the legend follows it).</summary>
        public event System.EventHandler ItemsChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public PropertyNameDataPointBinding LabelBinding { get; set; }

        public PropertyNameDataPointBinding LegendTitleBinding { get; set; }

        public PropertyNameDataPointBinding ValueBinding { get; set; }

        public double RadiusFactor { get; set; }

        public bool IsSelected { get; set; }

        public bool ShowLabels { get; set; }
    }

    /// <summary>Names the property of a data item that gives a data point's value, label or legend title.</summary>
    public class PropertyNameDataPointBinding
    {
        public string Value { get; set; }
    }

    [ContentProperty(nameof(Entries))]
    public class ChartPalette
    {
        public IList<PaletteEntry> Entries { get; } = new List<PaletteEntry>();
    }

    public class PaletteEntry
    {
        public Color FillColor { get; set; }
    }

    /// <summary>One line per data point of the provider's series: the point's legend title.</summary>
    public class RadLegend : ContentView
    {
        private RadPieChart _provider;

        public Color LegendItemFontColor { get; set; }

        public double LegendItemFontSize { get; set; }

        public RadPieChart LegendProvider
        {
            get => _provider;
            set
            {
                _provider = value;
                foreach (var series in value?.Series ?? new ObservableCollection<PieSeries>())
                    series.ItemsChanged += (sender, e) => Update();
                Update();
            }
        }

        private void Update()
        {
            var lines = new StackLayout();
            foreach (var series in _provider?.Series ?? new ObservableCollection<PieSeries>())
                foreach (var item in series.ItemsSource ?? new object[0])
                    lines.Children.Add(new Label
                    {
                        Text = item.GetType().GetProperty(series.LegendTitleBinding?.Value ?? "")?.GetValue(item)?.ToString(),
                        TextColor = LegendItemFontColor,
                        FontSize = LegendItemFontSize
                    });
            Content = lines;
        }
    }
}
