/*
 * Code-behind for the expense page, turning view events into view-model updates. Tapping a frame
 * moves focus to the picker inside it. The toolbar action writes the edited image to a JPEG in
 * local app data and passes that path to the view model's save command. The bank-account and
 * prepaid-card check boxes show or hide their lists and set the selected payment type id. The
 * handlers that cast the binding context swallow any exception, so with no AddExpenseViewModel
 * bound they do nothing.
 */
using System;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class AddExpense : BaseViewMasterDetail
    {



        /// <summary>
        /// Each frame-tap handler focuses its picker, so a tap anywhere on the frame acts as a tap
        /// on the picker.
        /// </summary>
        void OnActivityFrameTapped(object sender, EventArgs args)
        {
            HeaderActivityPicker.Focus();
        }



        void OnCategoryFrameTapped(object sender, EventArgs args)
        {
            CategoryPicker.Focus();
        }



        void AssignmentFrameTapped(object sender, EventArgs args)
        {
            AssignmentPicker.Focus();
        }



        void OnCurrencyFrameTapped(object sender, EventArgs args)
        {
        }



        void OnItemCurrencyFrameTapped(object sender, EventArgs args)
        {
            ItemCurrencyPicker.Focus();
        }



        private void DatePickerFrameTapped(object sender, EventArgs e)
        {
            LineItemDatePicker.Focus();
        }



        /// <summary>
        /// Every save overwrites the same "image.jpg". The using block closes the stream before the
        /// path goes to the command, so the command gets a fully written file.
        /// </summary>
        private async void CommandToolbarItem_Tapped(object sender, EventArgs e)
        {

            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            var filePath = System.IO.Path.Combine(folderPath, "image.jpg");

            using (var fileStream = System.IO.File.Create(filePath))
            {
                await imageEditor.SaveAsync(fileStream, Telerik.XamarinForms.ImageEditor.ImageFormat.Jpeg, 0.9);
            }


            (BindingContext as AddExpenseViewModel)?.SaveImageCommand?.Execute(filePath);
        }


        /// <summary>
        /// Checking sets id 6 and shows the bank list, and unchecking sets 0. Because both boxes
        /// write one id, the box changed last decides it: unchecking this one after checking
        /// prepaid gives 0, not 7.
        /// </summary>
        private void BankAccount_CheckedChanged(object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {   
            try
            {
                bool ischecked = BankAccount.IsChecked;
                if (ischecked)
                {
                    (BindingContext as AddExpenseViewModel).ShowBankAccountList = true;
                    (BindingContext as AddExpenseViewModel).SelectedPaymentTypeId = 6;
                }
                else
                {
                    (BindingContext as AddExpenseViewModel).ShowBankAccountList = false;
                    (BindingContext as AddExpenseViewModel).SelectedPaymentTypeId = 0;
                }
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// Mirrors the bank handler with id 7 and the prepaid list.
        /// </summary>
        private void PrepaidCard_CheckedChanged(object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            try
            {
                bool ischecked = PrepaidCard.IsChecked;
                if (ischecked)
                {
                    (BindingContext as AddExpenseViewModel).ShowPrepaidCardList = true;
                    (BindingContext as AddExpenseViewModel).SelectedPaymentTypeId = 7;
                }
                else
                {
                    (BindingContext as AddExpenseViewModel).ShowPrepaidCardList = false;
                    (BindingContext as AddExpenseViewModel).SelectedPaymentTypeId = 0;
                }
            }
            catch (Exception)
            {

            }

        }


        private void SelectPrepaid_CheckedChanged(object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
        }


        private void SelectBank_CheckedChanged(object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
        }


        /// <summary>
        /// Any selection change, including the first, shows the assignment section, and nothing
        /// here hides it again.
        /// </summary>
        private void HeaderActivityPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                (BindingContext as AddExpenseViewModel).ShowAssignment = true;
            }
            catch (Exception)
            {

            }
        }
    }
}
