/*
 * Builds, in code, the item templates for this page's rows of icons and of attachment thumbnails,
 * styling their views through a lookup that checks the page's own resources before the
 * application's. Each template wraps a factory that creates fresh views for every item, so
 * bindings resolve against that item's binding context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ReportSafetyConcernPage : BaseViewMasterDetail
    {
        /// <summary>
        /// A key in the page's dictionary shadows the same key at application level. A key found in
        /// neither dictionary makes the application indexer throw instead of returning null.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Item template showing an icon inside a rounded frame
        /// </summary>
        private DataTemplate CreateIconTemplate()
        {
            // Views are created inside the lambda rather than once outside it, so no two items
            // share an Image or Frame.
            return new DataTemplate(() =>
            {
                var iconImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 25,
                    WidthRequest = 60,
                    Margin = new Thickness(0, 5, 5, 5)
                };
                iconImage.SetBinding(Image.SourceProperty, "IconUri");

                var iconLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                iconLayout.Children.Add(iconImage);

                return new Frame
                {
                    HeightRequest = 50,
                    WidthRequest = 50,
                    AutomationId = "RoundedCornerFrameView",
                    HasShadow = false,
                    Style = (Style)GetStaticResource("FrameStyle"),
                    Content = iconLayout
                };
            });
        }

        /// <summary>
        /// Item template showing an attachment thumbnail with a delete icon
        /// </summary>
        private DataTemplate CreateAttachmentTemplate()
        {
            return new DataTemplate(() =>
            {
                var thumbnail = new Image
                {
                    AutomationId = "attachmentThumbNail",
                    HeightRequest = 80,
                    Margin = new Thickness(0, 5, 0, 0),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 50
                };
                // With TwoWay, a change to the image's Source is written back to the item's
                // DocImageSource as well as read from it.
                thumbnail.SetBinding(Image.SourceProperty, "DocImageSource", BindingMode.TwoWay);

                var deleteTap = new TapGestureRecognizer();
                // The command is resolved on the item itself. The "." binding passes the whole
                // item as the parameter, so the command knows which attachment was tapped.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteImage");
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var deleteIcon = new Label
                {
                    AutomationId = "InfoIcon",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = (Color)GetStaticResource("TankerRed"),
                    Style = (Style)GetStaticResource("backNavigationFontAwesome"),
                    Text = "\uF00D"
                };

                // The tap recognizer sits on this fixed 30 by 30 grid rather than on the label, so
                // the touch target does not depend on the glyph's size.
                var deleteLayout = new Grid
                {
                    AutomationId = "DeleteIconLayout",
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 30
                };
                deleteLayout.GestureRecognizers.Add(deleteTap);
                deleteLayout.Children.Add(deleteIcon);

                // Both children share the single cell. The delete layout is added last, so it
                // draws above the thumbnail and sits at its top-right corner through its End and
                // Start options.
                var attachmentGrid = new Grid();
                attachmentGrid.Children.Add(thumbnail);
                attachmentGrid.Children.Add(deleteLayout);

                return attachmentGrid;
            });
        }
    }
}
