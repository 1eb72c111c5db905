/*
 * Builds in code the view for one filter option on the documents page: a bordered frame that holds
 * a description label and a small icon. Each element binds to the option item. Data triggers on
 * the item's IsSelected flag fill the frame with the primary colour, turn the text white and show
 * the icon. Tapping the frame sends the item to the FilterTappedCommand of the nearest
 * ContentPage's binding context. FindStaticResource supplies colours and styles, looking in the
 * page first and then the application.
 */
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class MyDocumentsPage: BaseViewMasterDetail
    {
        /// <summary>
        /// Each call creates a new element tree, so every option gets its own frame, gestures and
        /// triggers rather than sharing instances.
        /// </summary>
        private object LoadFilterOptionTemplate()
        {
            var filterFrame = new Frame
            {
                Margin = new Thickness(0, 10, 10, 0),
                Padding = new Thickness(10, 5),
                BackgroundColor = Color.Transparent,
                BorderColor = (Color)FindStaticResource("PrimaryColor"),
                CornerRadius = 3,
                HasShadow = false,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            FlexLayout.SetAlignSelf(filterFrame, FlexAlignSelf.Start);

            // When IsSelected stops matching, the trigger removes its setter, and the background
            // goes back to the transparent value set above.
            var selectedFrameTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("IsSelected"),
                Value = "true"
            };
            selectedFrameTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindStaticResource("PrimaryColor")
            });
            filterFrame.Triggers.Add(selectedFrameTrigger);

            var filterTapGesture = new TapGestureRecognizer();
            // The frame's own binding context is the option item, so the command is taken from the
            // enclosing ContentPage's binding context through an ancestor lookup.
            filterTapGesture.SetBinding(
                TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.FilterTappedCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            // "." passes the whole option item as the parameter, so the command knows which filter
            // was tapped.
            filterTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            filterFrame.GestureRecognizers.Add(filterTapGesture);

            var contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            var descriptionLabel = new Label
            {
                Style = (Style)FindStaticResource("LabelMedium11Style")
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            descriptionLabel.TextColor = (Color)FindStaticResource("PrimaryColor");

            var selectedLabelTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSelected"),
                Value = "true"
            };
            selectedLabelTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = Color.White
            });
            descriptionLabel.Triggers.Add(selectedLabelTrigger);
            contentLayout.Children.Add(descriptionLabel);

            var unreadIcon = new SvgIcon
            {
                Margin = new Thickness(2, 0, 0, 0)
            };
            // White is fixed here because the icon is only visible on the primary-coloured
            // background of a selected frame.
            unreadIcon.SetValue(SvgIcon.ColorValueProperty, Color.White);

            // The size markup extension is run by hand with the strings it would get from XAML.
            var iconSize = new OnScreenSize
            {
                DefaultSize = "7",
                Medium = "8",
                Large = "9",
                ExtraLarge = "10"
            };
            // The value target gives the extension the icon as its target and HeightRequest as the
            // target property. The icon's container and the frame come after it in the object
            // array.
            var sizeServiceProvider = new XamlServiceProvider();
            sizeServiceProvider.Add(
                typeof(IProvideValueTarget),
                new SimpleValueTargetProvider(
                    new object[] { unreadIcon, contentLayout, filterFrame },
                    VisualElement.HeightRequestProperty,
                    null));
            // ProvideValue returns an object, which is cast to double for HeightRequest.
            unreadIcon.HeightRequest = (double)((IMarkupExtension)iconSize).ProvideValue(sizeServiceProvider);

            unreadIcon.HorizontalOptions = LayoutOptions.Start;
            // The icon stays hidden until the trigger below shows it while the option is selected.
            unreadIcon.IsVisible = false;
            unreadIcon.Source = "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.UnreadCross.svg";
            unreadIcon.VerticalOptions = LayoutOptions.Center;

            var selectedIconTrigger = new DataTrigger(typeof(SvgIcon))
            {
                Binding = new Binding("IsSelected"),
                Value = "true"
            };
            selectedIconTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = true
            });
            unreadIcon.Triggers.Add(selectedIconTrigger);
            contentLayout.Children.Add(unreadIcon);

            filterFrame.Content = contentLayout;
            return filterFrame;
        }

        /// <summary>
        /// Page resources are checked before application resources, so a key defined on the page
        /// overrides one with the same name on the application.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // The null-conditional covers the case where there is no current Application.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // Throwing here reports the missing key by name instead of failing later in a cast.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
