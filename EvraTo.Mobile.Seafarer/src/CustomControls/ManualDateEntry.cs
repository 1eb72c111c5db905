using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Entry for typing a date (the view models parse it as dd/MM/yyyy): Date is the typed text,
    /// kept in step with Text both ways. The colours are the frame the page draws around it.
    /// </summary>
    public class ManualDateEntry : Entry
    {
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(string), typeof(ManualDateEntry), default(string), BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((ManualDateEntry)bindable).Text = (string)newValue);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ManualDateEntry), Color.Default);

        public static readonly BindableProperty BottomLineColorProperty =
            BindableProperty.Create(nameof(BottomLineColor), typeof(Color), typeof(ManualDateEntry), Color.Default);

        public static readonly BindableProperty CustomBackGroundColorProperty =
            BindableProperty.Create(nameof(CustomBackGroundColor), typeof(Color), typeof(ManualDateEntry), Color.Default);

        public ManualDateEntry()
        {
            TextChanged += (sender, e) => Date = e.NewTextValue;
        }

        public string Date
        {
            get { return (string)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color BottomLineColor
        {
            get { return (Color)GetValue(BottomLineColorProperty); }
            set { SetValue(BottomLineColorProperty, value); }
        }

        public Color CustomBackGroundColor
        {
            get { return (Color)GetValue(CustomBackGroundColorProperty); }
            set { SetValue(CustomBackGroundColorProperty, value); }
        }
    }
}
