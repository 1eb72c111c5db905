/*
 * Builds a picker footer template: a teal horizontal bar with a cancel button and an OK button,
 * whose commands come from the control the template is applied to. Colors and styles are looked up
 * on the page first, then on the application.
 */
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services;
using System.Resources;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        private ControlTemplate CreateSelectorFooterTemplate()
        {
            // The factory runs each time the template is applied, so every templated control gets
            // its own footer and buttons.
            return new ControlTemplate(() =>
            {
                var footer = new StackLayout
                {
                    BackgroundColor = (Color)GetStaticResourceValue("teal"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d
                };

                var cancelButton = new Button
                {
                    Style = (Style)GetStaticResourceValue("BaseButtonsStyle"),
                    BackgroundColor = Color.Transparent
                };
                cancelButton.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
                // TemplateBinding resolves against the templated parent, which must expose
                // CancelCommand; without it the button runs nothing.
                cancelButton.SetBinding(Button.CommandProperty, new TemplateBinding("CancelCommand"));
                // EndAndExpand lets cancel absorb the spare width, which pushes both buttons to
                // the right end of the bar.
                cancelButton.HorizontalOptions = LayoutOptions.EndAndExpand;
                // A dynamic resource keeps the label in step with later changes to the resource
                // dictionaries.
                cancelButton.SetDynamicResource(Button.TextProperty, "CancelText");
                cancelButton.TextColor = Color.Black;
                footer.Children.Add(cancelButton);

                var acceptButton = new Button
                {
                    Style = (Style)GetStaticResourceValue("BaseButtonsStyle"),
                    BackgroundColor = Color.Transparent
                };
                acceptButton.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
                acceptButton.SetBinding(Button.CommandProperty, new TemplateBinding("AcceptCommand"));
                acceptButton.HorizontalOptions = LayoutOptions.End;
                acceptButton.SetDynamicResource(Button.TextProperty, "ButtonOk");
                acceptButton.TextColor = Color.Black;
                footer.Children.Add(acceptButton);

                return footer;
            });
        }

        private object GetStaticResourceValue(string key)
        {
            // Page-level resources win over application resources that use the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The dictionary indexer throws KeyNotFoundException when the application lacks the
            // key too.
            return Application.Current.Resources[key];
        }
    }
}
