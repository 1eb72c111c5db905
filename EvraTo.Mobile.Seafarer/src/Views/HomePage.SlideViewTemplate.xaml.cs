/*
 * Builds in code a shared control template for a Telerik slide view. The templated content fills a
 * grid, with a "previous" arrow at the top left, a "next" arrow at the top right, and centred page
 * indicators on top. Each arrow is a red glyph label with a red button stacked in the same grid
 * cell, and the button carries the command. Template bindings tie visibility, font size, commands
 * and indicator templates to properties of the templated control, so that control must expose
 * those property names.
 */
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using Telerik.XamarinForms.Primitives;
using Telerik.XamarinForms.Primitives.SlideView;
using System.Net.Http;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class HomePage : BaseViewMasterDetail
    {
        /// <summary>
        /// The factory method is passed as a delegate, so it is called each time the template is
        /// applied and each slide view gets its own set of child views.
        /// </summary>
        internal static readonly ControlTemplate SlideViewTemplate = new ControlTemplate(CreateSlideViewTemplate);

        private static double SlideButtonOpacity
        {
            // On iOS the arrow buttons are opaque (1). On every other platform they are fully
            // transparent (0), so only the label glyph behind them shows.
            get { return Device.RuntimePlatform == Device.iOS ? 1d : 0d; }
        }

        private static View CreateSlideViewTemplate()
        {
            var root = new Grid();
            // Added first so the slide content is drawn beneath the arrows and indicators.
            root.Children.Add(new ContentPresenter());

            var previousGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // Hides the whole arrow, both glyph and button, when the control's ShowButtons is
            // false.
            previousGrid.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("ShowButtons"));

            var previousLabel = new Label
            {
                Text = "‹",
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Red
            };
            previousLabel.SetBinding(Label.FontSizeProperty, new TemplateBinding("SlideButtonsSize"));
            previousGrid.Children.Add(previousLabel);

            var previousButton = new Button
            {
                BackgroundColor = Color.Red,
                InputTransparent = false,
                Opacity = SlideButtonOpacity
            };
            previousButton.SetBinding(Button.CommandProperty, new TemplateBinding("PreviousItemCommand"));
            // Neither child sets a row or column, so both share one cell. The button is added
            // last, so it sits on top of the label.
            previousGrid.Children.Add(previousButton);
            root.Children.Add(previousGrid);

            var nextGrid = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.End
            };
            nextGrid.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("ShowButtons"));

            var nextLabel = new Label
            {
                Text = "›",
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.Red
            };
            nextLabel.SetBinding(Label.FontSizeProperty, new TemplateBinding("SlideButtonsSize"));
            nextGrid.Children.Add(nextLabel);

            var nextButton = new Button
            {
                BackgroundColor = Color.Red,
                InputTransparent = false,
                Opacity = SlideButtonOpacity
            };
            nextButton.SetBinding(Button.CommandProperty, new TemplateBinding("NextItemCommand"));
            nextGrid.Children.Add(nextButton);
            root.Children.Add(nextGrid);

            // Input-transparent so that touches on the indicators pass through to the slide
            // content underneath.
            var indicators = new SlideViewIndicators
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            // The "." path binds the templated slide view itself as the indicators' owner.
            indicators.SetBinding(SlideViewIndicators.OwnerProperty, new TemplateBinding("."));
            indicators.SetBinding(SlideViewIndicators.SelectedIndicatorTemplateProperty, new TemplateBinding("SelectedIndicatorTemplate"));
            indicators.SetBinding(SlideViewIndicators.IndicatorTemplateProperty, new TemplateBinding("IndicatorTemplate"));
            indicators.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("ShowIndicators"));
            root.Children.Add(indicators);

            return root;
        }
    }
}
