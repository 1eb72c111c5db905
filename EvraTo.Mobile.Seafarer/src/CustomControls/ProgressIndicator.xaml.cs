/*
 * Provides a content view whose busyIndicatorLayout element is hidden or shown by a bindable flag,
 * and which also exposes a bindable progress color. Setting IsPullToRefreshEnabled triggers a
 * static change callback that sets the layout's visibility to the opposite of the flag.
 */
using System.CodeDom.Compiler;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressIndicator : ContentView
    {
        public ProgressIndicator() => InitializeComponent();

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        public Color ProgressColor
        {
            get => (Color)GetValue(ProgressColorProperty);
            set => SetValue(ProgressColorProperty, value);
        }

        /// <summary>
        /// The callback runs only when the value changes, so the default of false never triggers it
        /// and the layout keeps its XAML visibility until the flag is set.
        /// </summary>
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(propertyName: nameof(IsPullToRefreshEnabled), returnType: typeof(bool), declaringType: typeof(ProgressIndicator), defaultValue: false, propertyChanged: IsPullToRefresh());

        /// <summary>
        /// The default is read once, when the static fields initialize, so Application.Current and
        /// its PrimaryColor resource must exist before this control is first used.
        /// </summary>
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(ProgressIndicator), Application.Current.Resources["PrimaryColor"]);

        static BindableProperty.BindingPropertyChangedDelegate IsPullToRefresh()
        {
            return (obj, oldValue, newValue) =>
            {
                var progressIndicator = obj as ProgressIndicator;
                // Visibility is the inverse of the flag: true hides the busy layout and false
                // shows it again.
                if ((bool)newValue)
                    progressIndicator.busyIndicatorLayout.IsVisible = false;
                else
                    progressIndicator.busyIndicatorLayout.IsVisible = true;

            };
        }
    }
}
