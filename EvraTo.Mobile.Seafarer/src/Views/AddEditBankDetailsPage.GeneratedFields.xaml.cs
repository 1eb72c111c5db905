/*
 * Loads the bank-details page from its XAML, stores each named control in a field, and builds two
 * item templates in code. The constructor's InitializeComponent call must run first: it loads the
 * markup and assigns the fields. The template builders look up styles and colours through
 * FindStaticResource when each item is drawn, checking page resources before application
 * resources.
 */
using System;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.Extension;
using EvraTo.Mobile.Seafarer.Views.Popups;

using EvraTo.Mobile.Seafarer.Controls.Popups;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Essentials;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditBankDetailsPage : BaseViewMasterDetail
    {
        public AddEditBankDetailsPage()
        {
            try
            {
                InitializeComponent();



            }
            catch (Exception e)
            {
                // Any exception from loading is caught, so construction still completes even if
                // some fields were never assigned.
                e.Message.ToString();
            }
        }

        /// <summary>
        /// FindByName returns null for an unknown name, so that field stays null. A control whose
        /// type differs from the cast throws an exception, which the constructor catches.
        /// </summary>
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(AddEditBankDetailsPage));

            this.BeneficiaryYes = ((global::Xamarin.Forms.RadioButton)this.FindByName("BeneficiaryYes"));
            this.beneficiaryLabel = ((global::Xamarin.Forms.Label)this.FindByName("beneficiaryLabel"));
            this.NokYes = ((global::Xamarin.Forms.RadioButton)this.FindByName("NokYes"));
            this.nokLabel = ((global::Xamarin.Forms.Label)this.FindByName("nokLabel"));
            this.AlloteeName = ((global::Xamarin.Forms.Entry)this.FindByName("AlloteeName"));
            this.NokName = ((global::Xamarin.Forms.Entry)this.FindByName("NokName"));
            this.nokPicker = ((global::EvraTo.Mobile.Seafarer.CustomControls.CustomPicker)this.FindByName("nokPicker"));
            this.salaryAccountYes = ((global::Xamarin.Forms.RadioButton)this.FindByName("salaryAccountYes"));
            this.salaryAccountYesLabel = ((global::Xamarin.Forms.Label)this.FindByName("salaryAccountYesLabel"));
            this.salaryAccountNo = ((global::Xamarin.Forms.RadioButton)this.FindByName("salaryAccountNo"));
            this.salaryAccountNoLabel = ((global::Xamarin.Forms.Label)this.FindByName("salaryAccountNoLabel"));
            this.IbanYes = ((global::Xamarin.Forms.RadioButton)this.FindByName("IbanYes"));
            this.IbanYesLabel = ((global::Xamarin.Forms.Label)this.FindByName("IbanYesLabel"));
            this.IbanNo = ((global::Xamarin.Forms.RadioButton)this.FindByName("IbanNo"));
            this.IbanNoLabel = ((global::Xamarin.Forms.Label)this.FindByName("IbanNoLabel"));
            this.IsIbanAvialable = ((global::Xamarin.Forms.StackLayout)this.FindByName("IsIbanAvialable"));
            this.IbanEntry = ((global::Xamarin.Forms.Entry)this.FindByName("IbanEntry"));
            this.CodeStack = ((global::Xamarin.Forms.StackLayout)this.FindByName("CodeStack"));
            this.CodeTypeLabel = ((global::Xamarin.Forms.StackLayout)this.FindByName("CodeTypeLabel"));
            this.CodeTypeFrame = ((global::Xamarin.Forms.Frame)this.FindByName("CodeTypeFrame"));
            this.codePicker = ((global::EvraTo.Mobile.Seafarer.CustomControls.CustomPicker)this.FindByName("codePicker"));
            this.CodeValue = ((global::Xamarin.Forms.StackLayout)this.FindByName("CodeValue"));
            this.CodeValueEntry = ((global::Xamarin.Forms.Entry)this.FindByName("CodeValueEntry"));
            this.currencyPicker = ((global::EvraTo.Mobile.Seafarer.CustomControls.CustomPicker)this.FindByName("currencyPicker"));
            this.AddressCountryTypePicker = ((global::Telerik.XamarinForms.Input.RadAutoCompleteView)this.FindByName("AddressCountryTypePicker"));
            this.FixedCheckBox = ((global::Xamarin.Forms.CheckBox)this.FindByName("FixedCheckBox"));
            this.PriorityMandate = ((global::Xamarin.Forms.Label)this.FindByName("PriorityMandate"));
            this.priorityPicker = ((global::EvraTo.Mobile.Seafarer.CustomControls.CustomPicker)this.FindByName("priorityPicker"));
            this.CurrencyMandate = ((global::Xamarin.Forms.Label)this.FindByName("CurrencyMandate"));
            this.allotmentCurrencyPicker = ((global::EvraTo.Mobile.Seafarer.CustomControls.CustomPicker)this.FindByName("allotmentCurrencyPicker"));
            this.AmountMandate = ((global::Xamarin.Forms.Label)this.FindByName("AmountMandate"));
            this.IBAN = ((global::Xamarin.Forms.ContentView)this.FindByName("IBAN"));
            this.ControlActivityIndicator = ((global::EvraTo.Mobile.Seafarer.CustomControls.ProgressIndicator)this.FindByName("ControlActivityIndicator"));
        }

        private object FindStaticResource(string key)
        {
            // Page-level entries come first, so a key defined on the page overrides the
            // application one.
            if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            // The application indexer throws if the key is in neither dictionary.
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateDescriptionItemTemplate()
        {
            // Each row shows the bound item's Description inside a ViewCell, as ListView rows
            // require.
            return new DataTemplate(() =>
            {
                var descriptionLabel = new Label
                {
                    Margin = new Thickness(5),
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)this.FindStaticResource("InterSemiBoldBaseFontLabel"),
                    TextColor = (Color)this.FindStaticResource("MarineBlack")
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");

                return new ViewCell { View = descriptionLabel };
            });
        }

        private DataTemplate CreateAttachmentItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var attachmentGrid = new Grid();

                var thumbNail = new Image
                {
                    AutomationId = "attachmentThumbNail",
                    HeightRequest = 80,
                    Margin = new Thickness(0, 5, 0, 0),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 60
                };
                thumbNail.SetBinding(Image.SourceProperty, new Binding("DocImageSource", BindingMode.TwoWay));
                attachmentGrid.Children.Add(thumbNail);

                // The delete layout gets no row or column, so it shares the single grid cell and
                // overlays the thumbnail at its top end.
                var deleteIconLayout = new Grid
                {
                    AutomationId = "DeleteIconLayout",
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 30
                };

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteImage");
                // The "." path passes the bound attachment itself, so DeleteImage knows which item
                // to remove.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                deleteIconLayout.GestureRecognizers.Add(deleteTap);

                var deleteIcon = new Label
                {
                    AutomationId = "InfoIcon",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.FromRgb(217, 26, 29),
                    Style = (Style)this.FindStaticResource("backNavigationFontAwesome"),
                    Text = "\uF00D"
                };
                deleteIconLayout.Children.Add(deleteIcon);

                attachmentGrid.Children.Add(deleteIconLayout);

                // This template returns the Grid directly rather than wrapping it in a ViewCell.
                return attachmentGrid;
            });
        }
    }
}
