// Stand-in for Telerik's pickers (Telerik.XamarinForms.Input): RadDatePicker over a Xamarin.Forms DatePicker, and
// RadTemplatedPicker, a label that opens its selector template in place with OK and Cancel; OK runs the selector
// settings' AcceptCommand.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class PickerPopupSelectorSettings : BindableObject
    {
        public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(PickerPopupSelectorSettings));

        public static readonly BindableProperty HeaderLabelTextProperty = BindableProperty.Create(nameof(HeaderLabelText), typeof(string), typeof(PickerPopupSelectorSettings));

        public ICommand AcceptCommand
        {
            get => (ICommand)GetValue(AcceptCommandProperty);
            set => SetValue(AcceptCommandProperty, value);
        }

        public string HeaderLabelText
        {
            get => (string)GetValue(HeaderLabelTextProperty);
            set => SetValue(HeaderLabelTextProperty, value);
        }

        /// <summary>
        /// IsPopupModal, HeaderTemplate and FooterTemplate are only stored in this stub and nothing
        /// reads them, while Telerik applies them to its popup.
        /// </summary>
        public bool IsPopupModal { get; set; }

        public ControlTemplate HeaderTemplate { get; set; }

        public ControlTemplate FooterTemplate { get; set; }

        internal void Accept()
        {
            if (AcceptCommand?.CanExecute(null) == true)
                AcceptCommand.Execute(null);
        }
    }

    /// <summary>Base of the pickers: their selector settings bind against the picker's binding context.</summary>
    public abstract class PickerBase : ContentView
    {
        private PickerPopupSelectorSettings _selectorSettings;

        public PickerPopupSelectorSettings SelectorSettings
        {
            get => _selectorSettings;
            set
            {
                _selectorSettings = value;
                SetInheritedBindingContext(value, BindingContext);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_selectorSettings != null)
                SetInheritedBindingContext(_selectorSettings, BindingContext);
        }
    }

    public class RadDatePicker : PickerBase
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(RadDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is DateTime date)
                    ((RadDatePicker)bindable)._picker.Date = date;
            });

        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime?), typeof(RadDatePicker),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is DateTime date)
                    ((RadDatePicker)bindable).SetRange(date, null);
            });

        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime?), typeof(RadDatePicker),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is DateTime date)
                    ((RadDatePicker)bindable).SetRange(null, date);
            });

        private readonly DatePicker _picker = new DatePicker();

        /// <summary>
        /// Either bound may be set first, in any order (a bound not set yet is the default date), so
        /// the other one gives way rather than the picker refusing it.
        /// </summary>
        private void SetRange(DateTime? minimum, DateTime? maximum)
        {
            if (minimum is DateTime min)
            {
                if (_picker.MaximumDate < min)
                    _picker.MaximumDate = min;
                _picker.MinimumDate = min;
            }
            if (maximum is DateTime max)
            {
                if (_picker.MinimumDate > max)
                    _picker.MinimumDate = max;
                _picker.MaximumDate = max;
            }
        }

        public RadDatePicker()
        {
            // A date picked by the user is taken and accepted; a date set from outside only shows.
            _picker.DateSelected += (sender, e) =>
            {
                if (Date != e.NewDate)
                {
                    Date = e.NewDate;
                    // AcceptCommand runs here as soon as a date is picked, whereas Telerik's date
                    // picker runs it when OK is pressed in its popup.
                    SelectorSettings?.Accept();
                }
            };
            Content = _picker;
        }

        /// <summary>
        /// Setting Date to null leaves the last date shown in this stub, and SpinnerFormat,
        /// DisplayTemplate and PlaceholderTemplate are never read; Telerik shows the placeholder
        /// for a null date.
        /// </summary>
        public DateTime? Date
        {
            get => (DateTime?)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public DateTime? MinimumDate
        {
            get => (DateTime?)GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        public DateTime? MaximumDate
        {
            get => (DateTime?)GetValue(MaximumDateProperty);
            set => SetValue(MaximumDateProperty, value);
        }

        public string DisplayStringFormat
        {
            get => _picker.Format;
            set => _picker.Format = value;
        }

        public string SpinnerFormat { get; set; }

        public ControlTemplate DisplayTemplate { get; set; }

        public ControlTemplate PlaceholderTemplate { get; set; }
    }

    public class RadTemplatedPicker : PickerBase
    {
        private readonly Label _display = new Label();

        public RadTemplatedPicker()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => OpenSelector();
            _display.GestureRecognizers.Add(tap);
            Content = _display;
        }

        public Style DisplayLabelStyle
        {
            get => _display.Style;
            set => _display.Style = value;
        }

        /// <summary>
        /// Here the format string itself becomes the label's text, unlike Telerik, which formats
        /// the picked value with it.
        /// </summary>
        public string DisplayStringFormat
        {
            get => _display.Text;
            set => _display.Text = value;
        }

        public ControlTemplate SelectorTemplate { get; set; }

        private void OpenSelector()
        {
            var ok = new Button { Text = "OK" };
            ok.Clicked += (sender, e) =>
            {
                Content = _display;
                SelectorSettings?.Accept();
            };
            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += (sender, e) => Content = _display;
            Content = new StackLayout
            {
                Children =
                {
                    new Label { Text = SelectorSettings?.HeaderLabelText },
                    (View)SelectorTemplate.CreateContent(),
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancel, ok } }
                }
            };
        }
    }
}
