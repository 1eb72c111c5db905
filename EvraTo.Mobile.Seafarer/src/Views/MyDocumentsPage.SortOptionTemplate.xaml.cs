/*
 * Builds in code the item template for the page's sort option chips. Each chip is a bordered frame
 * holding a label and an icon that starts hidden. Data triggers bound to the item's IsSelected
 * switch the fill, the text colour and the icon's visibility. Tapping a chip passes the item to
 * the SortTappedCommand on the nearest ContentPage's binding context. Resources are looked up on
 * the page first, then application-wide, and the icon height comes from calling the OnScreenSize
 * markup extension directly with a minimal service provider.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.Views;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Services;
using Prism.Services;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Resources;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Behaviors;
using EvraTo.Mobile.Seafarer.Extension;
using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using Telerik.XamarinForms.Input;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class MyDocumentsPage : BaseViewMasterDetail
    {
        private DataTemplate CreateSortOptionTemplate()
        {
            // Passing the loader method means it runs once per created item view, so every chip
            // gets its own frame, gesture recognizer and triggers rather than sharing instances.
            return new DataTemplate(LoadSortOptionTemplate);
        }

        private View LoadSortOptionTemplate()
        {
            var primaryColor = FindResource<Color>("PrimaryColor");

            var frame = new Frame
            {
                Margin = new Thickness(0, 10, 10, 0),
                Padding = new Thickness(10, 3),
                BackgroundColor = Color.Transparent,
                BorderColor = primaryColor,
                CornerRadius = 3f,
                HasShadow = false,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // This attached property only has an effect when the chip's parent is a FlexLayout,
            // where it pins the chip to the start of the cross axis.
            FlexLayout.SetAlignSelf(frame, FlexAlignSelf.Start);

            // The three IsSelected triggers together turn a selected chip into a filled one:
            // primary background, white text and a visible icon. When the condition stops
            // matching, each property reverts to the value set directly on the element.
            var frameSelectedTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("IsSelected"),
                Value = "true"
            };
            frameSelectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = primaryColor
            });
            frame.Triggers.Add(frameSelectedTrigger);

            var tapGesture = new TapGestureRecognizer();
            // The chip's own BindingContext is the sort option, so the command has to be found by
            // walking up to the page's binding context. The parameter binding "." hands the option
            // item itself to the command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                "BindingContext.SortTappedCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tapGesture);

            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            var label = new Label
            {
                Style = FindResource<Style>("LabelMedium11Style"),
                TextColor = primaryColor
            };
            label.SetBinding(Label.TextProperty, new Binding("Description"));

            var labelSelectedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSelected"),
                Value = "true"
            };
            labelSelectedTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = Color.White
            });
            label.Triggers.Add(labelSelectedTrigger);
            stack.Children.Add(label);

            var icon = new SvgIcon
            {
                Margin = new Thickness(5, 0, 0, 0)
            };
            // White only shows against the primary-coloured fill, which is why the icon is visible
            // only while the chip is selected.
            icon.SetValue(SvgIcon.ColorValueProperty, Color.White);

            var iconSize = new OnScreenSize
            {
                DefaultSize = "7",
                Medium = "8",
                Large = "9",
                ExtraLarge = "10"
            };
            // The extension is evaluated by hand, so it is given the icon and
            // HeightRequestProperty as its target. The cast throws if the returned value is not a
            // double.
            icon.HeightRequest = (double)((IMarkupExtension)iconSize).ProvideValue(
                new ValueTargetProvider(icon, VisualElement.HeightRequestProperty));
            icon.HorizontalOptions = LayoutOptions.Start;
            icon.IsVisible = false;
            icon.SetValue(CachedImage.SourceProperty, (ImageSource)"resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.UnreadCross.svg");
            icon.VerticalOptions = LayoutOptions.Center;

            var iconSelectedTrigger = new DataTrigger(typeof(SvgIcon))
            {
                Binding = new Binding("IsSelected"),
                Value = "true"
            };
            iconSelectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = true
            });
            icon.Triggers.Add(iconSelectedTrigger);
            stack.Children.Add(icon);

            frame.Content = stack;
            return frame;
        }

        private T FindResource<T>(string key)
        {
            // Page-level entries win over application-level ones. If the key is in neither, the
            // application indexer throws, and a value of a different type fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Answers only requests for IProvideValueTarget, returning itself, and returns null for
        /// every other service type, so the markup extension sees just its target object and
        /// property.
        /// </summary>
        private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
        {
            public ValueTargetProvider(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
