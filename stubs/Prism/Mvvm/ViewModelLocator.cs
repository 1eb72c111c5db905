// Stand-in for Prism's ViewModelLocator (Prism is not served by the package registry).
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    /// <summary>
    /// Gives a page its view model when AutowireViewModel is set to true: the type registered for
    /// the page, else the type named by the convention "N.Views.XPage" -> "N.ViewModels.XPageViewModel"
    /// in the page's assembly. The application builds it through its container.
    /// </summary>
    public static class ViewModelLocator
    {
        private static readonly Dictionary<Type, Type> _registered = new Dictionary<Type, Type>();

        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if ((bool)newValue)
                        Autowire(bindable);
                });

        /// <summary>Builds a view model of the given type for the given view; set by the application.</summary>
        internal static Func<BindableObject, Type, object> ViewModelFactory { get; set; }

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        internal static void Register(Type viewType, Type viewModelType)
        {
            lock (_registered)
                _registered[viewType] = viewModelType;
        }

        internal static void Autowire(BindableObject view)
        {
            var viewModelType = FindViewModelType(view.GetType());
            if (viewModelType != null)
                view.BindingContext = ViewModelFactory(view, viewModelType);
        }

        private static Type FindViewModelType(Type viewType)
        {
            lock (_registered)
            {
                if (_registered.TryGetValue(viewType, out var registered))
                    return registered;
            }
            if (!viewType.FullName.Contains(".Views."))
                return null;
            return viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
        }
    }
}
