// Stand-in for Telerik's RadPopup (Telerik.XamarinForms.Primitives): while open, the popup shows its content
// template over the layout it is attached to, as the last child of that layout.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class RadPopup : ContentView
    {
        public static readonly BindableProperty PopupProperty = BindableProperty.CreateAttached("Popup", typeof(RadPopup), typeof(RadPopup), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is RadPopup popup)
                    popup._target = bindable as Layout<View>;
            });

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadPopup), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((RadPopup)bindable).OnIsOpenChanged((bool)newValue));

        private Layout<View> _target;

        public static void SetPopup(BindableObject target, RadPopup popup) => target.SetValue(PopupProperty, popup);

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public DataTemplate ContentTemplate { get; set; }

        public Color OutsideBackgroundColor { get; set; }

        public PlacementMode Placement { get; set; }

        private void OnIsOpenChanged(bool isOpen)
        {
            if (isOpen)
            {
                var content = (View)ContentTemplate?.CreateContent();
                if (content != null && Placement == PlacementMode.Center)
                    content.HorizontalOptions = content.VerticalOptions = LayoutOptions.Center;
                Content = content;
                BackgroundColor = OutsideBackgroundColor;
                // The popup becomes the target's last child, so that layout places it instead of
                // it floating over the page as Telerik's popup does. Without a Layout<View>
                // target, nothing is shown.
                _target?.Children.Add(this);
            }
            else
            {
                _target?.Children.Remove(this);
            }
        }
    }

    public enum PlacementMode
    {
        Center
    }
}
