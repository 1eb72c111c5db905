/*
 * A reusable header view for pages, driven by bindable properties that a page sets in markup or
 * binds to its view model. The properties are a close command, a help parameter string and six
 * visibility flags. Each CLR property wraps GetValue and SetValue on its static BindableProperty,
 * so bindings and direct assignments share the same stored value.
 */
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopBackNavigationView : ContentView
    {
        /// <summary>
        /// All eight properties use TwoWay as their default binding mode, so a value changed on the
        /// view is written back to a bound source. Only a Prism DelegateCommand fits this
        /// property's declared type, and it is null until bound.
        /// </summary>
        public static readonly BindableProperty CloseCommandProperty =
        BindableProperty.Create(nameof(CloseCommand), typeof(DelegateCommand), typeof(TopBackNavigationView), null, BindingMode.TwoWay);
       
        /// <summary>
        /// Each boolean flag starts as false, default(bool), until a page sets or binds it.
        /// </summary>
        public static readonly BindableProperty IsInfoIconVisibleProperty =
       BindableProperty.Create(nameof(IsInfoIconVisible), typeof(bool), typeof(TopBackNavigationView), default(bool), BindingMode.TwoWay);

        /// <summary>
        /// Starts as null, because default(string) is null, so any reader must handle a missing
        /// parameter.
        /// </summary>
        public static readonly BindableProperty HelpCommandParameterProperty =
       BindableProperty.Create(nameof(HelpCommandParameter), typeof(string), typeof(TopBackNavigationView), default(string), BindingMode.TwoWay);

        public static readonly BindableProperty IsCloseIconVisibleProperty =
        BindableProperty.Create(nameof(IsCloseIconVisible), typeof(bool), typeof(TopBackNavigationView), default(bool), BindingMode.TwoWay);
       
        public static readonly BindableProperty IsBackVisibleProperty =
        BindableProperty.Create(nameof(IsBackVisible), typeof(bool), typeof(TopBackNavigationView), default(bool), BindingMode.TwoWay);

        public static readonly BindableProperty IsContactUsVisibleProperty =
        BindableProperty.Create(nameof(IsContactUsVisible), typeof(bool), typeof(TopBackNavigationView), default(bool), BindingMode.TwoWay);

        public static readonly BindableProperty IsFilterIconVisibleProperty =
        BindableProperty.Create(nameof(IsFilterIconVisible), typeof(bool), typeof(TopBackNavigationView), default(bool), BindingMode.TwoWay);

        public static readonly BindableProperty IsSortIconVisibleProperty =
        BindableProperty.Create(nameof(IsSortIconVisible), typeof(bool), typeof(TopBackNavigationView), default(bool), BindingMode.TwoWay);
        public TopBackNavigationView()
        {
            // Loads the compiled XAML markup; the XamlCompilation attribute makes the compiler
            // compile it rather than parse it at runtime.
            InitializeComponent();
        }

        public DelegateCommand CloseCommand
        {
            // Returns null when nothing is bound, because the property's default value is null.
            get { return (DelegateCommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }
        public bool IsInfoIconVisible
        {
            // The cast from GetValue cannot meet null here, because the property's default value
            // is false rather than null.
            get { return (bool)GetValue(IsInfoIconVisibleProperty); }
            set { SetValue(IsInfoIconVisibleProperty, value); }
        }
        public string HelpCommandParameter
        {
            get { return (string)GetValue(HelpCommandParameterProperty); }
            set { SetValue(HelpCommandParameterProperty, value); }
        }

        public bool IsCloseIconVisible
        {
            get { return (bool)GetValue(IsCloseIconVisibleProperty); }
            set { SetValue(IsCloseIconVisibleProperty, value); }
        }

     
        public bool IsBackVisible
        {
            get { return (bool)GetValue(IsBackVisibleProperty); }
            set { SetValue(IsBackVisibleProperty, value); }
        }

        public bool IsContactUsVisible
        {
            get { return (bool)GetValue(IsContactUsVisibleProperty); }
            set { SetValue(IsContactUsVisibleProperty, value); }
        }

        public bool IsFilterIconVisible
        {
            get { return (bool)GetValue(IsFilterIconVisibleProperty); }
            set { SetValue(IsFilterIconVisibleProperty, value); }
        }

        public bool IsSortIconVisible
        {
            // The property is registered as bool, so SetValue and GetValue exchange only boolean
            // values.
            get { return (bool)GetValue(IsSortIconVisibleProperty); }
            set { SetValue(IsSortIconVisibleProperty, value); }
        }
    }



}
