/*
 * Builds, in code, a teal horizontal footer row that holds a cancel button and an OK button. Each
 * button's command comes from a TemplateBinding to CancelCommand or AcceptCommand, so the commands
 * resolve only once the row is used inside a control template. Colors and styles are read once
 * from the page's Resources. Border colors and button texts are dynamic resources, so they follow
 * later resource changes.
 */
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseOverviewPage: BaseViewMasterDetail
    {
        object LoadDataTemplate()
        {
            // On iOS the buttons are 20 units apart. Other platforms get no spacing and use the
            // Android left margin set below instead.
            StackLayout cancelLayout = new StackLayout { BackgroundColor = (Color)Resources["teal"], HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, Spacing = Device.RuntimePlatform == Device.iOS ? 20 : 0 };
            Button btnCancel = new Button { Style = (Style)Resources["BaseButtonsStyle"], BackgroundColor = Color.Transparent };
            btnCancel.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
            btnCancel.SetBinding(Button.CommandProperty, new TemplateBinding("CancelCommand"));
            // EndAndExpand lets the cancel button take the spare width, which pushes both buttons
            // toward the right edge.
            btnCancel.HorizontalOptions = LayoutOptions.EndAndExpand;
            btnCancel.Margin = Device.RuntimePlatform == Device.Android ? new Thickness(25, 0, 0, 0) : new Thickness(0);
            btnCancel.SetDynamicResource(Button.TextProperty, "CancelText");
            btnCancel.TextColor = (Color)Resources["MarineBlack"];
            cancelLayout.Children.Add(btnCancel);

            Button btnUpload = new Button { Style = (Style)Resources["BaseButtonsStyle"] };
            btnUpload.Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 0, 15, 0) : new Thickness(0);
            btnUpload.BackgroundColor = Color.Transparent;
            btnUpload.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
            btnUpload.SetBinding(Button.CommandProperty, new TemplateBinding("AcceptCommand"));
            btnUpload.HorizontalOptions = LayoutOptions.End;
            btnUpload.SetDynamicResource(Button.TextProperty, "ButtonOk");
            btnUpload.TextColor = (Color)Resources["MarineBlack"];
            cancelLayout.Children.Add(btnUpload);

            // The object return type fits Func<object>, the loader type that the Xamarin.Forms
            // DataTemplate and ControlTemplate constructors accept.
            return cancelLayout;
        }
    }
}
