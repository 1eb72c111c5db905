/*
 * Code-behind for the bank-details form that reacts to taps, radio buttons, check boxes and text
 * changes by showing or hiding parts of the layout, bolding the chosen option's label and writing
 * choices into the AddEditBankDetailsPageViewModel held in BindingContext. Every view-model access
 * casts BindingContext, so these handlers rely on that view model being bound before the user
 * interacts. Some handlers use a null-conditional on the cast and others do not.
 */
using Prism.Unity;
using System;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditBankDetailsPage : BaseViewMasterDetail
    {   
        public AddEditBankDetailsPage()
        {
            // Builds the XAML-defined controls; every handler below reads these named fields, so
            // this call must come first.
            InitializeComponent();
        }

        #region Events

        /// <summary>
        /// Passes a tap on the surrounding frame to the currency picker by focusing it, so the
        /// whole frame acts as the picker's hit area.
        /// </summary>
        private void OnCurrencyFrameTapped(object sender, EventArgs args)
        {
            currencyPicker.Focus();
        }

        private void OnAllotmentCurrencyFrameTapped(object sender, EventArgs args)
        {
            allotmentCurrencyPicker.Focus();
        }

        private void OnStateFrameTapped(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Focuses the next-of-kin picker, the same way the Yes branch in
        /// RadioButton_CheckedChanged does.
        /// </summary>
        private void OnNOKFrameTapped(object sender, EventArgs args)
        {
            nokPicker.Focus();
        }


        private void OnCodeFrameTapped(object sender, EventArgs args)
        {
            codePicker.Focus();
        }

        private void OnPriorityFrameTapped(object sender, EventArgs args)
        {
            priorityPicker.Focus();
        }

        /// <summary>
        /// Casts the suggestion's data item to CountriesResponse and stores it as the view model's
        /// SelectedCountry.
        /// </summary>
        private void countryPicker_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            ((AddEditBankDetailsPageViewModel)BindingContext).SelectedCountry = (CountriesResponse)e.DataItem;
        }
        /// <summary>
        /// Writes to the same SelectedCountry property as countryPicker_SuggestionItemSelected.
        /// </summary>
        private void AddresscountryPicker_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            ((AddEditBankDetailsPageViewModel)BindingContext).SelectedCountry = (CountriesResponse)e.DataItem;
        }

        /// <summary>
        /// Reads NokYes directly rather than the event args, so the same logic applies whichever
        /// radio button raised the event.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var value = NokYes.IsChecked;
            var listdata = ((AddEditBankDetailsPageViewModel)BindingContext)?.NextOfKinList;
            if (value)
            {
                // With at least one next of kin available, the picker is opened straight away.
                // With a null or empty list, the view model's popup command runs instead and
                // NokName stays hidden.
                if (listdata != null && listdata.Count > 0)
                {
                    nokPicker.Title = "Select Next of kin";
                    nokLabel.FontAttributes = FontAttributes.Bold;
                    nokPicker.Focus();
                    this.NokName.IsVisible = true;
                }
                else
                {
                    ((AddEditBankDetailsPageViewModel)BindingContext)?.ShowNoNOKpopupCommand?.Execute();
                }
            }
            else
            {
                // Choosing No clears SelectedNextOfKin, so an earlier pick does not survive once
                // next of kin is turned off.
                nokLabel.FontAttributes = FontAttributes.None;
                this.NokName.IsVisible = false;
                ((AddEditBankDetailsPageViewModel)BindingContext).SelectedNextOfKin = null;
            }
        }


        /// <summary>
        /// Shows AlloteeName only while BeneficiaryYes is checked; this handler writes nothing to
        /// the view model.
        /// </summary>
        private void BeneficiaryYes_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var value = BeneficiaryYes.IsChecked;
            if (value)
            {
                beneficiaryLabel.FontAttributes = FontAttributes.Bold;
                this.AlloteeName.IsVisible = true;
            }
            else
            {
                beneficiaryLabel.FontAttributes = FontAttributes.None;
                this.AlloteeName.IsVisible = false;
            }
        }

        private void salaryAccountYes_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var value = salaryAccountYes.IsChecked;
            if (value)
            {
                salaryAccountYesLabel.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                salaryAccountYesLabel.FontAttributes = FontAttributes.None;
            }
        }

        /// <summary>
        /// Only the No side writes the IsSalaryAccount flag (false);
        /// salaryAccountYes_CheckedChanged only changes label styling.
        /// </summary>
        private void salaryAccountNo_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var value = salaryAccountNo.IsChecked;
            if (value)
            {
                ((AddEditBankDetailsPageViewModel)BindingContext).BankDetails.IsSalaryAccount = false;
                salaryAccountNoLabel.FontAttributes = FontAttributes.Bold;
            }
            else
            {
                salaryAccountNoLabel.FontAttributes = FontAttributes.None;
            }
        }

        /// <summary>
        /// Without an IBAN, the code-type label, frame and stack are shown and BankCodeType1Value
        /// is reset to null, so the user must enter a new code.
        /// </summary>
        private void IbanNo_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var value = IbanNo.IsChecked;
            if (value)
            {
                this.CodeTypeLabel.IsVisible = true;
                this.CodeTypeFrame.IsVisible = true;
                this.CodeStack.IsVisible = true;
                this.IsIbanAvialable.IsVisible = false;
                IbanNoLabel.FontAttributes = FontAttributes.Bold;
                ((AddEditBankDetailsPageViewModel)BindingContext).BankDetails.BankCodeType1Value = null;
            }
            else
            {
                // The unchecked branch hides all four sections, so the visible layout rests on the
                // partner button's checked branch.
                this.CodeTypeLabel.IsVisible = false;
                this.CodeTypeFrame.IsVisible =  false;
                this.CodeStack.IsVisible = false;
                this.IsIbanAvialable.IsVisible = false;
                IbanNoLabel.FontAttributes = FontAttributes.None;
            }
        }

        /// <summary>
        /// With an IBAN, only IsIbanAvialable is shown and BankCodeType1Description is set to
        /// "IBAN". Unchecking resets that description to null.
        /// </summary>
        private void IbanYes_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var value = IbanYes.IsChecked;
            if (value)
            {
                this.CodeTypeLabel.IsVisible = false;
                this.CodeTypeFrame.IsVisible = false;
                this.CodeStack.IsVisible = false;
                this.IsIbanAvialable.IsVisible = true;
                IbanYesLabel.FontAttributes = FontAttributes.Bold;
                ((AddEditBankDetailsPageViewModel)BindingContext).BankDetails.BankCodeType1Description = "IBAN";
            }
            else
            {
                this.CodeTypeLabel.IsVisible = false;
                this.CodeTypeFrame.IsVisible = false;
                this.CodeStack.IsVisible = false;
                this.IsIbanAvialable.IsVisible = false;
                IbanYesLabel.FontAttributes = FontAttributes.None;
                ((AddEditBankDetailsPageViewModel)BindingContext).BankDetails.BankCodeType1Description = null;
            }
        }

        /// <summary>
        /// Shows or hides the priority, currency and amount sections together, following
        /// FixedCheckBox.
        /// </summary>
        private void FixedCheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var value = FixedCheckBox.IsChecked;
            if (value)
            {
                this.PriorityMandate.IsVisible = true;
                this.CurrencyMandate.IsVisible = true;
                this.AmountMandate.IsVisible = true;
            }
            else
            {
                this.PriorityMandate.IsVisible = false;
                this.CurrencyMandate.IsVisible = false;
                this.AmountMandate.IsVisible = false;
            }
        }

        private void DataConfirmation_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only acts while IsIbanValid is true. Any real edit, such as going from "AB12" to
        /// "AB123", sets it to false, so the IBAN needs revalidating. If the text is unchanged, or
        /// the flag is already false or null, the flag is left as it is.
        /// </summary>
        private void IbanEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (((AddEditBankDetailsPageViewModel)BindingContext)?.IsIbanValid is true)
            {
                if (string.Equals(e.OldTextValue, e.NewTextValue)) // Value unchanged, so just ignore
                {
                    ((AddEditBankDetailsPageViewModel)BindingContext).IsIbanValid = true;
                }
                else
                {
                    ((AddEditBankDetailsPageViewModel)BindingContext).IsIbanValid = false;
                }
            }
        }
        #endregion Events
    }
}
