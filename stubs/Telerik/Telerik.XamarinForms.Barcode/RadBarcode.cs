// Stand-in for Telerik's barcode (Telerik.XamarinForms.Barcode): the value and symbology on a plain view; nothing is
// drawn.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Barcode
{
    public class RadBarcode : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(RadBarcode));

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public SymbologyBase Symbology { get; set; }
    }

    public abstract class SymbologyBase
    {
    }

    public class QRCode : SymbologyBase
    {
        public SizingMode SizingMode { get; set; }
    }

    public enum SizingMode
    {
        Stretch
    }
}
