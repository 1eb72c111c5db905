/*
 * Drives a multi-step screen for adding, editing or viewing a crew expense claim: a header with
 * service, activity, currency and payment destination, then line items that each carry an amount,
 * a category, a date and image attachments. OnNavigatedTo loads the lookup lists and payment
 * options, then builds ExpenseHeaderItem as a new draft, fetches it by Id, or takes one passed in,
 * and restores the payment selection. NextStep and Back move CurrentStep between 1 and 3 and
 * toggle the Step flags. Line items are edited in a pop-up through SelectedLineItem, and camera
 * and gallery images become attachments on it. SaveExpenseHeader chooses a draft or submitted
 * status, and AddExpenseHeader sends the header and its items to the expense service.
 */
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Add Expense View Model Class
    /// </summary>
    /// <seealso cref="EvraTo.Mobile.Seafarer.ViewModels.SeafarerBaseViewModel" />
    public class AddExpenseViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Local settings store that GetCurrency reads as a currency cache before calling the crew
        /// service, and writes back after that call.
        /// </summary>
        private readonly ISettingService _settingService;
        /// <summary>
        /// The constructor assigns this field and _dialogService from the same injected instance.
        /// ViewImage uses _dialogService and the rest of the class uses this one.
        /// </summary>
        private readonly IPageDialogService _pageDialogService;
        private readonly INotificationService _notificationService;
        private readonly IPageDialogService _dialogService;
        /// <summary>
        /// Crew service that supplies prepaid cards, bank accounts, service records, the currency
        /// list and the profile that rank details come from.
        /// </summary>
        private readonly ICrewService _crewService;

        /// <summary>
        /// Used for the fallback capture in OpenScanner and for opening the multi-image gallery in
        /// GalleryAction.
        /// </summary>
        private IMediaService _mediaService;
        /// <summary>
        /// Expense service for activity and category lookups, header and detail saves, image
        /// downloads, and image or detail cancellation.
        /// </summary>
        private IExpenseService _expenseService;
        /// <summary>
        /// Kept so the constructor can hook the gallery and camera result events. The same
        /// aggregator is also passed to the base class.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Writes a downloaded attachment stream to a file and shows local files, both in ViewImage
        /// and OpenFile.
        /// </summary>
        private IFileDownloader _downloadService;

        /// <summary>
        /// Compresses any image larger than 2,000,000 bytes before its bytes are Base64-encoded
        /// into an attachment request.
        /// </summary>
        private IImageCompressionService _imageCompressionService;
        /// <summary>
        /// Activity choices, which GetExpenseActivity restricts to Ids 2, 20 and 21.
        /// SelectedActivityItem is always looked up in this list.
        /// </summary>
        private List<ExpenseCategory> activityItems;

        /// <summary>
        /// Categories sorted by name. When a line item is edited or loaded, its category is
        /// replaced by the entry from this list that has the same Id.
        /// </summary>
        private List<ExpenseCategory> categoryItems;
        /// <summary>
        /// Currencies in the order that GetCurrency builds. Header and line-item currencies are
        /// re-pointed to entries of this list by Code, so a code that is missing from the list
        /// becomes null.
        /// </summary>
        private List<Currency> currencyItems;
        /// <summary>
        /// Crew service records. The header's Service is chosen from this list by CrewServiceId,
        /// and the chosen service's ContractCurrency sets the header currency in NextStep.
        /// </summary>
        private List<ServiceDetail> serviceItems;

        private ObservableCollection<ExpenseItemViewModel> expensesItems;

        private ObservableCollection<CategoricalData> data;

        private DelegateCommand _SaveLineItemCommand;

        private DelegateCommand _CancelCommand;

        private DelegateCommand _CameraCommand;

        private DelegateCommand _UploadCommand;
        private DelegateCommand _NextCommand;
        private DelegateCommand _SetPayoutCurrencyCommand;
        private DelegateCommand _closePaymentModePopupCommand;
        private DelegateCommand<PrepaidCardDetail> _selectPrepaidCardCommand;
        private DelegateCommand<BankDetails> _selectBankDetailsCommand;
        /// <summary>
        /// A stepXVisible flag shows or hides a section. The matching stepX flag without Visible is
        /// set when that step is reached, and Back clears it when leaving that step.
        /// </summary>
        private bool stepTwoVisible;
        private bool stepOneVisible;
        private bool isTrainingSelected;
        private bool isAssignmentSelected;
        private bool showAssignment;
        private bool stepThreeVisible;
        private bool stepTwo;
        private bool stepOne;
        private bool stepThree;
        private bool addLineItemVisible;
        /// <summary>
        /// The Show*List flags open the card or account picker lists. ClosePaymentMode hides one
        /// list per call, and checks the prepaid list first.
        /// </summary>
        private bool _showBankAccountList;
        private bool _showPrepaidCardList;
        private bool _showSelectedBankAccount;
        private bool _showSelectedPrepaidCard;
        /// <summary>
        /// When the header is editable, both sections are shown. For a read-only header, only the
        /// section that matches the saved payment type is shown.
        /// </summary>
        private bool _showBankAccountSection;
        private bool _showPaymentCardSection;
        /// <summary>
        /// Payment mode for the header. This class pairs 6 with SelectedBankAccount and 7 with
        /// SelectedPrepaidCard. A value below 1 counts as not chosen when any card or account
        /// exists.
        /// </summary>
        private int _selectedPaymentTypeId;
        private ExpenseItemViewModel selectedLineItem;
        /// <summary>
        /// Date edited in the pop-up. It is copied into SelectedLineItem only by
        /// SaveLineItemCommand, so closing the pop-up without saving does not change the item's
        /// date.
        /// </summary>
        private DateTime _lineItemExpenseDate;
        /// <summary>
        /// Category picked in the pop-up. Like the date, it reaches SelectedLineItem.Category only
        /// when SaveLineItemCommand runs.
        /// </summary>
        private ExpenseCategory _selectedCategoryItem;
        private ExpenseCategory _selectedActivityItem;
        /// <summary>
        /// Drives the line-item pop-up. Image capture closes it while the camera or editor is in
        /// use, and reopens it once an attachment has been added.
        /// </summary>
        private bool isAddEditPopUpOpen;
        private ExpenseHeaderViewModel expenseHeaderItem;
        private DelegateCommand<ItemTapCommandContext> _itemTapCommand;
        private DelegateCommand _closePopUpCommand;
        private ServiceDetail serviceSelected;
        private DelegateCommand _SaveCommand;
        private bool showImageEditor;
        private DelegateCommand<object> _ViewImageCommand;
        private string pageTitle;
        private DelegateCommand<object> _DeleteImageCommand;
        private DelegateCommand<object> _deleteExpenseItemCommand;
        /// <summary>
        /// SelectedAmount holds the line item amount formatted with the current culture. The edit
        /// paths split that text into SelectedLineItem.Amount1 and Amount2.
        /// </summary>
        private string selectedamount;
        private string selectedamount1;
        private string selectedamount2;
        /// <summary>
        /// Active prepaid cards, with the default payroll card first. After loading,
        /// IsDefaultPayrollCard also serves as the on-screen selection mark that
        /// SetSelectedPrepaidCard toggles.
        /// </summary>
        private List<PrepaidCardDetail> prepaidCards;
        private bool _isPrepaidCardsAvailable;
        private bool _isBankAccountAvailable;
        private PrepaidCardDetail _selectedPrepaidCard;
        /// <summary>
        /// The two selection handlers clear SelectedPrepaidCard when they select an account, and
        /// clear SelectedBankAccount when they select a card.
        /// </summary>
        private BankDetails _selectedBankAccount;
        /// <summary>
        /// Bank accounts with the expense account first. IsExpenseAccount doubles as the selection
        /// mark that SetSelectedBankDetails toggles.
        /// </summary>
        private List<BankDetails> _bankAccountList;

        #region Crew-Reg_Expense_Gallery_Camera_Code

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public ObservableCollection<CategoricalData> Data
        {
            get
            {
                return data;
            }

            set
            {
                SetProperty(ref data, value, nameof(Data));
            }
        }

        /// <summary>
        /// Gets or sets the category items.
        /// </summary>
        /// <value>
        /// The category items.
        /// </value>
        public List<ExpenseCategory> CategoryItems
        {
            get
            {
                return categoryItems;
            }

            set
            {
                SetProperty(ref categoryItems, value, nameof(CategoryItems));
            }
        }

        /// <summary>
        /// Gets or sets the activity items.
        /// </summary>
        /// <value>
        /// The activity items.
        /// </value>
        public List<ExpenseCategory> ActivityItems
        {
            get
            {
                return activityItems;
            }

            set
            {
                SetProperty(ref activityItems, value, nameof(ActivityItems));
            }
        }

        /// <summary>
        /// Gets or sets the currency items.
        /// </summary>
        /// <value>
        /// The currency items.
        /// </value>
        public List<Currency> CurrencyItems
        {
            get
            {
                return currencyItems;
            }

            set
            {
                SetProperty(ref currencyItems, value, nameof(CurrencyItems));
            }
        }

        /// <summary>
        /// Gets or sets the service items.
        /// </summary>
        /// <value>
        /// The service items.
        /// </value>
        public List<ServiceDetail> ServiceItems
        {
            get
            {
                return serviceItems;
            }

            set
            {
                SetProperty(ref serviceItems, value, nameof(ServiceItems));
            }
        }

        /// <summary>
        /// Gets or sets the expenses items.
        /// </summary>
        /// <value>
        /// The expenses items.
        /// </value>
        public ObservableCollection<ExpenseItemViewModel> ExpensesItems
        {
            get
            {
                return expensesItems;
            }

            set
            {
                SetProperty(ref expensesItems, value, nameof(ExpensesItems));
            }
        }

        /// <summary>
        /// Gets or sets the page title.
        /// </summary>
        /// <value>
        /// The page title.
        /// </value>
        public string PageTitle
        {
            get
            {
                return pageTitle;
            }

            set
            {
                SetProperty(ref pageTitle, value, nameof(PageTitle));
            }
        }

        /// <summary>
        /// Receives the file path of an edited image and passes it to FinalizeCrop. FinalizeCrop
        /// reads the file and adds it as an attachment of SelectedLineItem.
        /// </summary>
        private DelegateCommand<string> _saveImageCommand;

        /// <summary>
        /// Gets the save image command.
        /// </summary>
        /// <value>
        /// The save image command.
        /// </value>
        public DelegateCommand<string> SaveImageCommand => _saveImageCommand ?? (_saveImageCommand = new DelegateCommand<string>((string filepath) => FinalizeCrop(filepath)));

        /// <summary>
        /// The command can run only while Busy is false, and it re-evaluates when Busy or
        /// AllowNavigation changes. PhotoDoneAction does nothing once the session has ended.
        /// </summary>
        private DelegateCommand _photoDoneCommand;

        /// <summary>
        /// Gets the photo done command.
        /// </summary>
        /// <value>
        /// The photo done command.
        /// </value>
        public DelegateCommand PhotoDoneCommand => _photoDoneCommand ?? (_photoDoneCommand = new DelegateCommand(async () => await PhotoDoneAction(), () => !Busy).ObservesProperty(() => Busy).ObservesCanExecute(() => AllowNavigation));

        /// <summary>
        /// Saves the pop-up's line item. It copies the pop-up category and date into
        /// SelectedLineItem and validates it. A new item is then appended to the header. Finally it
        /// calls ExpenseUpdateUI on the header and closes the pop-up without the discard prompt.
        /// Validation results are keys that GetDynamicStringByKey turns into display text.
        /// </summary>
        public DelegateCommand SaveLineItemCommand => _SaveLineItemCommand ?? (_SaveLineItemCommand = new DelegateCommand(async () =>
        {
            // Category and date are edited through page-level properties, so they must be copied
            // into the item here, before Validate sees them.
            SelectedLineItem.Category = SelectedCategoryItem;
            SelectedLineItem.ExpenseDate = LineItemExpenseDate;
            // Validate returns null or whitespace when the item is acceptable. Otherwise it
            // returns a message key, which is shown and the pop-up stays open.
            string message = SelectedLineItem.Validate();
            if (message.IsNotNullOrWhiteSpace())
            {
                await _pageDialogService.DisplayAlertAsync("Error", GetDynamicStringByKey(message), "OK");
                return;
            }

            // Only new items are appended. An existing item that was edited is already in Expenses
            // and is changed in place, so adding it again would show the row twice.
            if (SelectedLineItem.IsNew)
            {
                if (ExpenseHeaderItem.Expenses == null)
                    ExpenseHeaderItem.Expenses = new ObservableCollection<ExpenseItemViewModel>();
                // IsNew is cleared before the add. Reopening this item later is then treated as an
                // edit, and ClosePopUpAsync no longer sees the first item as unsaved.
                SelectedLineItem.IsNew = false;
                ExpenseHeaderItem.Expenses.Add(SelectedLineItem);
                RaisePropertyChanged("Expenses");
            }
            ExpenseHeaderItem.ExpenseUpdateUI();

            // Passing false skips the data-loss confirmation that ClosePopUpAsync shows for the
            // close button. With false, that method runs straight to completion, because its else
            // branch contains no await.
            ClosePopUpAsync(false);
        }));

        /// <summary>
        /// Shared save entry point. SaveExpenseHeader holds the validation and status rules.
        /// </summary>
        public DelegateCommand SaveCommand => _SaveCommand ?? (_SaveCommand = new DelegateCommand(async () =>
        {
            await SaveExpenseHeader();
        }));

        /// <summary>
        /// Validates the header, and checks for a payment destination when any card or account
        /// exists. It then chooses the final status, saves through AddExpenseHeader and returns to
        /// the previous page. Approved headers skip saving and only navigate back. Any exception
        /// ends the method without navigating, so the user stays on the page.
        /// </summary>
        private async Task SaveExpenseHeader()
        {
            try
            {
                // Validate(true) is the stricter check, the same one NextStep uses before leaving
                // step two.
                string message = ExpenseHeaderItem.Validate(true);
                if (message.IsNotNullOrWhiteSpace())
                {
                    await _pageDialogService.DisplayAlertAsync("", GetDynamicStringByKey(message), "OK");
                    return;
                }

                // The payment checks apply only when the crew member has at least one prepaid card
                // or bank account; with none, a header saves with no payment mode. Example: with
                // two bank accounts and SelectedPaymentTypeId 0, the mode prompt appears. With
                // type 6 but no account and no card selected, the second prompt appears.
                if (PrepaidCards?.Count > 0 || BankAccountList?.Count > 0)
                {
                    if (SelectedPaymentTypeId < 1)
                    {
                        await _pageDialogService.DisplayAlertAsync("Alert", "Please Select payment mode Type", "OK");
                        return;
                    }
                    else if (SelectedPrepaidCard == null && SelectedBankAccount == null)
                    {
                        await _pageDialogService.DisplayAlertAsync("Alert", "Please Select Bank Account or Payment Card", "OK");
                        return;
                    }
                }

                // Approved headers are never saved again from this screen.
                if (ExpenseHeaderItem.Status != ExpenseStatus.Approved)
                {
                    // This stays false for any status other than Draft, so those headers never see
                    // the Submit or Save prompt.
                    bool submitExpense = false;
                    if (ExpenseHeaderItem.Status == ExpenseStatus.Draft)
                    {
                        // The dialog returns true for the Submit button and false for Save to
                        // draft, so the user's choice decides whether the header is submitted.
                        submitExpense = await _pageDialogService.DisplayAlertAsync(SeafarerResources.Save, SeafarerResources.DraftOrSubmitExpense, SeafarerResources.Submit, SeafarerResources.SaveToDraft);
                    }

                    // Submitting validates the header again. When it is valid, the header and
                    // every line item are marked Submitted, StatusId is set to 5 alongside, and
                    // SubmittedOn gets the local time.
                    if (submitExpense)
                    {
                        string messageHeader = ExpenseHeaderItem.Validate(true);
                        if (messageHeader.IsNotNullOrWhiteSpace())
                        {
                            await _pageDialogService.DisplayAlertAsync("", GetDynamicStringByKey(messageHeader), "OK");
                            return;
                        }
                        else
                        {
                            ExpenseHeaderItem.Status = ExpenseStatus.Submitted;
                            ExpenseHeaderItem.StatusId = 5;

                            foreach (var exp in ExpenseHeaderItem.Expenses)
                            {
                                exp.Status = ExpenseStatus.Submitted;
                            }

                            ExpenseHeaderItem.SubmittedOn = DateTime.Now;
                        }
                    }
                    else
                    {
                        // Any header that is not submitted here is stored as Draft, including a
                        // non-draft header that skipped the prompt.
                        ExpenseHeaderItem.Status = ExpenseStatus.Draft;
                    }

                    // If any line item is flagged UserActionRequired, the header is submitted
                    // whatever the prompt answer was: it is validated again, and the header and
                    // all items are set to Submitted. Example: a claim with one item needing
                    // action is saved as Submitted even after the user picks Save to draft.
                    if (ExpenseHeaderItem.Expenses.Where(x => x.Status.Equals(ExpenseStatus.UserActionRequired)).FirstOrDefault() != null)
                    {
                        string messageHeader = ExpenseHeaderItem.Validate(true);
                        if (messageHeader.IsNotNullOrWhiteSpace())
                        {
                            await _pageDialogService.DisplayAlertAsync("", GetDynamicStringByKey(messageHeader), "OK");
                            return;
                        }
                        else
                        {
                            ExpenseHeaderItem.Status = ExpenseStatus.Submitted;
                            ExpenseHeaderItem.StatusId = 5;

                            foreach (var exp in ExpenseHeaderItem.Expenses)
                            {
                                exp.Status = ExpenseStatus.Submitted;
                            }

                            ExpenseHeaderItem.SubmittedOn = DateTime.Now;
                        }
                    }

                    // AddExpenseHeader catches and reports its own errors. The navigation below
                    // therefore runs after it returns, whether or not the service call succeeded.
                    await AddExpenseHeader(ExpenseHeaderItem);
                }

                await Navigation.GoBackAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ClearCommand resets the pop-up to a blank draft line item that belongs to the current
        /// header. Nothing happens while no header exists.
        /// </summary>
        private DelegateCommand _clearCommand;

        /// <summary>
        /// Gets the Clear command.
        /// </summary>
        public DelegateCommand ClearCommand => _clearCommand ?? (_clearCommand = new DelegateCommand(() =>
        {
            if (ExpenseHeaderItem != null)
            {
                // StatusCode is the first letter of the enum name, so ExpenseStatus.Draft gives D,
                // the same code the new header uses.
                SelectedLineItem = new ExpenseItemViewModel(ExpenseHeaderItem)
                {
                    AttachmentDetails = new ObservableCollection<AddExpenseImageRequest>(),
                    IsNew = true,
                    ExpenseDate = DateTime.Now,
                    Status = ExpenseStatus.Draft,
                    StatusCode = ExpenseStatus.Draft.ToString().Substring(0, 1)
                };
            }
        }));

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public DelegateCommand CancelCommand => _CancelCommand ?? (_CancelCommand = new DelegateCommand(async () =>
        {
            bool result = true;

            // The prompt appears only when the header is dirty, at least one line item is dirty,
            // and the header is still editable. Otherwise the page is left at once. Example: a
            // read-only submitted claim never asks.
            if (ExpenseHeaderItem != null && ExpenseHeaderItem.IsDirty && ExpenseHeaderItem.Expenses.Any(x => x.IsDirty) && ExpenseHeaderItem.IsEnable)
            {
                result = await _pageDialogService.DisplayAlertAsync(SeafarerResources.CancelText, SeafarerResources.DataLostCancelMessage, SeafarerResources.Yes, SeafarerResources.No);
            }
            else
            {
                result = true;
            }

            // A No answer keeps the user on the page with nothing changed.
            if (result)
                await Navigation.GoBackAsync();
        }));

        /// <summary>
        /// Gets the camera command.
        /// </summary>
        /// <value>
        /// The camera command.
        /// </value>
        public DelegateCommand CameraCommand => _CameraCommand ?? (_CameraCommand = new DelegateCommand(async () => await OpenScanner()));

        /// <summary>
        /// Gets the upload command.
        /// </summary>
        /// <value>
        /// The upload command.
        /// </value>
        public DelegateCommand UploadCommand => _UploadCommand ?? (_UploadCommand = new DelegateCommand(async () => await GalleryAction()));

        /// <summary>
        /// Gets the next command.
        /// </summary>
        /// <value>
        /// The next command.
        /// </value>
        public DelegateCommand NextCommand => _NextCommand ?? (_NextCommand = new DelegateCommand(() => NextStep()));

        /// <summary>
        /// Sets the header currency to the selected service's contract currency. With no service,
        /// or a code that is not in CurrencyItems, the header currency becomes null.
        /// </summary>
        public DelegateCommand SetPayoutCurrencyCommand => _SetPayoutCurrencyCommand ?? (_SetPayoutCurrencyCommand = new DelegateCommand(() => SetCurrency()));

        /// <summary>
        /// Hides whichever payment picker list is open, checking the prepaid card list before the
        /// bank list.
        /// </summary>
        public DelegateCommand ClosePaymentModePopupCommand => _closePaymentModePopupCommand ?? (_closePaymentModePopupCommand = new DelegateCommand(() => ClosePaymentMode()));

        /// <summary>
        /// Tapping a card toggles its selection through SetSelectedPrepaidCard. Nothing changes
        /// once the header is read-only.
        /// </summary>
        public DelegateCommand<PrepaidCardDetail> SelectPrepaidCardCommand => _selectPrepaidCardCommand ?? (_selectPrepaidCardCommand = new DelegateCommand<PrepaidCardDetail>((PrepaidCardDetail x) => SetSelectedPrepaidCard(x)));

        /// <summary>
        /// Tapping an account toggles its selection through SetSelectedBankDetails. As with cards,
        /// this works only for an editable header.
        /// </summary>
        public DelegateCommand<BankDetails> SelectBankDetailsCommand => _selectBankDetailsCommand ?? (_selectBankDetailsCommand = new DelegateCommand<BankDetails>((BankDetails x) => SetSelectedBankDetails(x)));

        /// <summary>
        /// Starts a fresh draft line item dated now in the pop-up, and hides the step two list
        /// while the pop-up is open.
        /// </summary>
        private DelegateCommand _openAddEditLineItemPopUpCommand;

        /// <summary>
        /// Gets the add edit line item pop up command.
        /// </summary>
        /// <value>
        /// The add edit line item pop up command.
        /// </value>
        public DelegateCommand OpenAddEditLineItemPopUpCommand => _openAddEditLineItemPopUpCommand ?? (_openAddEditLineItemPopUpCommand = new DelegateCommand(() => OpenAddEditLineItemPopUp()));

        /// <summary>
        /// Gets the open tap command.
        /// </summary>
        /// <value>
        /// The open tap command.
        /// </value>
        public DelegateCommand<ItemTapCommandContext> OpenTapCommand => _itemTapCommand ?? (_itemTapCommand = new DelegateCommand<ItemTapCommandContext>(x => OpenEditLineItemPopUp(x)));

        /// <summary>
        /// Gets the close pop up command.
        /// </summary>
        /// <value>
        /// The close pop up command.
        /// </value>
        public DelegateCommand ClosePopUpCommand => _closePopUpCommand ?? (_closePopUpCommand = new DelegateCommand(() => ClosePopUpAsync(true)));

        /// <summary>
        /// Gets the view image command.
        /// </summary>
        public DelegateCommand<object> ViewImageCommand => _ViewImageCommand ?? (_ViewImageCommand = new DelegateCommand<object>((object obj) => ViewImage(obj)));

        /// <summary>
        /// Gets the delete image command.
        /// </summary>
        public DelegateCommand<object> DeleteImageCommand => _DeleteImageCommand ?? (_DeleteImageCommand = new DelegateCommand<object>((object obj) => DeleteImage(obj)));

        /// <summary>
        /// Gets the delete expense item command.
        /// </summary>
        public DelegateCommand<object> DeleteExpenseItemCommand => _deleteExpenseItemCommand ?? (_deleteExpenseItemCommand = new DelegateCommand<object>((object obj) => DeleteExpenseItem(obj)));

        /// <summary>
        /// These three preview flags are plain auto-properties set without SetProperty, so changing
        /// them raises no property-changed notification.
        /// </summary>
        public bool IsCameraPreviewVisible { get; private set; }

        public bool IsImagePreviewVisible { get; private set; }

        public bool IsGalleryVisible { get; private set; }

        /// <summary>
        /// The wizard step, from 1 to 3. NextStep raises it after validation. Back lowers it and
        /// hands off to base.Back when it is 1. Like the preview flags above, it raises no change
        /// notification.
        /// </summary>
        public int CurrentStep { get; private set; }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool StepOneVisible
        {
            get
            {
                return stepOneVisible;
            }

            set
            {
                SetProperty(ref stepOneVisible, value, nameof(StepOneVisible));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool IsTrainingSelected
        {
            get
            {
                return isTrainingSelected;
            }

            set
            {
                SetProperty(ref isTrainingSelected, value, nameof(IsTrainingSelected));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool IsAssignmentSelected
        {
            get
            {
                return isAssignmentSelected;
            }

            set
            {
                SetProperty(ref isAssignmentSelected, value, nameof(IsAssignmentSelected));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool ShowAssignment
        {
            get
            {
                return showAssignment;
            }

            set
            {
                SetProperty(ref showAssignment, value, nameof(ShowAssignment));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool StepTwoVisible
        {
            get
            {
                return stepTwoVisible;
            }

            set
            {
                SetProperty(ref stepTwoVisible, value, nameof(StepTwoVisible));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool StepThreeVisible
        {
            get
            {
                return stepThreeVisible;
            }

            set
            {
                SetProperty(ref stepThreeVisible, value, nameof(StepThreeVisible));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool StepOne
        {
            get
            {
                return stepOne;
            }

            set
            {
                SetProperty(ref stepOne, value, nameof(StepOne));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool StepTwo
        {
            get
            {
                return stepTwo;
            }

            set
            {
                SetProperty(ref stepTwo, value, nameof(StepTwo));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool StepThree
        {
            get
            {
                return stepThree;
            }

            set
            {
                SetProperty(ref stepThree, value, nameof(StepThree));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public bool AddLineItemVisible
        {
            get
            {
                return addLineItemVisible;
            }

            set
            {
                SetProperty(ref addLineItemVisible, value, nameof(AddLineItemVisible));
            }
        }

        public bool ShowBankAccountList
        {
            get
            {
                return _showBankAccountList;
            }
            set
            {
                SetProperty(ref _showBankAccountList, value, nameof(ShowBankAccountList));
            }
        }

        public bool ShowPrepaidCardList
        {
            get
            {
                return _showPrepaidCardList;
            }
            set
            {
                SetProperty(ref _showPrepaidCardList, value, nameof(ShowPrepaidCardList));
            }
        }

        public bool ShowSelectedBankAccount
        {
            get
            {
                return _showSelectedBankAccount;
            }
            set
            {
                SetProperty(ref _showSelectedBankAccount, value, nameof(ShowSelectedBankAccount));
            }
        }

        public bool ShowSelectedPrepaidCard
        {
            get
            {
                return _showSelectedPrepaidCard;
            }
            set
            {
                SetProperty(ref _showSelectedPrepaidCard, value, nameof(ShowSelectedPrepaidCard));
            }
        }

        public bool ShowBankAccountSection
        {
            get
            {
                return _showBankAccountSection;
            }
            set
            {
                SetProperty(ref _showBankAccountSection, value, nameof(ShowBankAccountSection));
            }
        }

        public bool ShowPaymentCardSection
        {
            get
            {
                return _showPaymentCardSection;
            }
            set
            {
                SetProperty(ref _showPaymentCardSection, value, nameof(ShowPaymentCardSection));
            }
        }

        public int SelectedPaymentTypeId
        {
            get
            {
                return _selectedPaymentTypeId;
            }
            set
            {
                SetProperty(ref _selectedPaymentTypeId, value, nameof(SelectedPaymentTypeId));
            }
        }

        /// <summary>
        /// Gets or sets the is add edit pop up open.
        /// </summary>
        /// <value>
        /// The is add edit pop up open.
        /// </value>
        public bool IsAddEditPopUpOpen
        {
            get
            {
                return isAddEditPopUpOpen;
            }

            set
            {
                SetProperty(ref isAddEditPopUpOpen, value, nameof(IsAddEditPopUpOpen));
            }
        }

        /// <summary>
        /// Gets or sets the selected line item.
        /// </summary>
        /// <value>
        /// The selected line item.
        /// </value>
        public ExpenseItemViewModel SelectedLineItem
        {
            get
            {
                return selectedLineItem;
            }

            set
            {
                SetProperty(ref selectedLineItem, value, nameof(SelectedLineItem));
            }
        }

        /// <summary>
        /// Gets or sets the line item expense date.
        /// </summary>
        /// <value>
        /// The line item expense date.
        /// </value>
        public DateTime LineItemExpenseDate
        {
            get
            {
                return _lineItemExpenseDate;
            }

            set
            {
                SetProperty(ref _lineItemExpenseDate, value, nameof(LineItemExpenseDate));
            }
        }

        /// <summary>
        /// Gets or sets the selected category item.
        /// </summary>
        /// <value>
        /// The selected category item.
        /// </value>
        public ExpenseCategory SelectedCategoryItem
        {
            get
            {
                return _selectedCategoryItem;
            }

            set
            {
                SetProperty(ref _selectedCategoryItem, value, nameof(SelectedCategoryItem));
            }
        }

        /// <summary>
        /// Gets or sets the selected activity items
        /// </summary>
        /// <value>
        /// The selected activity item.
        /// </value>
        public ExpenseCategory SelectedActivityItem
        {
            get
            {
                return _selectedActivityItem;
            }

            set
            {
                SetProperty(ref _selectedActivityItem, value, nameof(SelectedActivityItem));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public string SelectedAmount
        {
            get
            {
                return selectedamount;
            }

            set
            {
                SetProperty(ref selectedamount, value, nameof(SelectedAmount));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public string SelectedAmount1
        {
            get
            {
                return selectedamount1;
            }

            set
            {
                SetProperty(ref selectedamount1, value, nameof(SelectedAmount1));
            }
        }

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>
        /// The option.
        /// </value>
        public string SelectedAmount2
        {
            get
            {
                return selectedamount2;
            }

            set
            {
                SetProperty(ref selectedamount2, value, nameof(SelectedAmount2));
            }
        }

        /// <summary>
        /// Gets or sets the prepaid cards.
        /// </summary>
        /// <value>
        /// The prepaid cards.
        /// </value>
        public List<PrepaidCardDetail> PrepaidCards
        {
            get
            {
                return prepaidCards;
            }

            set
            {
                SetProperty(ref prepaidCards, value, nameof(PrepaidCards));
            }
        }

        /// <summary>
        /// Set in OnNavigatedTo when at least one active prepaid card was loaded.
        /// </summary>
        public bool IsPrepaidCardsAvailable
        {
            get
            {
                return _isPrepaidCardsAvailable;
            }

            set
            {
                SetProperty(ref _isPrepaidCardsAvailable, value, nameof(IsPrepaidCardsAvailable));
            }
        }

        /// <summary>
        /// Set in OnNavigatedTo when the loaded bank account list has at least one entry.
        /// </summary>
        public bool IsBankAccountAvailable
        {
            get
            {
                return _isBankAccountAvailable;
            }

            set
            {
                SetProperty(ref _isBankAccountAvailable, value, nameof(IsBankAccountAvailable));
            }
        }

        public PrepaidCardDetail SelectedPrepaidCard
        {
            get
            {
                return _selectedPrepaidCard;
            }

            set
            {
                SetProperty(ref _selectedPrepaidCard, value, nameof(SelectedPrepaidCard));
            }
        }

        public BankDetails SelectedBankAccount
        {
            get
            {
                return _selectedBankAccount;
            }

            set
            {
                SetProperty(ref _selectedBankAccount, value, nameof(SelectedBankAccount));
            }
        }

        public List<BankDetails> BankAccountList
        {
            get
            {
                return _bankAccountList;
            }

            set
            {
                SetProperty(ref _bankAccountList, value, nameof(BankAccountList));
            }
        }

        /// <summary>
        /// Gets or sets the expense header item.
        /// </summary>
        /// <value>
        /// The expense header item.
        /// </value>
        public ExpenseHeaderViewModel ExpenseHeaderItem
        {
            get
            {
                return expenseHeaderItem;
            }

            set
            {
                SetProperty(ref expenseHeaderItem, value, nameof(ExpenseHeaderItem));
            }
        }

        public ServiceDetail ServiceSelected
        {
            get
            {
                return serviceSelected;
            }

            set
            {
                SetProperty(ref serviceSelected, value, nameof(ServiceSelected));
            }
        }


        private ImageSource _availablePreview;

        /// <summary>
        /// Image shown in the editor. It is set from a camera photo stream, from the file source of
        /// a camera event, or from the path FinalizeCrop receives.
        /// </summary>
        public ImageSource AvailablePreview
        {
            get
            {
                return _availablePreview;
            }
            set
            {
                SetProperty(ref _availablePreview, value, nameof(AvailablePreview));
            }
        }

        /// <summary>
        /// True while a captured image waits in the editor. FinalizeCrop clears it once the image
        /// has been added as an attachment.
        /// </summary>
        public bool ShowImageEditor
        {
            get
            {
                return showImageEditor;
            }

            set
            {
                SetProperty(ref showImageEditor, value, nameof(ShowImageEditor));
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Stores the services and starts the wizard at step one with only the header form visible.
        /// It also hooks the gallery and camera result events to their handlers on this instance.
        /// </summary>
        public AddExpenseViewModel(
            IExceptionService exService,
            IImageCompressionService imageCompressionService,
            ISecurityService securityService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            ISettingService settingService,
            IPageDialogService pageDialogService,
            INotificationService notificationService,
            ICrewService crewService,
            IMediaService mediaService,
            IExpenseService expenseService,
            IFileDownloader downloadService
            )
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _settingService = settingService;
            _dialogService = pageDialogService;
            _notificationService = notificationService;
            _crewService = crewService;
            _pageDialogService = pageDialogService;
            _mediaService = mediaService;
            _expenseService = expenseService;
            _eventAggregator = eventAggregator;
            _downloadService = downloadService;
            _imageCompressionService = imageCompressionService;

            // The wizard starts at step one with StepOne set. The item list and the add-item area
            // stay hidden until NextStep runs.
            CurrentStep = 1;
            StepOneVisible = true;
            StepOne = true;

            StepTwoVisible = false;
            AddLineItemVisible = false;

            // Removing each handler before adding it means this instance holds at most one
            // registration per event, so each published result is handled once.
            _eventAggregator.GetEvent<GalleryUploadEvent>().Unsubscribe(PickDocumentFromGallery);
            _eventAggregator.GetEvent<GalleryUploadEvent>().Subscribe(PickDocumentFromGallery);

            _eventAggregator.GetEvent<CameraCaptureEvent>().Unsubscribe(CameraCapture);
            _eventAggregator.GetEvent<CameraCaptureEvent>().Subscribe(CameraCapture);
        }

        /// <summary>
        /// Handles a camera result event by showing the first item's file source in the editor. A
        /// null or empty list is ignored, and the editor stays closed.
        /// </summary>
        private void CameraCapture(List<Interface.MediaModel> obj)
        {
            if (obj != null && obj.Any())
            {
                AvailablePreview = obj.FirstOrDefault().FileSource;
                ShowImageEditor = true;
            }
        }

        /// <summary>
        /// Finalizes the crop.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        private void FinalizeCrop(string filepath)
        {
            // Switches to the image preview state. An attachment is created only when a non-blank
            // path is supplied.
            IsCameraPreviewVisible = false;
            IsImagePreviewVisible = true;
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                var path = filepath;
                string fileName = Path.GetFileName(path);
                // FileInfo is built from the bare file name, so it supplies only Name and
                // Extension for the request. The bytes themselves are read from the full path.
                FileInfo fileInfo = new FileInfo(fileName);
                byte[] res = File.ReadAllBytes(path);
                AvailablePreview = ImageSource.FromFile(path);
                var compImage = res;
                // A file larger than 2,000,000 bytes goes through the compression service before
                // encoding. For example, a 3,500,000-byte photo is compressed, while a
                // 1,200,000-byte photo is sent as read. FileSize below still records the original
                // length.
                if (res != null && res.Length > 2000000)
                {
                    compImage = _imageCompressionService.CompressImage(compImage, filepath, 65);
                }

                // ImageSequence is the 1-based position the new attachment will take: with two
                // attachments already present it is 3. If SelectedLineItem or its list is null,
                // the null-propagation yields null.
                var addImageRequest = new AddExpenseImageRequest
                {
                    Filename = fileInfo.Name,
                    FileSize = (long)res.Length,
                    FileType = fileInfo.Extension,
                    FilePath = path,
                    ImageSequence = SelectedLineItem?.AttachmentDetails?.Count + 1,
                    IsCancelled = false,
                    Base64File = Convert.ToBase64String(compImage),
                    CreatedOn = DateTime.Now,
                    IsNew = true
                };

                // SelectedLineItem and its AttachmentDetails must exist here. The add comes after
                // the sequence is computed, so the numbering counts only the images already
                // present.
                SelectedLineItem.AttachmentDetails.Add(addImageRequest);
                // Closes the editor and reopens the line-item pop-up that OpenScanner closed
                // before it took the photo.
                ShowImageEditor = false;
                IsAddEditPopUpOpen = true;
            }
        }

        /// <summary>
        /// Gets the retake action.
        /// </summary>
        /// <returns>retake image in camera preview.</returns>
        private async Task PhotoDoneAction()
        {
            // Nothing changes once the session has ended. Otherwise the camera preview becomes the
            // visible mode again.
            if (App.IsSessionOut)
                return;
            IsCameraPreviewVisible = true;
            IsImagePreviewVisible = false;
            IsGalleryVisible = false;
        }

        /// <summary>
        /// Check is OnNavigatedTo.. Initializes base data and loads the expense details
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                // Loads the localised text for these keys before any message or title is shown.
                // The GetDynamicStringByKey calls later in this class look up their text by key.
                var resourceKeys = new List<string>()
                {
                    "Free", "CancelText", "ButtonOk", "Undo", "Reset", "Crop", "Back", "Apply", "Save", "Done",
                    "StepOneOfTwo", "Description", "Currency", "Assignment", "SubmittedDate", "ApprovedDate", "ProcessDate", "StatusTitle", "Next", "StepTwoOfTwo",
                    "Finish", "Close", "ItemDetails", "Category", "Date", "Amount", "RejectedDate", "RejectReason", "InvalidDocument", "Notes",
                    "ExpenseAttachmentImageError", "CreatedOnWithColon", "NotesWithColon", "Clear", "Acknowledge", "EditExpense", "ViewExpenses", "AddExpenseItems", "Alert", "EnterDescription",
                    "PleaseSelectCurrency", "Clear", "PleaseSelectAssignment", "AddOneExpenseItem", "AddAttachmentValidationMessage", "PleaseEnterAmount", "PleaseSelectCategory", "ExpenseDateValidationMessage"
                };
                SetSelectedLanguageByKey(resourceKeys);

                // A provisional new draft header must exist before loading, because the card and
                // account loops below read ExpenseHeaderItem.IsEnable. It is replaced when an Id
                // or ExpenseHeader parameter is supplied, and rebuilt for a plain add.
                this.ExpenseHeaderItem = new ExpenseHeaderViewModel()
                {
                    IsNew = true,
                    CrewId = this.GetSeafarereCrewID(),
                    Expenses = new ObservableCollection<ExpenseItemViewModel>(),
                    Status = ExpenseStatus.Draft,
                    StatusCode = "D",
                    CreatedOn = DateTime.Now
                };
                // Busy is raised here, but each loader in GetCategoryItems clears it in its
                // finally block. Busy is therefore already false again before the end of this
                // method sets it explicitly.
                this.Busy = true;
                // The lookup lists must load first, because the header restore below matches
                // services, activities, currencies and categories against them.
                await GetCategoryItems();

                var prepaidCardDetails = new List<PrepaidCardDetail>();
                // The callback replaces the empty list with the service result, which can be null;
                // the null check below handles that case.
                await InvokeAsync(() => _crewService.GetPrepaidDetail(GetCurrentCancellationToken()), (List<PrepaidCardDetail> result) =>
                {
                    prepaidCardDetails = result;
                });
                if (prepaidCardDetails != null)
                {
                    foreach (var item in prepaidCardDetails)
                    {
                        // Cards can be edited only when the header is editable. At this point the
                        // header is still the provisional new draft.
                        item.IsEnabled = this.ExpenseHeaderItem.IsEnable;
                    }
                }

                // Keeps cards whose IsActive text equals true in any letter case, with the default
                // payroll card first. Example: A (True, default), B (false) and C (TRUE) give the
                // list A, C.
                this.PrepaidCards = prepaidCardDetails?.Where(x => "true".Equals(x.IsActive.ToLower())).OrderByDescending(x => x.IsDefaultPayrollCard).ToList();
                // Bank account loading has its own try block, so a failure there leaves
                // BankAccountList unset while the rest of the page still loads.
                try
                {
                    var bankDetails = new List<BankDetails>();
                    await InvokeAsync(() => _crewService.GetBankDetailsList(GetCurrentCancellationToken(), true), (List<BankDetails> result) =>
                    {
                        bankDetails = result;
                    });
                    foreach (var item in bankDetails)
                    {
                        item.IsEnabled = this.ExpenseHeaderItem.IsEnable;
                    }

                    // The expense account comes first, so the preselection below can take the
                    // first flagged entry.
                    this.BankAccountList = bankDetails?.OrderByDescending(x => x.IsExpenseAccount).ToList();
                }
                catch (Exception)
                {
                }

                // When accounts exist, the account flagged IsExpenseAccount is preselected. If no
                // account is flagged, SelectedBankAccount stays null.
                if (this.BankAccountList != null && this.BankAccountList?.Count > 0)
                {
                    IsBankAccountAvailable = true;
                    this.SelectedBankAccount = this.BankAccountList.Where(x => x.IsExpenseAccount).FirstOrDefault();
                }

                // Both picker lists start closed on every navigation.
                this.ShowPrepaidCardList = false;
                this.ShowBankAccountList = false;

                // Id path: the header is fetched from the server by its Id. Its service, activity,
                // currency, item dates and payment selection are then restored.
                if (parameters.ContainsKey("Id"))
                {
                    string headerId = parameters["Id"] as string;
                    await GetExpenseByExpenseHeaderId(headerId);

                    // An Entity.Id above zero means the fetch found a record. Otherwise the
                    // provisional new header stays in place and nothing is restored.
                    if (ExpenseHeaderItem != null && ExpenseHeaderItem.Entity?.Id > 0)
                    {
                        // Drafts can still be edited, so they get the edit title. Every other
                        // status gets the view title.
                        PageTitle = ExpenseHeaderItem.Status == ExpenseStatus.Draft ? GetDynamicStringByKey("EditExpense") : GetDynamicStringByKey("ViewExpenses");
                        // For a read-only header with a service record, the service is looked up
                        // among the current services. If it is not there, a single ServiceDetail
                        // is built from the description, currency and record id saved on the
                        // header, so the assignment can still be displayed.
                        if (ExpenseHeaderItem != null && !ExpenseHeaderItem.IsEnable && ExpenseHeaderItem?.Entity?.ServiceRecordId != null)
                        {
                            var serviceDetail = this.ServiceItems
                              ?.Where(x => x.CrewServiceId == ExpenseHeaderItem?.Entity?.ServiceRecordId)
                              .FirstOrDefault();
                            if (serviceDetail == null && !ExpenseHeaderItem.IsEnable)
                            {
                                this.ServiceItems = new List<ServiceDetail>()
                                {
                                    new ServiceDetail()
                                    {
                                        MovementType = "test",
                                        DateSummary = ExpenseHeaderItem?.Entity?.AssignmentDescription,
                                        ContractCurrency = ExpenseHeaderItem?.Entity?.Currency,
                                        CrewServiceId = ExpenseHeaderItem?.Entity?.ServiceRecordId,
                                    }
                                };
                                // Selects the entry just built by matching its DateSummary to the
                                // saved assignment description.
                                ExpenseHeaderItem.Service = this.ServiceItems
                                    ?.Where(x => x.DateSummary.Equals(ExpenseHeaderItem?.Entity?.AssignmentDescription))
                                    .FirstOrDefault();
                            }
                            else
                            {
                                ExpenseHeaderItem.Service = serviceDetail;
                            }
                        }
                        else
                        {
                            // An editable header, or one without a record id, takes the matching
                            // current service, or null if none matches.
                            ExpenseHeaderItem.Service = this.ServiceItems
                                ?.Where(x => x.CrewServiceId == ExpenseHeaderItem?.Entity?.ServiceRecordId)
                                .FirstOrDefault();
                        }

                        // A saved activity is re-pointed to the matching instance in
                        // ActivityItems, and ShowAssignment is turned on.
                        if (ExpenseHeaderItem != null && ExpenseHeaderItem?.ActivityId != null)
                        {
                            SelectedActivityItem = ActivityItems.Where(y => y.Id == ExpenseHeaderItem.ActivityId)
                                    .FirstOrDefault();
                            ShowAssignment = true;
                        }

                        // The currency is replaced by the CurrencyItems entry with the same code,
                        // so the selection is one of the list's own objects. A code that is not in
                        // the list leaves it null.
                        ExpenseHeaderItem.Currency = this.CurrencyItems.Where(x => x.Code == ExpenseHeaderItem.Currency?.Code).FirstOrDefault();
                        // Cleared after the restore, so IsDirty afterwards reflects only changes
                        // made on this page, which the cancel prompt depends on.
                        ExpenseHeaderItem.IsDirty = false;

                        foreach (var expenseDetails in ExpenseHeaderItem.Expenses)
                        {
                            // Uses the date stored on the loaded entity when there is one, and
                            // otherwise keeps the view model's own date.
                            expenseDetails.ExpenseDate = expenseDetails.Entity?.ExpenseDate != null ? expenseDetails.Entity.ExpenseDate : expenseDetails.ExpenseDate;
                        }

                        // Payment type 6 restores a bank account selection by PaymentMethodId.
                        // Type 7, below, restores a prepaid card the same way.
                        if (ExpenseHeaderItem.PaymentType == 6)
                        {
                            this.SelectedBankAccount = this.BankAccountList?.Where(z => z.Id == ExpenseHeaderItem.PaymentMethodId)?.FirstOrDefault();

                            // assign selected bank account
                            this.SelectedPaymentTypeId = 6;
                            // In the account list the selection mark is IsExpenseAccount. A saved
                            // account that is not flagged is therefore toggled on through
                            // SetSelectedBankDetails, which also clears the card selection. That
                            // handler acts only for editable headers.
                            if (this.SelectedBankAccount != null && !this.SelectedBankAccount.IsExpenseAccount)
                            {
                                this.SetSelectedBankDetails(this.SelectedBankAccount);
                            }

                            this.ShowSelectedBankAccount = true;
                            if (!ExpenseHeaderItem.IsEnable)
                            {
                                // View submitted Expense
                                this.ShowPaymentCardSection = false;
                                this.ShowBankAccountSection = true;
                            }

                            // show expense selected bank account
                            if (!ExpenseHeaderItem.IsEnable)
                            {
                                // View submitted expense hide other bank accounts
                                this.BankAccountList = this.BankAccountList?.Where(z => z.Id == ExpenseHeaderItem.PaymentMethodId)?.ToList();
                            }
                            else
                            {
                                this.BankAccountList = this.BankAccountList?.OrderByDescending(x => x.IsExpenseAccount)?.ToList();
                            }
                        }
                        else if (ExpenseHeaderItem.PaymentType == 7)
                        {
                            this.SelectedPrepaidCard = this.PrepaidCards?.Where(a => a.Id == ExpenseHeaderItem.PaymentMethodId)?.FirstOrDefault();

                            // assign selected payment card
                            this.SelectedPaymentTypeId = 7;
                            // Cards work the same way: IsDefaultPayrollCard is the mark, and
                            // SetSelectedPrepaidCard toggles it on when the saved card lacks it.
                            if (this.SelectedPrepaidCard != null && !this.SelectedPrepaidCard.IsDefaultPayrollCard)
                            {
                                this.SetSelectedPrepaidCard(this.SelectedPrepaidCard);
                            }

                            this.ShowSelectedPrepaidCard = true;
                            if (!ExpenseHeaderItem.IsEnable)
                            {
                                // View submitted expense hide account selections
                                this.ShowPaymentCardSection = true;
                                this.ShowBankAccountSection = false;
                            }

                            // show selected payment card
                            this.PrepaidCards = this.PrepaidCards?.OrderByDescending(x => x.IsDefaultPayrollCard).ToList();
                        }
                    }
                }

                // ExpenseHeader path: the caller passes an existing header view model, which
                // replaces whatever the Id path produced. The same restore steps run against it,
                // and an optional ExpenseItem parameter opens that item straight in the edit
                // pop-up.
                if (parameters.ContainsKey("ExpenseHeader"))
                {
                    // The as cast gives null for a value of another type, and the next line
                    // dereferences it, so callers must pass an ExpenseHeaderViewModel.
                    ExpenseHeaderItem = parameters["ExpenseHeader"] as ExpenseHeaderViewModel;

                    PageTitle = ExpenseHeaderItem.Status == ExpenseStatus.Draft ? GetDynamicStringByKey("EditExpense") : GetDynamicStringByKey("ViewExpenses");

                    if (ExpenseHeaderItem != null && ExpenseHeaderItem?.ActivityId != null)
                    {
                        SelectedActivityItem = ActivityItems.Where(y => y.Id == ExpenseHeaderItem.ActivityId)
                                .FirstOrDefault();
                        ShowAssignment = true;
                    }

                    if (ExpenseHeaderItem != null && !ExpenseHeaderItem.IsEnable && ExpenseHeaderItem?.Entity?.ServiceRecordId != null)
                    {
                        var serviceDetail = this.ServiceItems
                          ?.Where(x => x.CrewServiceId == ExpenseHeaderItem?.Entity?.ServiceRecordId)
                          .FirstOrDefault();
                        if (serviceDetail == null && !ExpenseHeaderItem.IsEnable)
                        {
                            this.ServiceItems = new List<ServiceDetail>()
                            {
                                new ServiceDetail()
                                {
                                    MovementType = "test",
                                    DateSummary = ExpenseHeaderItem?.Entity?.AssignmentDescription,
                                    ContractCurrency = ExpenseHeaderItem?.Entity?.Currency,
                                    CrewServiceId = ExpenseHeaderItem?.Entity?.ServiceRecordId,
                                }
                            };
                            ExpenseHeaderItem.Service = this.ServiceItems
                                ?.Where(x => x.DateSummary.Equals(ExpenseHeaderItem?.Entity?.AssignmentDescription))
                                .FirstOrDefault();
                        }
                        else
                        {
                            ExpenseHeaderItem.Service = serviceDetail;
                        }
                    }
                    else
                    {
                        ExpenseHeaderItem.Service = this.ServiceItems
                            ?.Where(x => x.CrewServiceId == ExpenseHeaderItem?.Entity?.ServiceRecordId)
                            .FirstOrDefault();
                    }

                    ExpenseHeaderItem.Currency = this.CurrencyItems.Where(x => x.Code == ExpenseHeaderItem.Currency?.Code).FirstOrDefault();
                    ExpenseHeaderItem.IsDirty = false;

                    foreach (var expenseDetails in ExpenseHeaderItem.Expenses)
                    {
                        expenseDetails.ExpenseDate = expenseDetails.Entity?.ExpenseDate != null ? expenseDetails.Entity.ExpenseDate : expenseDetails.ExpenseDate;
                    }

                    // Opening a specific item: restores the payment selection, moves the wizard
                    // from step 1 to step 2, fills the pop-up fields from the item and opens the
                    // pop-up.
                    if (parameters.ContainsKey("ExpenseItem"))
                    {
                        SelectedLineItem = parameters["ExpenseItem"] as ExpenseItemViewModel;
                        // Uses the backing field, which is the same object that was just assigned
                        // through SelectedLineItem.
                        selectedLineItem.IsDirty = false;
                        if (ExpenseHeaderItem.PaymentType == 6)
                        {
                            this.SelectedBankAccount = this.BankAccountList?.Where(z => z.Id == ExpenseHeaderItem.PaymentMethodId)?.FirstOrDefault();

                            // assign selected bank account
                            if (this.SelectedBankAccount != null && !this.SelectedBankAccount.IsExpenseAccount)
                            {
                                this.SetSelectedBankDetails(this.SelectedBankAccount);
                            }

                            this.SelectedPaymentTypeId = 6;
                            this.ShowSelectedBankAccount = true;
                            if (!ExpenseHeaderItem.IsEnable)
                            {
                                // View submitted Expense
                                this.ShowPaymentCardSection = false;
                                this.ShowBankAccountSection = true;
                            }

                            // show expense selected bank account
                            if (!ExpenseHeaderItem.IsEnable)
                            {
                                // View submitted expense hide other bank accounts
                                this.BankAccountList = this.BankAccountList?.Where(z => z.Id == ExpenseHeaderItem.PaymentMethodId)?.ToList();
                            }
                            else
                            {
                                this.BankAccountList = this.BankAccountList?.OrderByDescending(x => x.IsExpenseAccount)?.ToList();
                            }
                        }
                        else if (ExpenseHeaderItem.PaymentType == 7)
                        {
                            this.SelectedPrepaidCard = this.PrepaidCards?.Where(a => a.Id == ExpenseHeaderItem.PaymentMethodId)?.FirstOrDefault();

                            // assign selected payment card
                            if (this.SelectedPrepaidCard != null && !this.SelectedPrepaidCard.IsDefaultPayrollCard)
                            {
                                this.SetSelectedPrepaidCard(this.SelectedPrepaidCard);
                            }

                            this.SelectedPaymentTypeId = 7;
                            this.ShowSelectedPrepaidCard = true;
                            if (!ExpenseHeaderItem.IsEnable)
                            {
                                // View submitted expense hide account selections
                                this.ShowPaymentCardSection = true;
                                this.ShowBankAccountSection = false;
                            }

                            // show selected payment card
                            this.PrepaidCards = this.PrepaidCards?.OrderByDescending(x => x.IsDefaultPayrollCard).ToList();
                        }

                        // CurrentStep is forced to 1 so that NextStep performs the step-one
                        // transition. NextStep is async void and runs only up to its first await,
                        // so the lines below do not wait for any validation alert.
                        this.CurrentStep = 1;
                        NextStep();
                        // The entity date wins over the view model date, as in the list restore
                        // above.
                        LineItemExpenseDate = SelectedLineItem.Entity?.ExpenseDate != null ? SelectedLineItem.Entity.ExpenseDate : SelectedLineItem.ExpenseDate;

                        // The amount is formatted with the current culture, which is why either a
                        // dot or a comma can separate the fraction. Example: 125.5 gives the text
                        // 125.5 with a dot. Under a culture that uses a comma it gives 125,5, and
                        // the comma becomes the separator.
                        SelectedAmount = ((double)SelectedLineItem.Amount).ToString();

                        var amountSeprator = new char[] { '.' };
                        if (SelectedAmount.IsNotNullOrWhiteSpace() && SelectedAmount.Contains(","))
                        {
                            amountSeprator = new char[] { ',' };
                        }
                        // RemoveEmptyEntries drops empty pieces. A whole amount such as 40 gives
                        // one part, so Amount2 keeps whatever value it had before.
                        var amountParts = SelectedAmount.Split(amountSeprator, StringSplitOptions.RemoveEmptyEntries).ToList();
                        if (amountParts != null && amountParts.Count > 0)
                        {
                            // Amount1 takes the whole part parsed as an int. Amount2 takes the
                            // fractional digits as text, so 125.5 gives 125 and 5.
                            SelectedLineItem.Amount1 = int.Parse(amountParts[0]);
                            if (amountParts.Count > 1)
                            {
                                SelectedLineItem.Amount2 = amountParts[1];
                            }
                        }

                        // The line-item currency is matched by the code on the item's entity, so
                        // this path needs an item whose Entity is set.
                        SelectedLineItem.Currency = this.CurrencyItems.Where(x => x.Code == SelectedLineItem.Entity.Currency).FirstOrDefault();
                        // The category is matched by Id against CategoryItems, so
                        // SelectedLineItem.Category must be set here.
                        SelectedCategoryItem = this.CategoryItems.
                            Where(y => y.Id == SelectedLineItem.Category.Id)
                               .FirstOrDefault();
                        // Hides the step two list and shows the pop-up for the item just loaded.
                        this.OpenEditLineItemPopUp();
                    }

                    // Runs on every ExpenseHeader navigation. When the item branch has already
                    // restored the selection, the saved entry is now flagged, so the toggle below
                    // is skipped instead of switching it back off.
                    if (ExpenseHeaderItem.PaymentType == 6)
                    {
                        this.SelectedBankAccount = this.BankAccountList?.Where(z => z.Id == ExpenseHeaderItem.PaymentMethodId)?.FirstOrDefault();

                        // assign selected bank account
                        this.SelectedPaymentTypeId = 6;
                        if (this.SelectedBankAccount != null && !this.SelectedBankAccount.IsExpenseAccount)
                        {
                            this.SetSelectedBankDetails(this.SelectedBankAccount);
                        }

                        this.ShowSelectedBankAccount = true;
                        if (!ExpenseHeaderItem.IsEnable)
                        {
                            // View submitted Expense
                            this.ShowPaymentCardSection = false;
                            this.ShowBankAccountSection = true;
                        }

                        // show expense selected bank account
                        if (!ExpenseHeaderItem.IsEnable)
                        {
                            // View submitted expense hide other bank accounts
                            this.BankAccountList = this.BankAccountList?.Where(z => z.Id == ExpenseHeaderItem.PaymentMethodId)?.ToList();
                        }
                        else
                        {
                            this.BankAccountList = this.BankAccountList?.OrderByDescending(x => x.IsExpenseAccount)?.ToList();
                        }
                    }
                    else if (ExpenseHeaderItem.PaymentType == 7)
                    {
                        this.SelectedPrepaidCard = this.PrepaidCards?.Where(a => a.Id == ExpenseHeaderItem.PaymentMethodId)?.FirstOrDefault();

                        // assign selected payment card
                        this.SelectedPaymentTypeId = 7;
                        if (this.SelectedPrepaidCard != null && !this.SelectedPrepaidCard.IsDefaultPayrollCard)
                        {
                            this.SetSelectedPrepaidCard(this.SelectedPrepaidCard);
                        }

                        this.ShowSelectedPrepaidCard = true;
                        if (!ExpenseHeaderItem.IsEnable)
                        {
                            // View submitted expense hide account selections
                            this.ShowPaymentCardSection = true;
                            this.ShowBankAccountSection = false;
                        }

                        // show selected payment card
                        this.PrepaidCards = this.PrepaidCards?.OrderByDescending(x => x.IsDefaultPayrollCard).ToList();
                    }
                }
                else if (parameters.ContainsKey("Id") == false)
                {
                    // Plain add: neither Id nor ExpenseHeader was passed, so a new draft header is
                    // built and the page gets the add title.
                    PageTitle = SeafarerResources.AddExpense;

                    this.ExpenseHeaderItem = new ExpenseHeaderViewModel()
                    {
                        IsNew = true,
                        CrewId = this.GetSeafarereCrewID(),
                        Expenses = new ObservableCollection<ExpenseItemViewModel>(),
                        Status = ExpenseStatus.Draft,
                        StatusCode = "D",
                        CreatedOn = DateTime.Now
                    };
                }

                // Editable headers show both payment sections so either kind can be chosen.
                // Read-only headers keep only the section that the restore turned on.
                if (ExpenseHeaderItem.IsEnable)
                {
                    this.ShowPaymentCardSection = true;
                    this.ShowBankAccountSection = true;
                }

                // Applies on every path. When any active card exists, the first card becomes
                // SelectedPrepaidCard and is flagged, replacing any card restored above; after
                // sorting, that first card is the default payroll card. SelectedBankAccount is not
                // cleared here.
                if (PrepaidCards != null && PrepaidCards.Count > 0)
                {
                    IsPrepaidCardsAvailable = true;
                    SelectedPrepaidCard = PrepaidCards.FirstOrDefault();
                    SelectedPrepaidCard.IsDefaultPayrollCard = true;
                }

                this.Busy = false;
                // The base navigation handling runs last, after all state is in place.
                base.OnNavigatedTo(parameters);
            }
            catch (Exception ex)
            {
                // An error anywhere in loading clears Busy and goes to the shared exception
                // handler. IsPopUpDisplayed is true only while that handler is reporting.
                this.Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Radio-style toggle over PrepaidCards that uses IsDefaultPayrollCard as the mark: the
        /// tapped card flips and every other card is cleared. Turning a card on selects it and
        /// clears SelectedBankAccount; turning it off leaves no card selected. Example: with A
        /// marked, tapping B marks and selects B and clears A; tapping B again leaves none. It does
        /// nothing for a read-only header, and it needs PrepaidCards to be non-null.
        /// </summary>
        private void SetSelectedPrepaidCard(PrepaidCardDetail prepaidCardDetail)
        {
            if (ExpenseHeaderItem.IsEnable)
            {
                foreach (var item in PrepaidCards)
                {
                    // Matching is by Id, so the argument may be a different object from the list
                    // entry. SelectedPrepaidCard is set to the argument itself.
                    if (item.Id == prepaidCardDetail.Id)
                    {
                        item.IsDefaultPayrollCard = !item.IsDefaultPayrollCard;
                        if (item.IsDefaultPayrollCard)
                        {
                            SelectedPrepaidCard = prepaidCardDetail;
                            SelectedBankAccount = null;
                        }
                        else
                        {
                            SelectedPrepaidCard = null;
                        }
                    }
                    else
                    {
                        item.IsDefaultPayrollCard = false;
                    }

                    // Editability is applied again to each card while walking the list.
                    item.IsEnabled = ExpenseHeaderItem.IsEnable;
                }
            }
        }

        /// <summary>
        /// Mirror of SetSelectedPrepaidCard for BankAccountList, with IsExpenseAccount as the mark.
        /// Selecting an account clears SelectedPrepaidCard; clearing it leaves no account selected.
        /// </summary>
        private void SetSelectedBankDetails(BankDetails bankDetails)
        {
            if (ExpenseHeaderItem.IsEnable)
            {
                foreach (var item in BankAccountList)
                {
                    if (item.Id == bankDetails.Id)
                    {
                        item.IsExpenseAccount = !item.IsExpenseAccount;
                        if (item.IsExpenseAccount)
                        {
                            SelectedBankAccount = bankDetails;
                            SelectedPrepaidCard = null;
                        }
                        else
                        {
                            SelectedBankAccount = null;
                        }
                    }
                    else
                    {
                        item.IsExpenseAccount = false;
                    }

                    item.IsEnabled = ExpenseHeaderItem.IsEnable;
                }
            }
        }

        // Attachment Gallery Upload methods
        private void PickDocumentFromGallery(List<Interface.MediaModel> images)
        {
            // Gallery result handler, ignored once the session has ended. Otherwise it closes the
            // pop-up while each image becomes an attachment, then reopens the pop-up and clears
            // the Busy flag that GalleryAction raised.
            if (App.IsSessionOut)
                return;

            IsAddEditPopUpOpen = false;
            if (images != null)
            {
                foreach (Interface.MediaModel imageContent in images)
                {
                    // Images with no bytes are skipped, so an image whose bytes are missing adds
                    // no attachment.
                    if (imageContent.ImageBytes?.Length > 0)
                    {
                        var compImage = imageContent.ImageBytes;
                        // Uses the same 2,000,000-byte threshold as FinalizeCrop. FileSize keeps
                        // the uncompressed length.
                        if (imageContent.ImageBytes.Length > 2000000)
                        {
                            compImage = _imageCompressionService.CompressImage(compImage, imageContent.FilePath, 65);
                        }

                        // The sequence is computed for each image just before it is added. Three
                        // picked images added to a list of one therefore get 2, 3 and 4.
                        var addImageRequest = new AddExpenseImageRequest
                        {
                            Filename = imageContent.FileName,
                            FileSize = imageContent.ImageBytes.Length,
                            FileType = imageContent.FileExtension,
                            FilePath = imageContent.FilePath,
                            ImageSequence = SelectedLineItem?.AttachmentDetails?.Count + 1,
                            IsCancelled = false,
                            Base64File = Convert.ToBase64String(compImage),
                            CreatedOn = DateTime.Now,
                            IsNew = true
                        };

                        // Without a selected line item, the request is built and then dropped.
                        if (SelectedLineItem != null)
                        {
                            this.SelectedLineItem.AttachmentDetails.Add(addImageRequest);
                        }
                    }
                }
            }

            Busy = false;
            IsAddEditPopUpOpen = true;
        }

        /// <summary>
        /// Back walks the wizard backwards: from 3 to 2 it shows the item list, and from 2 to 1 it
        /// shows the header form. Only at step 1 does the base navigation run and leave the page.
        /// </summary>
        protected override async Task Back()
        {
            if (CurrentStep == 3)
            {
                // StepTwo stays set because the user is returning to step two.
                StepThreeVisible = false;
                StepThree = false;
                StepTwoVisible = true;
                StepOneVisible = false;
                CurrentStep = CurrentStep - 1;
            }
            else if (CurrentStep == 2)
            {
                StepThreeVisible = false;
                StepTwoVisible = false;
                // StepTwo is cleared when leaving step two. StepOne is left as it was.
                StepTwo = false;
                StepOneVisible = true;
                CurrentStep = CurrentStep - 1;
            }
            else if (CurrentStep == 1)
            {
                await base.Back();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Gets the category items.
        /// </summary>
        /// <returns>return awaiting task</returns>
        private async Task GetCategoryItems()
        {
            // Loads currency first, then activities, categories and services, one after another.
            // Each loader resets Busy and AllowNavigation in its own finally block, and a failure
            // in one keeps its list unchanged without stopping the others.
            await GetCurrency();
            await GetExpenseActivity();
            await GetExpenseCategory();
            await GetServiceDetails();
        }

        /// <summary>
        /// Gets the Expense Activity.
        /// </summary>
        /// <returns>return awaiting task</returns>
        private async Task GetExpenseActivity()
        {
            // Loads activities only when online. Otherwise ActivityItems keeps its current value,
            // which is null on a first load.
            List<ExpenseCategory> _expenseList = null;
            try
            {
                // Navigation is blocked and Busy raised for the call. The finally block always
                // restores both and clears Status.
                AllowNavigation = false;
                Busy = true;
                if (IsConnectionEnabled)
                {
                    await InvokeAsync(() => _expenseService.GetExpenseActivityAsync(GetCurrentCancellationToken()), (List<ExpenseCategory> res) =>
                    {
                        _expenseList = res;
                    });
                    // A null or empty result keeps the previous list instead of clearing it.
                    if (_expenseList != null && _expenseList.Any())
                    {
                        // Only activities with Id 2, 20 or 21 are offered.
                        ActivityItems = _expenseList.Where(x => 2 == x.Id || 20 == x.Id || x.Id == 21).ToList();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }
        }

        /// <summary>
        /// Gets the Expense category.
        /// </summary>
        /// <returns>return awaiting task</returns>
        private async Task GetExpenseCategory()
        {
            List<ExpenseCategory> _expenseList = null;
            try
            {
                AllowNavigation = false;
                Busy = true;
                if (IsConnectionEnabled)
                {
                    await InvokeAsync(() => _expenseService.GetExpenseCategoriesAsync(GetCurrentCancellationToken()), (List<ExpenseCategory> res) =>
                    {
                        _expenseList = res;
                    });
                    if (_expenseList != null && _expenseList.Any())
                    {
                        // A non-empty result replaces the list, sorted by Name for display.
                        CategoryItems = _expenseList.OrderBy(x => x.Name).ToList();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }
        }

        /// <summary>
        /// Gets the service details.
        /// </summary>
        /// <returns>return awaiting task</returns>
        private async Task GetServiceDetails()
        {
            List<ServiceDetail> _serviceDetailList = null;
            try
            {
                AllowNavigation = false;
                Busy = true;
                if (IsConnectionEnabled)
                {
                    // Passes CancellationToken.None instead of the page token that the activity
                    // and category loaders use.
                    await InvokeAsync(() => _crewService.GetServiceDetailsAsync(CancellationToken.None), (List<ServiceDetail> res) =>
                    {
                        _serviceDetailList = res;
                    });
                    if (_serviceDetailList != null && _serviceDetailList.Any())
                    {
                        ServiceItems = _serviceDetailList.ToList();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }
        }

        /// <summary>
        /// Saves the expense.
        /// </summary>
        /// <param name="addExpenseRequest">The add expense request.</param>
        /// <returns>return awaiting task</returns>
        private async Task SaveExpense(AddExpenseRequest addExpenseRequest)
        {
            // Sends an AddExpenseRequest when online. Errors go to the shared exception handler,
            // and the finally block resets the busy state.
            try
            {
                AllowNavigation = false;
                Busy = true;
                if (IsConnectionEnabled)
                {
                    ExpenseHeader result = null;
                    await this.InvokeAsync(() => _expenseService.SaveExpenseAsync(addExpenseRequest, CancellationToken.None), (ExpenseHeader res) =>
                    {
                        result = res;
                    });
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }
        }

        /// <summary>
        /// Gets the currency.
        /// </summary>
        /// <param name="fetchFromApi">if set to <c>true</c> [fetch from rest API].</param>
        /// <returns>Return the currency list</returns>
        protected async Task<List<Currency>> GetCurrency(bool fetchFromApi = false)
        {
            // Returns the currency list, and also assigns CurrencyItems when the list has entries.
            // The local cache is read unless fetchFromApi is true. A missing or empty cache, or
            // fetchFromApi, triggers the crew service call, and its result overwrites the cache.
            // Offline with nothing cached, the method returns null, and the finally block still
            // resets the busy state.
            List<Currency> _currencyList = null;
            try
            {
                AllowNavigation = false;
                Busy = true;
                if (!fetchFromApi)
                {
                    _currencyList = await _settingService.GetCurrency();
                }

                // Example: if the cache returns an empty list, the service is called. If the cache
                // returns 150 currencies and fetchFromApi is false, no network call is made.
                if (fetchFromApi || _currencyList == null || (_currencyList != null && !_currencyList.Any()))
                {
                    if (!IsConnectionEnabled)
                    {
                        return null;
                    }

                    await InvokeAsync(() => _crewService.GetCurrency(CancellationToken.None), (List<Currency> res) =>
                    {
                        _currencyList = res;
                    });

                    // Whatever the service produced, null included, is passed to SaveCurrency.
                    await _settingService.SaveCurrency(_currencyList);
                }

                if (_currencyList != null && _currencyList.Any())
                {
                    // Sorts alphabetically by code, then moves the listed codes to the front in
                    // the order given. Each code is removed and reinserted at its index. Example:
                    // AED, EUR, GBP, INR, USD becomes USD, AED, EUR, GBP, INR after moving USD to
                    // 0. Moving GBP to 1 then gives USD, GBP, AED, EUR, INR, and moving EUR to 2
                    // gives USD, GBP, EUR, AED, INR.
                    _currencyList = _currencyList.OrderBy(x => x.Code).ToList();
                    ReorderCurrency(_currencyList, 0, "USD");
                    ReorderCurrency(_currencyList, 1, "GBP");
                    ReorderCurrency(_currencyList, 2, "EUR");
                    ReorderCurrency(_currencyList, 3, "INR");
                    ReorderCurrency(_currencyList, 4, "AED");
                    ReorderCurrency(_currencyList, 5, "PHP");
                    ReorderCurrency(_currencyList, 6, "MYR");
                    ReorderCurrency(_currencyList, 7, "SGD");
                    ReorderCurrency(_currencyList, 7, "RUR");

                    // Only a non-empty list replaces CurrencyItems.
                    CurrencyItems = _currencyList;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }

            return _currencyList;
        }

        /// <summary>
        /// Moves the first entry with the given code to the given index; a missing code leaves the
        /// list unchanged. Insert throws ArgumentOutOfRangeException when the index is greater than
        /// the list length after the removal.
        /// </summary>
        private void ReorderCurrency(List<Currency> _currencyList, int index, string code)
        {
            var currency = _currencyList.Where(x => x.Code == code).FirstOrDefault();
            if (currency != null)
            {
                _currencyList.Remove(currency);
                _currencyList.Insert(index, currency);
            }
        }

        /// <summary>
        /// Opens the scanner.
        /// </summary>
        /// <returns>return awaiting task</returns>
        private async Task OpenScanner()
        {
            // Camera capture for the open line item, allowed only while that item is Draft or
            // UserActionRequired. If no camera is available, an alert is shown. A photo that is
            // taken closes the pop-up and opens the editor on it, and a cancelled capture that
            // returns null changes nothing. If the media plugin throws, the injected media
            // service's TakePhoto is tried instead.
            if (SelectedLineItem.Status == ExpenseStatus.Draft || SelectedLineItem.Status == ExpenseStatus.UserActionRequired)
            {
                try
                {
                    Busy = true;
                    // The plugin must be initialised before its camera capability flags are read.
                    await Plugin.Media.CrossMedia.Current.Initialize();

                    if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("NoCamera"), GetDynamicStringByKey("NoCameraAvailable"), GetDynamicStringByKey("ButtonOk"));

                        Busy = false;
                        return;
                    }

                    var options = new Plugin.Media.Abstractions.StoreCameraMediaOptions();
                    var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(options);

                    if (file != null)
                    {
                        IsAddEditPopUpOpen = false;
                        // The stream factory runs when the image loads, so the stream is opened
                        // lazily from the captured file.
                        AvailablePreview = ImageSource.FromStream(() =>
                        {
                            var stream = file.GetStream();
                            return stream;
                        });
                        // FinalizeCrop, reached through SaveImageCommand with a file path, adds
                        // the image as an attachment and reopens the pop-up.
                        ShowImageEditor = true;
                    }
                }
                catch (Exception)
                {
                    // Fallback: the media service's own capture is tried, and a failure there is
                    // reported through the exception handler.
                    try
                    {
                        await _mediaService.TakePhoto();
                    }
                    catch (Exception ex)
                    {
                        IsPopUpDisplayed = true;
                        Exception.Error(this.GetType().Name, ex, false);
                        IsPopUpDisplayed = false;
                    }
                }

                // Busy is cleared here on every path except the no-camera branch, which clears it
                // itself before returning.
                Busy = false;
            }
        }

        private async Task GalleryAction()
        {
            // Gallery pick for the open line item, under the same status rule as the camera. It
            // switches the flags to gallery mode, raises Busy and asks the media service for up to
            // 5 images. PickDocumentFromGallery, the GalleryUploadEvent handler, adds picked
            // images as attachments and clears Busy.
            if (SelectedLineItem.Status == ExpenseStatus.Draft || SelectedLineItem.Status == ExpenseStatus.UserActionRequired)
            {
                IsCameraPreviewVisible = false;
                IsImagePreviewVisible = false;
                IsGalleryVisible = true;
                Busy = true;
                int maxCount = 5;
                await _mediaService.OpenGallery(maxCount, true);
                Busy = false;
            }
        }

        /// <summary>
        /// Closes the line-item pop-up, shows the item list again and clears SelectedLineItem. When
        /// the close button is used on a draft header whose item list is empty or begins with an
        /// unsaved item, the user must first confirm the data loss; answering No keeps the pop-up
        /// open. Example: tapping Close before a new claim's first item is saved shows the prompt,
        /// while Save passes false and never prompts.
        /// </summary>
        private async Task ClosePopUpAsync(bool isFromClose)
        {
            if (this.ExpenseHeaderItem.Status == ExpenseStatus.Draft && (this.ExpenseHeaderItem.Expenses == null || this.ExpenseHeaderItem.Expenses.Count() < 1 || this.ExpenseHeaderItem.Expenses.First().IsNew) && isFromClose)
            {
                bool result = true;
                result = await _pageDialogService.DisplayAlertAsync(SeafarerResources.Close, SeafarerResources.DataLostWarningMessage, SeafarerResources.Yes, SeafarerResources.No);
                if (result)
                {
                    IsAddEditPopUpOpen = false;
                    StepTwoVisible = true;
                    // A new item that was never saved is discarded here, because only
                    // SaveLineItemCommand adds items to Expenses.
                    if (SelectedLineItem != null)
                        SelectedLineItem = null;
                }
            }
            else
            {
                IsAddEditPopUpOpen = false;
                StepTwoVisible = true;
                if (SelectedLineItem != null)
                    SelectedLineItem = null;
            }
        }

        /// <summary>
        /// Opens the pop-up for a tapped list row. It loads the item into SelectedLineItem, copies
        /// its date into LineItemExpenseDate and splits its amount into Amount1 and Amount2. It
        /// also re-points the item's currency and category to the shared lookup lists.
        /// </summary>
        private void OpenEditLineItemPopUp(ItemTapCommandContext x)
        {
            OpenEditLineItemPopUp();
            // The tapped row's Item must be an ExpenseItemViewModel; any other type gives null,
            // and the next line then dereferences it.
            SelectedLineItem = x.Item as ExpenseItemViewModel;
            LineItemExpenseDate = SelectedLineItem.Entity?.ExpenseDate != null ? SelectedLineItem.Entity.ExpenseDate : SelectedLineItem.ExpenseDate;

            // Uses the same culture-dependent split as OnNavigatedTo: 7.25 gives the parts 7 and
            // 25, so Amount1 is 7 and Amount2 is 25.
            SelectedAmount = ((double)SelectedLineItem.Amount).ToString();

            var amountSeprator = new char[] { '.' };
            if (SelectedAmount.IsNotNullOrWhiteSpace() && SelectedAmount.Contains(","))
            {
                amountSeprator = new char[] { ',' };
            }
            var amountParts = SelectedAmount.Split(amountSeprator, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (amountParts != null && amountParts.Count > 0)
            {
                SelectedLineItem.Amount1 = int.Parse(amountParts[0]);
                if (amountParts.Count > 1)
                {
                    SelectedLineItem.Amount2 = amountParts[1];
                }
            }

            // An item that already has a Currency object keeps that code. Otherwise the code
            // stored on its entity is used. Either way, the result is a CurrencyItems instance or
            // null.
            if (SelectedLineItem?.Currency != null)
            {
                SelectedLineItem.Currency = this.CurrencyItems.Where(cur => cur.Code == SelectedLineItem?.Currency.Code).FirstOrDefault();
            }
            else
            {
                SelectedLineItem.Currency = this.CurrencyItems.Where(cur => cur.Code == SelectedLineItem?.Entity?.Currency).FirstOrDefault();
            }


            // The Id of the Category object is preferred, and the item's CategoryId is the
            // fallback. With neither, SelectedCategoryItem keeps its previous pop-up value.
            if (SelectedLineItem?.Category?.Id != null)
            {
                SelectedCategoryItem = this.CategoryItems.
                Where(y => y.Id == SelectedLineItem?.Category?.Id)
                    .FirstOrDefault();
            }
            else if (SelectedLineItem?.CategoryId != null)
            {

                SelectedCategoryItem = this.CategoryItems.Where(y => y.Id == SelectedLineItem?.CategoryId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Shows the pop-up without changing SelectedLineItem. Callers set the item themselves,
        /// either before or after this call.
        /// </summary>
        private void OpenEditLineItemPopUp()
        {
            StepTwoVisible = false;
            IsAddEditPopUpOpen = true;
        }

        /// <summary>
        /// Opens the pop-up on a blank draft item dated now, built with the current
        /// ExpenseHeaderItem. The item joins Expenses only when SaveLineItemCommand runs.
        /// </summary>
        private void OpenAddEditLineItemPopUp()
        {
            StepTwoVisible = false;
            IsAddEditPopUpOpen = true;
            LineItemExpenseDate = DateTime.Now;
            SelectedLineItem = new ExpenseItemViewModel(ExpenseHeaderItem)
            {
                AttachmentDetails = new ObservableCollection<AddExpenseImageRequest>(),
                IsNew = true,
                ExpenseDate = DateTime.Now,
                Status = ExpenseStatus.Draft,
                StatusCode = ExpenseStatus.Draft.ToString().Substring(0, 1)
            };
        }

        /// <summary>
        /// A header with no service, or with a contract currency that is not in CurrencyItems, ends
        /// up with a null currency.
        /// </summary>
        private void SetCurrency()
        {
            this.ExpenseHeaderItem.Currency = this.CurrencyItems.Where(x => x.Code == ExpenseHeaderItem?.Service?.ContractCurrency).FirstOrDefault();
        }

        /// <summary>
        /// Advances the wizard after basic header validation; a failure shows an alert and the step
        /// does not change. Step 1 goes to 2, and for a new header the add-item pop-up opens at
        /// once in place of the list. Step 2 goes to 3 after the full Validate(true), unless the
        /// status is Approved, Submitted or BOReimbursement. At step 3 only the title is refreshed.
        /// </summary>
        private async void NextStep()
        {
            // The header currency is set from the selected service's contract currency on every
            // Next, before validation runs. A missing service gives null.
            this.ExpenseHeaderItem.Currency = this.CurrencyItems.Where(cur => cur.Code == ExpenseHeaderItem?.Service?.ContractCurrency).FirstOrDefault();
            string message = ExpenseHeaderItem.Validate();
            if (message.IsNotNullOrWhiteSpace())
            {
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Alert"), GetDynamicStringByKey(message), "OK");
                return;
            }

            if (CurrentStep == 1)
            {
                // A new header goes straight to its first item, with StepTwoVisible left false
                // while the pop-up is open. ClosePopUpAsync sets it to true later.
                if (ExpenseHeaderItem.IsNew)
                {
                    StepOneVisible = false;
                    StepTwo = true;
                    StepThreeVisible = false;
                    CurrentStep = CurrentStep + 1;
                    this.OpenAddEditLineItemPopUp();
                }
                else
                {
                    StepOneVisible = false;
                    StepTwoVisible = true;
                    StepTwo = true;
                    StepThreeVisible = false;
                    CurrentStep = CurrentStep + 1;
                }
            }
            else if (CurrentStep == 2)
            {
                // Claims in the listed statuses are not validated again on this step.
                if (ExpenseHeaderItem.Status != ExpenseStatus.Approved && ExpenseHeaderItem.Status != ExpenseStatus.Submitted && ExpenseHeaderItem.Status != ExpenseStatus.BOReimbursement)
                {
                    string messageHeader = ExpenseHeaderItem.Validate(true);
                    if (messageHeader.IsNotNullOrWhiteSpace())
                    {
                        await _pageDialogService.DisplayAlertAsync("", GetDynamicStringByKey(messageHeader), "OK");
                        return;
                    }
                }

                StepOneVisible = false;
                StepTwoVisible = false;
                StepThreeVisible = true;
                StepThree = true;
                CurrentStep = CurrentStep + 1;
            }

            // Title: existing drafts read as editing, other existing claims as viewing, and new
            // claims as adding items.
            if (!ExpenseHeaderItem.IsNew)
                PageTitle = ExpenseHeaderItem.Status == ExpenseStatus.Draft ? GetDynamicStringByKey("EditExpense") : GetDynamicStringByKey("ViewExpenses");
            else
            {
                PageTitle = GetDynamicStringByKey("AddExpenseItems");
            }
        }

        private void ClosePaymentMode()
        {
            if (ShowPrepaidCardList)
            {
                ShowPrepaidCardList = false;
            }
            else if (ShowBankAccountList)
            {
                ShowBankAccountList = false;
            }
        }

        /// <summary>
        /// Fetches the crew profile for rank data. Offline, it shows an alert and returns null.
        /// Online, it returns the service result, possibly null, with FullName built from the name
        /// parts.
        /// </summary>
        private async Task<CrewMemberDetails> GetCrewDetailsForPCN()
        {
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            else
            {
                CrewMemberDetails crewMemberDetails = null;
                await InvokeAsync(() => _crewService.GetSeafarerProfileDetail(GetCurrentCancellationToken()),
                    (CrewMemberDetails result) =>
                    {
                        crewMemberDetails = result;
                    });

                if (crewMemberDetails != null)
                {
                    // A null middle name is left out without a double space: First, null, Last
                    // gives First Last, while First, Middle, Last gives First Middle Last.
                    crewMemberDetails.FullName = crewMemberDetails.FirstName + " " +
                        (crewMemberDetails.MiddleName != null ? crewMemberDetails.MiddleName + " " : "") +
                        crewMemberDetails.LastName;
                }

                return crewMemberDetails;
            }

            return null;
        }

        /// <summary>
        /// Sends the header to the expense service when online. A new header is created, and then
        /// each line item without an Entity is created under the returned header. An existing
        /// header sends only an update request and returns. Errors are reported through the
        /// exception handler, and the finally block always releases Busy and AllowNavigation.
        /// </summary>
        private async Task AddExpenseHeader(ExpenseHeaderViewModel expenseHeaderItem)
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                if (IsConnectionEnabled)
                {
                    ExpenseHeader result = null;
                    expenseHeaderItem.ExpenseUpdateUI();
                    if (expenseHeaderItem.IsNew)
                    {
                        // A new header gets an empty entity, so the name and PCN can be written to
                        // it before the request is built.
                        expenseHeaderItem.Entity = new ExpenseHeader();
                    }

                    // Values come from the application property dictionary. Its indexer requires
                    // both keys to exist, and a value that is not a string becomes null.
                    expenseHeaderItem.Entity.Fullname = Application.Current.Properties["FullName"] as string;
                    expenseHeaderItem.Entity.PCN = Application.Current.Properties["PCN"] as string;
                    if (expenseHeaderItem.IsNew)
                    {
                        // RankId comes from the profile, while RankShortCode comes from the
                        // header's service, so the service must be set whenever the profile loads.
                        AddExpenseHeaderRequest addExpenseHeaderRequest = ExpenseHeaderViewModel.GetAddExpenseRequest(expenseHeaderItem);
                        var crewDetails = await GetCrewDetailsForPCN();
                        if (crewDetails != null)
                        {
                            addExpenseHeaderRequest.RankId = crewDetails.RankId;
                            addExpenseHeaderRequest.RankShortCode = expenseHeaderItem.Service.RankShortCode;
                        }

                        if (SelectedActivityItem != null)
                        {
                            addExpenseHeaderRequest.ActivityId = SelectedActivityItem.Id;
                        }

                        // Payment is sent only as a matched pair: type 6 with a selected account,
                        // or type 7 with a selected card. Any other combination sends no payment
                        // type and leaves PaymentMethodId as mapped.
                        if (this.SelectedPaymentTypeId == 6 && this.SelectedBankAccount != null)
                        {
                            addExpenseHeaderRequest.PaymentType = this.SelectedPaymentTypeId;
                            addExpenseHeaderRequest.PaymentMethodId = this.SelectedBankAccount.Id;
                        }
                        else if (this.SelectedPaymentTypeId == 7 && this.SelectedPrepaidCard != null)
                        {
                            addExpenseHeaderRequest.PaymentType = this.SelectedPaymentTypeId;
                            addExpenseHeaderRequest.PaymentMethodId = this.SelectedPrepaidCard.Id;
                        }
                        else
                        {
                            addExpenseHeaderRequest.PaymentType = null;
                        }

                        // result holds the created header, which becomes the parent of the new
                        // line items below.
                        await this.InvokeAsync(() => _expenseService.SaveExpenseHeaderAsync(addExpenseHeaderRequest, CancellationToken.None), (ExpenseHeader res) =>
                        {
                            result = res;
                        });
                    }
                    else if (expenseHeaderItem.Entity != null && expenseHeaderItem.Entity.Id > 0)
                    {
                        // Existing header (Entity.Id above zero): PaymentType is sent whenever one
                        // is chosen, while PaymentMethodId is set only when the selection matches
                        // the type.
                        ExpenseUpdateRequest updatecontract = ExpenseHeaderViewModel.GetExpenseUpdateRequest(expenseHeaderItem);
                        var crewDetails = await GetCrewDetailsForPCN();
                        if (crewDetails != null)
                        {
                            updatecontract.RankId = crewDetails.RankId;
                            updatecontract.RankShortCode = expenseHeaderItem.Service.RankShortCode;
                        }

                        if (SelectedActivityItem != null)
                        {
                            updatecontract.ActivityId = SelectedActivityItem.Id;
                        }

                        if (SelectedPaymentTypeId >= 1)
                        {
                            updatecontract.PaymentType = this.SelectedPaymentTypeId;
                        }

                        if (this.SelectedPaymentTypeId == 6 && this.SelectedBankAccount != null)
                        {
                            updatecontract.PaymentMethodId = this.SelectedBankAccount.Id;
                        }
                        else if (this.SelectedPaymentTypeId == 7 && this.SelectedPrepaidCard != null)
                        {
                            updatecontract.PaymentMethodId = this.SelectedPrepaidCard.Id;
                        }

                        if (updatecontract != null)
                        {
                            await this.InvokeAsync(() => _expenseService.UpdateExpenseHeaderOffice(updatecontract, CancellationToken.None), (ExpenseUpdateRequest res) =>
                            {
                            });
                        }

                        // Because of this return, the line-item loop below runs only for new
                        // headers.
                        return;
                    }

                    // Each item is sent in its own call, in list order. The two request lists
                    // collect what has been sent.
                    if (expenseHeaderItem.Expenses != null && expenseHeaderItem.Expenses.Any())
                    {
                        List<AddExpenseDetailRequest> addExpenseRequestDetailList = new List<AddExpenseDetailRequest>();
                        List<UpdateExpenseDetailRequest> updateExpenseRequestDetailList = new List<UpdateExpenseDetailRequest>();
                        foreach (var item in expenseHeaderItem.Expenses)
                        {
                            if (item.Entity == null)
                            {
                                // The parent is the header returned by the save, or the header's
                                // own entity when the save returned nothing.
                                AddExpenseDetailRequest ExpenseItem = ExpenseItemViewModel.GetAddExpenseDetailRequest(item, result ?? expenseHeaderItem.Entity);
                                addExpenseRequestDetailList.Add(ExpenseItem);

                                // The accounting fields fall back to NA when there is no service
                                // or no accounting id. The same id fills both CompanyAccountingId
                                // and AccountDescription.
                                ExpenseItem.CompanyAccountingId = expenseHeaderItem.Service?.AccountingId ?? "NA";
                                ExpenseItem.AccountDescription = expenseHeaderItem.Service?.AccountingId ?? "NA";
                                ExpenseItem.ChartHeaderId = "NA";
                                ExpenseItem.CompanyAccountingType = 1;

                                ExpenseDetail detail = null;
                                await this.InvokeAsync(() => this._expenseService.SaveExpenseDetailsAsync(ExpenseItem, CancellationToken.None), (ExpenseDetail res) =>
                                {
                                    detail = res;
                                });
                            }
                            else
                            {
                                // Items that already have an entity are sent as an update request
                                // through DeleteExpenseDetailItemAsync.
                                UpdateExpenseDetailRequest ExpenseItem = ExpenseItemViewModel.GetUpdateExpenseDetailRequest(item, item.Entity);
                                updateExpenseRequestDetailList.Add(ExpenseItem);
                                ExpenseDetail detail = null;
                                await this.InvokeAsync(() => _expenseService.DeleteExpenseDetailItemAsync(ExpenseItem, CancellationToken.None), (ExpenseDetail res) =>
                                {
                                    detail = res;
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }
        }

        /// <summary>
        /// Opens an attachment. Images with a FilePath open from the device. Others are downloaded
        /// by Id, written out by the file downloader and opened. A data connection is needed even
        /// for local files. Storage permission (Android) or photos permission (iOS) is requested
        /// when not yet granted, and a failed or empty download is reported through the status
        /// banner flags.
        /// </summary>
        private async Task ViewImage(object obj)
        {
            AddExpenseImageRequest imageRequest = obj as AddExpenseImageRequest;
            Stream resultStream = null;
            try
            {
                AllowNavigation = false;
                Busy = true;
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;

                    return;
                }

                // The permission is requested only when its current status is not Granted.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var storagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    if (storagePermission != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    }
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    var photosPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Photos);
                    if (photosPermission != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Photos);
                    }
                }

                // A non-blank FilePath marks an attachment whose file exists on this device.
                if (imageRequest != null && imageRequest.FilePath.IsNotNullOrWhiteSpace())
                {
                    this.OpenFile(imageRequest.FilePath);
                }
                else
                {
                    // Server attachments need an Id; Id.Value throws when the Id is null.
                    await this.InvokeAsync(() => _expenseService.GetExpenseImageByIdAsync(imageRequest.Id.Value, CancellationToken.None), (Stream res) =>
                    {
                        resultStream = res;
                    });

                    if (resultStream != null)
                    {
                        // The using block disposes the downloaded stream once it has been written
                        // to a file.
                        using (Stream fileToProcess = resultStream)
                        {
                            string filedownloaded = await _downloadService.DownloadFile(fileToProcess, imageRequest.Filename, Path.GetExtension(imageRequest.Filename));
                            // Busy is cleared as soon as the file has been written, before it is
                            // opened.
                            Busy = false;
                            if (!string.IsNullOrWhiteSpace(filedownloaded))
                            {
                                UpdateFailed = false;
                                this.OpenFile(filedownloaded);
                            }
                            else
                            {
                                // An empty download path puts the banner into its failure state
                                // with the DownloadFailure text. A null stream, in the branch
                                // below, uses the DownloadFileUnavailable text instead.
                                StatusVisibility = true;
                                SuccessVisibility = false;
                                UpdateFailed = true;
                                StatusText = SeafarerResources.DownloadFailure;
                            }
                        }
                    }
                    else
                    {
                        StatusVisibility = true;
                        SuccessVisibility = false;
                        UpdateFailed = true;
                        StatusText = SeafarerResources.DownloadFileUnavailable;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }
        }

        /// <summary>
        /// Looks up the MIME type from the file's extension, such as .jpg, and asks the downloader
        /// to display the file with it.
        /// </summary>
        private async void OpenFile(string filedownloaded)
        {
            string mimeType = FileExtensionString.GetMimeTypeForExtension(Path.GetExtension(filedownloaded));
            _downloadService.ShowMediaFile(filedownloaded, mimeType);
        }

        /// <summary>
        /// Removes an attachment after a Yes answer. An unsaved image is only removed from the line
        /// item. A saved image is first marked cancelled on the server with an update request, then
        /// removed locally. Offline, a saved image is left untouched. Errors go to the exception
        /// handler.
        /// </summary>
        private async Task DeleteImage(object obj)
        {
            try
            {
                var response = await _pageDialogService.DisplayAlertAsync(SeafarerResources.Delete, SeafarerResources.DeleteAttachmentConfirmationQusetion, SeafarerResources.Yes, SeafarerResources.No);
                if (response)
                {
                    AddExpenseImageRequest imageRequest = obj as AddExpenseImageRequest;
                    if (imageRequest != null)
                    {
                        if (imageRequest.IsNew)
                        {
                            this.SelectedLineItem.AttachmentDetails.Remove(imageRequest);
                        }
                        else
                        {
                            if (!IsConnectionEnabled)
                            {
                                return;
                            }

                            ExpenseImage expenseImage;
                            // The request carries the image Id, its detail Id, its notes and the
                            // cancelled flag.
                            imageRequest.IsCancelled = true;
                            UpdateExpenseImageRequest updateExpenseDetailRequest = new UpdateExpenseImageRequest()
                            {
                                Id = imageRequest.Id.Value,
                                ExpenseDetailId = imageRequest.ExpenseDetailId,
                                IsCancelled = imageRequest.IsCancelled,
                                Notes = imageRequest.Notes
                            };
                            await this.InvokeAsync(() => _expenseService.UpdateExpenseImageAsync(updateExpenseDetailRequest, CancellationToken.None), (ExpenseImage res) =>
                            {
                                expenseImage = res;
                            });

                            // The local removal happens once the service call returns, whatever it
                            // returned.
                            this.SelectedLineItem.AttachmentDetails.Remove(imageRequest);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }
        }

        /// <summary>
        /// Removes a line item without a confirmation prompt. A new item, or any item of a header
        /// that has not been saved yet, is removed locally. Otherwise, when online, an existing
        /// item is sent as a cancelled update and removed only if the service returns a detail.
        /// ExpenseUpdateUI runs after each removal.
        /// </summary>
        private async Task DeleteExpenseItem(object obj)
        {
            try
            {
                ExpenseItemViewModel expenseItem = obj as ExpenseItemViewModel;
                if (expenseItem != null)
                {
                    if (expenseItem.IsNew || this.ExpenseHeaderItem.IsNew)
                    {
                        this.ExpenseHeaderItem.Expenses.Remove(expenseItem);
                        this.ExpenseHeaderItem.ExpenseUpdateUI();
                    }
                    else
                    {
                        if (!IsConnectionEnabled)
                        {
                            return;
                        }

                        ExpenseDetail detail = null;
                        if (expenseItem.Entity != null)
                        {
                            // The item's date is set from LineItemExpenseDate before mapping, so
                            // the request carries the pop-up date.
                            expenseItem.ExpenseDate = LineItemExpenseDate;
                            UpdateExpenseDetailRequest expenseUpdateItemRequest = ExpenseItemViewModel.GetUpdateExpenseDetailRequest(expenseItem, expenseItem.Entity);
                            expenseUpdateItemRequest.IsCancelled = true;
                            // Uses the same NA fallbacks as when items are created. The header
                            // service is read through the backing field expenseHeaderItem.
                            expenseUpdateItemRequest.CompanyAccountingId = expenseHeaderItem.Service?.AccountingId ?? "NA";
                            expenseUpdateItemRequest.AccountDescription = expenseHeaderItem.Service?.AccountingId ?? "NA";
                            expenseUpdateItemRequest.ChartHeaderId = "NA";
                            expenseUpdateItemRequest.CompanyAccountingType = 1;
                            await this.InvokeAsync(() => this._expenseService.DeleteExpenseDetailItemAsync(expenseUpdateItemRequest, CancellationToken.None), (ExpenseDetail res) =>
                            {
                                detail = res;
                            });
                        }

                        // With no entity, or no detail returned, the item stays in the list.
                        if (detail != null)
                        {
                            this.ExpenseHeaderItem.Expenses.Remove(expenseItem);
                            this.ExpenseHeaderItem.ExpenseUpdateUI();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = string.Empty;
            }
        }

        /// <summary>
        /// Fetches a header by its id. When a record with Id above zero comes back,
        /// ExpenseHeaderItem is replaced with a view model built from it. Otherwise the current
        /// header is kept. The local starts as an empty ExpenseHeader, so its Id is 0 if the
        /// callback never runs.
        /// </summary>
        private async Task GetExpenseByExpenseHeaderId(string headerId)
        {
            ExpenseHeader expense = new ExpenseHeader();

            await this.InvokeAsync(() => _expenseService.GetExpenseByHeaderIdAsync(headerId, CancellationToken.None), (ExpenseHeader res) =>
            {
                expense = res;
            });

            if (expense.Id > 0)
            {
                this.ExpenseHeaderItem = ExpenseHeaderViewModel.GetExpenseHeaderViewModel(expense, null);
                foreach (var expenseDetails in ExpenseHeaderItem.Expenses)
                {
                    // Links each item's Category to the CategoryItems entry that has its
                    // CategoryId, which is why GetCategoryItems must run before this method in
                    // OnNavigatedTo.
                    expenseDetails.Category = this.CategoryItems.Where(y => y.Id == expenseDetails?.CategoryId).FirstOrDefault();
                }
            }
        }
        #endregion

    }
}
