/*
 * Runs a five-step wizard that collects one bank account for the crew member. It moves from
 * beneficiary and bank code, to account and SWIFT details, to bank address, to allotment and
 * attachment, and ends on a summary with save. OnNavigatedTo loads the lookup lists through
 * GetCountries. It then starts at step one, or jumps to step four when navigation parameters carry
 * "BankDetails" or "ByteImage". Each validation method copies picker choices into the shared
 * BankDetails object. mapAddBankRequest later turns that object into the request that
 * SaveBankDetails sends. ValidateIBAN can prefill bank name, branch, town, address, country and
 * postcode from the IBAN service response.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Every step change sets CurrentStep and the Step*Visible flags together, so the panel the
    /// view shows follows the step number from 1 to 5.
    /// </summary>
    public class AddEditBankDetailsPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Supplies every lookup list, the IBAN check, the save call and the IBAN history link
        /// update used below.
        /// </summary>
        private readonly ICrewService _crewService;
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Attachments for step four. OnNavigatedTo rebuilds the list from the "ByteImage"
        /// parameter, and AddAttachment maps it to MediaModel for the upload page.
        /// mapAddBankRequest reads only its first entry.
        /// </summary>
        private ObservableCollection<DocumentUploadList> _attachUploadList = new ObservableCollection<DocumentUploadList>();


        /// <summary>
        /// Toggled by IbanYesCommand through SetIBAN, and reset to false only when the wizard
        /// starts fresh at step one.
        /// </summary>
        public bool IsIbanAvialable { get => _isIbanAvialable; set => SetProperty(ref _isIbanAvialable, value); }
        /// <summary>
        /// Set by ValidateIBAN. While the code type description is "iban", StepOneValidationAsync
        /// refuses to leave step one until this is true.
        /// </summary>
        public bool IsIbanValid { get => _isIbanValid; set => SetProperty(ref _isIbanValid, value); }

        /// <summary>
        /// Shared record that every step writes into. OnNavigatedTo replaces it with a new instance
        /// on each arrival, or with the instance passed in the "BankDetails" parameter.
        /// </summary>
        public BankDetails BankDetails { get => _bankDetails; set => SetProperty(ref _bankDetails, value); }

        public List<NextOfKinDetails> NextOfKinList { get => _NextOfKinList; set => SetProperty(ref _NextOfKinList, value); }

        /// <summary>
        /// Step one copies this entry's NextOfKinId into BankDetails.CrewNOKId. It also copies the
        /// entry's Name into AlloteeName, but only when no name was typed.
        /// </summary>
        public NextOfKinDetails SelectedNextOfKin { get => _selectedNextOfKin; set => SetProperty(ref _selectedNextOfKin, value); }

        /// <summary>
        /// Bank code types offered in step one: the first bank code list without entries whose
        /// description contains "iban", "swift" or "none".
        /// </summary>
        public List<LookupDto> CodeTypeList { get => _codeTypeList; set => SetProperty(ref _codeTypeList, value); }

        public LookupDto SelectedCodeType { get => _selectedCodeType; set => SetProperty(ref _selectedCodeType, value); }

        /// <summary>
        /// Runs from 1 to 5. GoToNextStep and GoToPreviousStep change it by one, and OnNavigatedTo
        /// sets it directly to 1 or 4.
        /// </summary>
        public int CurrentStep { get => _currentStep; set => SetProperty(ref _currentStep, value); }
        public bool StepOneVisible { get => _stepOneVisible; set => SetProperty(ref _stepOneVisible, value); }

        public bool StepTwoVisible { get => _stepTwoVisible; set => SetProperty(ref _stepTwoVisible, value); }

        public bool StepThreeVisible { get => _stepThreeVisible; set => SetProperty(ref _stepThreeVisible, value); }

        public bool StepFourVisible { get => _stepFourVisible; set => SetProperty(ref _stepFourVisible, value); }
        public bool StepFiveVisible { get => _stepFiveVisible; set => SetProperty(ref _stepFiveVisible, value); }


        /// <summary>
        /// True only on step five, after step four has passed validation. Every other transition
        /// clears it.
        /// </summary>
        public bool ShowSave { get => _showSave; set => SetProperty(ref _showSave, value); }

        /// <summary>
        /// Set when leaving step four, from the same nationality and country test that GoToNextStep
        /// computes.
        /// </summary>
        public bool ShowAllotmentSummary { get => _showAllotmentSummary; set => SetProperty(ref _showAllotmentSummary, value); }
        /// <summary>
        /// False while OnNavigatedTo loads lookups and restores state, and true once it has
        /// finished.
        /// </summary>
        public bool Showbank { get => _showbank; set => SetProperty(ref _showbank, value); }

        /// <summary>
        /// Computed once at the end of OnNavigatedTo from the attachment count. Deleting an
        /// attachment does not recompute it.
        /// </summary>
        public bool ShowAttachmentList { get => _showAttachmentList; set => SetProperty(ref _showAttachmentList, value); }


        public List<CountriesResponse> Countries { get => _countries; set => SetProperty(ref _countries, value); }

        /// <summary>
        /// Step three copies its Id and Description into BankDetails. ValidateIBAN can also set it
        /// from the country in the IBAN response.
        /// </summary>
        public CountriesResponse SelectedCountry { get => _selectedCountry; set => SetProperty(ref _selectedCountry, value); }

        /// <summary>
        /// Pickers and BankDetails hold CurrencyText, and mapAddBankRequest looks up the matching
        /// Code to send.
        /// </summary>
        public List<Currency> CurrencyList { get => _currencyList; set => SetProperty(ref _currencyList, value); }

        public List<LookupDto> States { get => _states; set => SetProperty(ref _states, value); }
        /// <summary>
        /// Holds exactly one value, built by GetCountries. It is _priorityDeduction + 1 when that
        /// is positive, otherwise 1. For example, a "prioritydeduction" of 2 gives a list of [3].
        /// </summary>
        public List<int> PriorityList { get => _priority; set => SetProperty(ref _priority, value); }

        public int? SelectedPriorityItem { get => _selectedPriorityItem; set => SetProperty(ref _selectedPriorityItem, value); }

        public LookupDto StateSelecteItem { get => _stateSelecteItem; set => SetProperty(ref _stateSelecteItem, value); }

        /// <summary>
        /// Currency of the account itself. It is required in step two and stored as
        /// BankDetails.AccountCurrency.
        /// </summary>
        public Currency SelectedCurrency { get => _selectedCurrency; set => SetProperty(ref _selectedCurrency, value); }

        /// <summary>
        /// Currency of the fixed allotment. Step three preselects it from the country, and step
        /// four requires it only when FixedAllotment is true.
        /// </summary>
        public Currency SelectedAllotmentCurrency { get => _selectedAllotmentCurrency; set => SetProperty(ref _selectedAllotmentCurrency, value); }
        /// <summary>
        /// Last IBAN validation result, kept even when the status is not valid. AddAttachment
        /// stores it in BankDetails so it survives navigation. SaveBankDetails uses its
        /// IBANRequestHistoryId after a successful save.
        /// </summary>
        public IBANValidateResponse IbanResponse { get => _ibanResponse; set => SetProperty(ref _ibanResponse, value); }

        public bool ShowIbanValidationPopup { get => _showIbanValidationPopup; set => SetProperty(ref _showIbanValidationPopup, value); }

        public string IbanPopupTitle { get => _ibanPopupTitle; set => SetProperty(ref _ibanPopupTitle, value); }

        #region Commands

        /// <summary>
        /// All these commands except DeleteImageCommand are disabled while Busy is true.
        /// ObservesProperty makes Prism re-evaluate CanExecute each time Busy changes.
        /// </summary>
        public DelegateCommand AddAttachmentCommand => _addAttachmentCommand ??= new DelegateCommand(async () => await AddAttachment(), () => !Busy)
            .ObservesProperty(() => Busy);
        public ObservableCollection<DocumentUploadList> AttachmentUploadList { get => _attachUploadList; set => SetProperty(ref _attachUploadList, value); }

        /// <summary>
        /// Each restored attachment gets this command as its DeleteImage, so tapping delete on an
        /// item passes that item back here.
        /// </summary>
        public DelegateCommand<DocumentUploadList> DeleteImageCommand => _deleteImageCommand ??= new DelegateCommand<DocumentUploadList>(DeleteImageAction);

        public DelegateCommand IbanYesCommand => _ibanYesCommand ??= new DelegateCommand(() => SetIBAN(), () => !Busy)
            .ObservesProperty(() => Busy);

        public DelegateCommand CloseIbanValidationPopupCommand => _closeIbanValidationPopupCommand ??= new DelegateCommand(() => CloseIbanPopup(), () => !Busy)
            .ObservesProperty(() => Busy);

        /// <summary>
        /// Validates the current step before moving forward. A failed check leaves the wizard on
        /// the same step.
        /// </summary>
        public DelegateCommand NextStepCommand => _nextStepCommand ??= new DelegateCommand(async () => await GoToNextStep(), () => !Busy)
            .ObservesProperty(() => Busy);

        public DelegateCommand PreviousStepCommand => _previousStepCommand ??= new DelegateCommand(() => GoToPreviousStep(), () => !Busy)
            .ObservesProperty(() => Busy);

        public DelegateCommand ValidateIBANCommand => _validateIBANCommand ??= new DelegateCommand(async () => await ValidateIBAN(), () => !Busy)
            .ObservesProperty(() => Busy);

        /// <summary>
        /// Sends the collected details. The view offers it on step five, where ShowSave is true.
        /// </summary>
        public DelegateCommand AddBankCommand => _addBankCommand ??= new DelegateCommand(async () => await SaveBankDetails(), () => !Busy)
            .ObservesProperty(() => Busy);

        /// <summary>
        /// Dismisses the save status and navigates back after a successful save.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ??= new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy)
            .ObservesProperty(() => Busy);

        public DelegateCommand ShowNoNOKpopupCommand => _showNoNOKpopupCommand ??= new DelegateCommand(async () => await ShowNoNOKpopup(), () => !Busy)
            .ObservesProperty(() => Busy);

        /// <summary>
        /// Flips the flag rather than setting it, so each invocation alternates between true and
        /// false.
        /// </summary>
        public void SetIBAN()
        {
            IsIbanAvialable = !IsIbanAvialable;
        }
        /// <summary>
        /// Only hides the popup. IsIbanValid and the fields filled in by ValidateIBAN stay as they
        /// are.
        /// </summary>
        public void CloseIbanPopup()
        {

            ShowIbanValidationPopup = false;
        }

        /// <summary>
        /// Runs the validation for the current step, and only when it returns true changes the
        /// visibility flags and adds one to CurrentStep. On step five no branch matches, so nothing
        /// happens.
        /// </summary>
        public async Task GoToNextStep()
        {
            bool isphilCrew = false;
            // Crew nationality code stored in the app-wide properties under "NationalityId".
            string Nationality = Application.Current.Properties["NationalityId"] as string;
            // The flag is true only while leaving step three or step four, and only when both the
            // crew nationality in the application properties and the selected bank country are
            // "phl", compared case-insensitively.
            if (Nationality.ToLower() == "phl" && SelectedCountry?.Id.ToLower() == "phl" && (CurrentStep == 3 || CurrentStep == 4))
            {
                isphilCrew = true;
            }
            if (CurrentStep == 1)
            {
                // The validation methods show their own dialog on failure, so this method only
                // returns.
                var res = await StepOneValidationAsync();
                if (!res) { return; }
                StepOneVisible = false;
                StepTwoVisible = true;
                ShowSave = false;
                CurrentStep += 1;
            }
            else if (CurrentStep == 2)
            {
                var res = await StepTwoValidation();
                if (!res) { return; }
                StepTwoVisible = false;
                StepThreeVisible = true;
                ShowSave = false;
                CurrentStep += 1;
            }
            else if (CurrentStep == 3)
            {
                var res = await StepThreeValidation();
                if (!res) { return; }
                // At this point CurrentStep is 3, so isphilCrew can be true. For example,
                // nationality "PHL" with a selected country Id of "phl" gives true, and any other
                // pair gives false.
                BankDetails.ShowAllotments = isphilCrew;
                StepThreeVisible = false;
                StepFourVisible = true;
                ShowSave = false;
                CurrentStep += 1;
            }
            else if (CurrentStep == 4)
            {
                var res = await StepFourValidation();
                if (!res) { return; }
                // StepThreeVisible is cleared again here as well as StepFourVisible.
                StepThreeVisible = false;
                StepFourVisible = false;
                StepFiveVisible = true;
                // Comes from isphilCrew, not from BankDetails.ShowAllotments, which
                // StepFourValidation clears when there is no fixed allotment.
                ShowAllotmentSummary = isphilCrew;
                ShowSave = true;
                CurrentStep += 1;
            }
        }

        /// <summary>
        /// Moves one step back without validation, and entered values stay in BankDetails. On step
        /// one no branch matches, so nothing happens.
        /// </summary>
        public void GoToPreviousStep()
        {
            bool isphilCrew = false;
            string Nationality = Application.Current.Properties["NationalityId"] as string;
            // The flag can only be true when leaving step five, because only that branch uses it.
            if (Nationality.ToLower() == "phl" && SelectedCountry?.Id.ToLower() == "phl" && CurrentStep == 5)
            {
                isphilCrew = true;
            }

            if (CurrentStep == 5)
            {
                StepFiveVisible = false;
                StepFourVisible = true;
                ShowSave = false;
                CurrentStep -= 1;
                // Recomputes ShowAllotments on returning to step four, since StepFourValidation
                // may have set it to false on the way forward.
                BankDetails.ShowAllotments = isphilCrew;
            }
            else if (CurrentStep == 4)
            {
                StepFourVisible = false;
                StepThreeVisible = true;
                ShowSave = false;
                CurrentStep -= 1;
            }
            else if (CurrentStep == 3)
            {
                StepThreeVisible = false;
                StepTwoVisible = true;
                ShowSave = false;
                CurrentStep -= 1;
            }
            else if (CurrentStep == 2)
            {
                StepTwoVisible = false;
                StepOneVisible = true;
                ShowSave = false;
                CurrentStep -= 1;
            }
        }

        /// <summary>
        /// Removes the tapped attachment from the bound list and ignores a null argument.
        /// </summary>
        private async void DeleteImageAction(DocumentUploadList param)
        {
            if (param != null)
            {
                AttachmentUploadList.Remove(param);
                RaisePropertyChanged("AttachmentUploadList");
            }
        }

        /// <summary>
        /// Copies the step-four picker values into BankDetails first, so they travel in the
        /// "BankDetails" parameter. OnNavigatedTo restores them from that parameter on the next
        /// arrival.
        /// </summary>
        private async Task AddAttachment()
        {
            // No navigation happens once the session has ended.
            if (App.IsSessionOut) return;

            BankDetails.DeductionPriority = SelectedPriorityItem;
            BankDetails.Currency = SelectedAllotmentCurrency?.CurrencyText;
            BankDetails.IbanResponse = IbanResponse;

            var param = new NavigationParameters
            {
                { "isFromBankDetails",true },
                { "BankDetails",BankDetails }
            };
            // Existing attachments go to the upload page as MediaModel items under
            // "ImageCollection". When there are none, the key is left out.
            if(AttachmentUploadList != null && AttachmentUploadList.Count>0)
            {
                var imageCollection = AttachmentUploadList
                    .Select(img => new MediaModel { FileName = img.DocumentName, FilePath = img.FilePath, ImageBytes = img.ImageBytes, IsFromScanbot = img.IsFromScanbot, FileSource = img.FileImageSource }).ToList();

                param.Add("ImageCollection", imageCollection);
            }
            await Navigation.NavigateAsync("ExpiringCertsUploadPage", param);
        }
        #endregion


        /// <summary>
        /// Keeps the crew service and dialog service, and passes the rest to the base view model.
        /// </summary>
        public AddEditBankDetailsPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, Prism.Events.IEventAggregator eventAggregator, ICrewService crewService, IPageDialogService pageDialogService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;
        }

        /// <summary>
        /// Order matters. Localized strings load first, then state is reset, then the priority
        /// parameter is read before GetCountries builds PriorityList from it. The lookups are
        /// awaited before any restore, because the restore matches values against Countries,
        /// CurrencyList and PriorityList.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Resource keys for the wizard's texts. The validation dialogs later fetch several of
            // them through GetDynamicStringByKey.
            List<string> keys = new List<string> { "AddBankingDetailsTitle","AccountDetails","StepOneOfFour","Yes","Beneficiary","No","NextOfKinDetailsTitle","SalaryAccount","DoyouhaveIBANQuestionMark","EnterIBANnumber","VALIDATE","VALID","CodeType","SelectCodeType","BankDetails","StepTwoOfFour","AccountNumber","EnterAccountNumber","BankName","EnterBankName","BranchName","EnterBranchName","AccountCurrency","SelectCurrency","SwiftCode","EnterSwiftCode","BankAddress","StepThreeOFFour","Address","AddressLine1","AddressLine2","AddressLine3","Country","EnterCountryName","City","EnterCityOrTown","PostalOrZipCode","EnterPostalOrZipCode","AllotmentDetails","StepFourOfFour","AllotmentType","Fixed","Priority","SelectPriority","Amount","EnterAmount","AddAttachment","AttachBankAccountDocumentMessage","Code","Type","DeductionPriority","Currency","BankBranch","CityTitle","Postcode","Back","Next","Save","SelectBeneficiaryOrNOK","ButtonOk","SelectSalaryAccount","ValidateIBAN","SelectIBANCode","Enter","EnterAccountNo","EnterBankBranch","EnterAddress","SelectCountry"};
            SetSelectedLanguageByKey(keys);

            // Hides the bank form until loading and restoring finish, when it is set back to true.
            Showbank = false;
            IbanResponse = null;
            // Each arrival starts from an empty record, which the "BankDetails" parameter replaces
            // below when present.
            BankDetails = new BankDetails();
            BankDetails.ShowAllotments = false;

            // Stored in _priorityDeduction so GetCountries can offer the next deduction priority.
            if(parameters.ContainsKey("prioritydeduction"))
            {
                _priorityDeduction = parameters.GetValue<int?>("prioritydeduction");
            }

            await GetCountries();


            if (parameters != null)
            {
                // Media items passed back to this page. When present, the wizard reopens at step
                // four with them as its attachment.
                var result = parameters["ByteImage"] as ObservableCollection<MediaModel>;
                if (result != null)
                {
                    CurrentStep = 4;
                    StepOneVisible = false;
                    StepTwoVisible = false;
                    StepThreeVisible = false;
                    StepFourVisible = true;
                    StepFiveVisible = false;

                    ObservableCollection<DocumentUploadList> doclist = new ObservableCollection<DocumentUploadList>();
                    DocumentUploadList doc = null;
                    // Only the last media item is kept, and it replaces any earlier attachment
                    // list.
                    var file = result.LastOrDefault();
                    if (file != null)
                    {
                        doc = new DocumentUploadList();
                        doc.DocumentName = file.FileName;
                        doc.FilePath = file.FilePath;
                        doc.ImageBytes = file.ImageBytes;
                        doc.DeleteImage = DeleteImageCommand;
                        // The factory creates a new MemoryStream over the same byte array each
                        // time the image source is read.
                        doc.DocImageSource = ImageSource.FromStream(() => new MemoryStream(file.ImageBytes));
                        doc.FileImageSource = file.FileSource;
                        doc.IsFromScanbot = file.IsFromScanbot;
                        doclist.Add(doc);
                    }
                    AttachmentUploadList = doclist;
                }
                // Restores a record passed back from navigation and reselects the pickers by
                // value. A currency or country with no match becomes null. PriorityList holds
                // ints, so when nothing matches, FirstOrDefault yields 0 for the priority rather
                // than null.
                if (parameters.ContainsKey("BankDetails"))
                {
                    BankDetails = parameters["BankDetails"] as BankDetails;
                    SelectedCountry = Countries.Where(x => x.Id == BankDetails.CountryId).FirstOrDefault();
                    SelectedCurrency = CurrencyList.Where(x => x.CurrencyText == BankDetails.AccountCurrency).FirstOrDefault();
                    SelectedAllotmentCurrency = CurrencyList.Where(x => x.CurrencyText == BankDetails.Currency).FirstOrDefault();
                    SelectedPriorityItem = PriorityList.Where(x => x == BankDetails.DeductionPriority).FirstOrDefault();
                    // Brings back the IBAN result that AddAttachment stored, so SaveBankDetails
                    // can still link the IBAN history record.
                    IbanResponse = BankDetails.IbanResponse;
                    CurrentStep = 4;
                    StepOneVisible = false;
                    StepTwoVisible = false;
                    StepThreeVisible = false;
                    StepFourVisible = true;
                    StepFiveVisible = false;
                }
                else
                {
                    // Fresh entry: the IBAN toggle is cleared and only step one is shown.
                    IsIbanAvialable = false;
                    CurrentStep = 1;
                    StepOneVisible = true;
                    StepTwoVisible = false;
                    StepThreeVisible = false;
                    StepFourVisible = false;
                    StepFiveVisible = false;
                    ShowSave = false;
                }

                if (parameters.ContainsKey("BankDetails"))
                {
                    BankDetails = parameters["BankDetails"] as BankDetails;
                    SelectedCountry = Countries.Where(x => x.Id == BankDetails.CountryId).FirstOrDefault();
                    SelectedCurrency = CurrencyList.Where(x => x.CurrencyText == BankDetails.AccountCurrency).FirstOrDefault();
                    SelectedAllotmentCurrency = CurrencyList.Where(x => x.CurrencyText == BankDetails.Currency).FirstOrDefault();
                    SelectedPriorityItem = PriorityList.Where(x => x == BankDetails.DeductionPriority).FirstOrDefault();
                }
            }
            Showbank = true;
            // True only when at least one attachment exists after restoring.
            ShowAttachmentList = AttachmentUploadList != null && AttachmentUploadList.Count > 0 ? true : false;
        }


        /// <summary>
        /// Tells the user that there is no next of kin, using a fixed English message, and marks
        /// the popup as shown while it is open.
        /// </summary>
        public async Task ShowNoNOKpopup()
        {
            IsPopUpDisplayed = true;
            await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "You don't have Next of Kin at present", "OK");
            IsPopUpDisplayed = false;

        }
        /// <summary>
        /// Loads the lookups one after another: countries, currencies, states of the first country,
        /// next of kin, two bank code lists, then the priority list. Each callback assigns a local
        /// that is then published. A callback that does not run leaves its local at its initial
        /// value, which is null or an empty list.
        /// </summary>
        private async Task GetCountries()
        {
            try
            {

                var networkStatus = IsDataConnectionEnabled();

                // Without a data connection the user is alerted and no list is loaded.
                if (!networkStatus)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                List<CountriesResponse> _countrieList = null;
                await InvokeAsync(() => _crewService.GetCountries(GetCurrentCancellationToken()),
                    (res) =>
                    {
                        _countrieList = res;
                    }, resetBusyIndicator: true);
                Countries = _countrieList;
                List<Currency> currencies = new List<Currency>();
                await InvokeAsync(() => _crewService.GetCurrency(GetCurrentCancellationToken()),
                     (result) =>
                     {
                         currencies = result;
                     }, resetBusyIndicator: true);
                CurrencyList = currencies;
                List<LookupDto> stateList = null;
                // States are requested for the first country in the order the service returned.
                await InvokeAsync(() => _crewService.GetStates(Countries.FirstOrDefault().Id, GetCurrentCancellationToken()),
                    (res =>
                    {
                        stateList = res;
                    }), resetBusyIndicator: true);
                States = stateList;

                await InvokeAsync(() => _crewService.GetNextOfKinList(GetCurrentCancellationToken()),
                    (result => NextOfKinList = result), resetBusyIndicator: true);

                List<LookupDto> codeList1 = null;
                List<LookupDto> codeList2 = null;
                List<LookupDto> filteredCodeList = new List<LookupDto>();

                // The first code list supplies the code-type picker and the IBAN identifier. The
                // second list supplies only the SWIFT identifier.
                await InvokeAsync(() => _crewService.GetBankCodeTypeOne(GetCurrentCancellationToken()),
                    (result) =>
                    {
                        codeList1 = result;
                    }, resetBusyIndicator: true);

                await InvokeAsync(() => _crewService.GetBankCodeTypeTwo(GetCurrentCancellationToken()),
                    (result) =>
                    {
                        codeList2 = result;
                    }, resetBusyIndicator: true);

                if (codeList1 != null && codeList1.Count > 0)
                {
                    // Filtering uses the lower-cased description, so an entry described as "IBAN
                    // Number" or "Swift/BIC" is dropped, and so is any entry containing "none".
                    filteredCodeList.AddRange(codeList1.Where(x => !x.Description.ToLower().Contains("iban") && !x.Description.ToLower().Contains("swift") && !x.Description.ToLower().Contains("none")).ToList());

                    // The identifier of the IBAN entry is BankCodeType1 of an IBAN account. It stays
                    // 0 when no entry matches. A non-numeric identifier makes Convert.ToInt32
                    // throw, which the catch below reports.
                    var id = codeList1.Where(x => x.Description.ToLower().Contains("iban")).FirstOrDefault()?.Identifier;
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        _bankType1 = Convert.ToInt32(id);
                    }
                }

                if (codeList2 != null && codeList2.Count > 0)
                {
                    // The identifier of the entry whose description contains "swift" becomes
                    // _bankType2, which every saved request sends as BankCodeType2. It stays 0
                    // when no entry matches.
                    var id = codeList2?.Where(x => x.Description.ToLower().Contains("swift")).FirstOrDefault()?.Identifier;
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        _bankType2 = Convert.ToInt32(id);
                    }

                }

                CodeTypeList = filteredCodeList;
                List<int> priorityList = new List<int>();
                // A missing or non-positive deduction falls back to priority 1. For example, a
                // deduction of 0 gives [1], and a deduction of 4 gives [5].
                if (_priorityDeduction != null && _priorityDeduction > 0)
                {
                    priorityList.Add(_priorityDeduction.Value + 1);
                }
                else
                {
                    priorityList.Add(1);
                }
                PriorityList = priorityList;


            }
            catch (Exception ex)
            {
                // Any failure while loading goes to the exception service with this class name.
                // Lists assigned before the failure keep their values.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }
        /// <summary>
        /// True when any character is a digit, not only when all of them are. For example, "Ann2"
        /// gives true, "Ann" gives false, and null gives false.
        /// </summary>
        private bool IsNumeric(string value) => value != null && value.Any(char.IsDigit);

        #region StepWiseValidation

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows a dialog and returns false.
        /// Along the way the method writes AlloteeName, CrewNOKId and BankCodeType1Description into
        /// BankDetails, so a failed run may already have changed them.
        /// </summary>
        public async Task<bool> StepOneValidationAsync()
        {
            // Fails only when there is neither a typed allotee name nor a selected next of kin.
            if (string.IsNullOrWhiteSpace(BankDetails.AlloteeName) && SelectedNextOfKin == null && string.IsNullOrWhiteSpace(SelectedNextOfKin?.Name))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("SelectBeneficiaryOrNOK"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            // Runs before the next-of-kin name is copied in below, so on this pass only a typed
            // name is checked for digits.
            if (IsNumeric(BankDetails.AlloteeName))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.BankDetails, "Number not allowed in name", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // A typed name takes precedence, and the next-of-kin name fills the field only when it
            // is blank.
            if (SelectedNextOfKin != null && !string.IsNullOrWhiteSpace(SelectedNextOfKin.Name) && string.IsNullOrWhiteSpace(BankDetails.AlloteeName))
            {
                BankDetails.AlloteeName = SelectedNextOfKin.Name;
            }
            // Overwritten on every pass, so it becomes null when no next of kin is selected, even
            // if one was set earlier.
            BankDetails.CrewNOKId = SelectedNextOfKin?.NextOfKinId;

            // Null means the salary-account question was not answered. mapAddBankRequest reads
            // .Value on this field after this check has passed.
            if (BankDetails.IsSalaryAccount == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("SelectSalaryAccount"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }
            // The description is lower-cased and compared exactly with "iban", so an IBAN code
            // type cannot pass until ValidateIBAN has reported it valid.
            if ("iban".Equals(BankDetails.BankCodeType1Description?.ToLower()) && !IsIbanValid)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("ValidateIBAN"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            // Blocks only when both are missing: no code value typed and no code type chosen.
            if (BankDetails.BankCodeType1Value == null && SelectedCodeType == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("SelectCodeType"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            // A description already set is kept, and the picker fills it only when it is blank.
            if (string.IsNullOrWhiteSpace(BankDetails.BankCodeType1Description) && SelectedCodeType != null)
            {
                BankDetails.BankCodeType1Description = SelectedCodeType.Description;
            }

            if (string.IsNullOrWhiteSpace(BankDetails.BankCodeType1Description))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("SelectIBANCode"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            if (BankDetails.BankCodeType1Description != null && string.IsNullOrWhiteSpace(BankDetails.BankCodeType1Value))
            {
                IsPopUpDisplayed = true;
                // The prompt is built from three parts. For a description "BSB" it reads as the
                // "Enter" text, then "BSB", then the "Code" text.
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("Enter") + BankDetails.BankCodeType1Description + GetDynamicStringByKey("Code"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            return true;

        }

        /// <summary>
        /// Requires account number, bank name, branch, currency and a SWIFT code in that order, and
        /// stops at the first failure with a dialog.
        /// </summary>
        public async Task<bool> StepTwoValidation()
        {
            if (string.IsNullOrWhiteSpace(BankDetails.AccountNo))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("EnterAccountNo"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            if (string.IsNullOrWhiteSpace(BankDetails.BankName))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("EnterBankName"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            if (string.IsNullOrWhiteSpace(BankDetails.BankBranch))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("EnterBankBranch"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            if (SelectedCurrency == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("SelectCurrency"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }
            // Stored as CurrencyText. mapAddBankRequest converts it back to the currency Code.
            BankDetails.AccountCurrency = SelectedCurrency.CurrencyText;
            // The second code is always labelled SWIFT, whatever was stored before.
            BankDetails.BankCodeType2Description = "SWIFT";

            if (string.IsNullOrWhiteSpace(BankDetails.BankCodeType2Value))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("EnterSwiftCode"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            // Values shorter than 8 characters get the length message. Longer values that do not
            // fit the pattern fail the check below.
            if (!string.IsNullOrWhiteSpace(BankDetails.BankCodeType2Value) && BankDetails.BankCodeType2Value.Length < 8)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.BankDetails, "Swift Code must be between 8 and 11 letter or digits Swift Code format is incorrect. Please ensure it comprises of a 4 letter BankCode, 2 letter Country Code, 2 alphanumeric character location code and a 3 digit optional Branch code or 'XXX' for the head branch.", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // The pattern takes six characters from the A-z range, then two alphanumerics, then an
            // optional three more, so it accepts exactly 8 or 11 characters. For example,
            // "ABCDEFGH" and "ABCDEFGH123" match, and "ABCDEFGH12" does not.
            if (!Regex.IsMatch(BankDetails.BankCodeType2Value, "^[A-z]{6}[A-z0-9]{2}([A-z0-9]{3})?$"))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.BankDetails, "Swift Code format is incorrect.Please ensure it comprises of a 4 letter BankCode, 2 letter Country Code, 2 alphanumeric character location code and a 3 digit optional Branch code or 'XXX' for the head branch.", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires address line one, a country, a town and a postcode in that order, and stops at
        /// the first failure with a dialog.
        /// </summary>
        public async Task<bool> StepThreeValidation()
        {
            if (string.IsNullOrWhiteSpace(BankDetails.BankAddressLine1))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("EnterAddress"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            if (SelectedCountry == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("SelectCountry"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }
            // The country is stored before the town and postcode checks, so it is kept even when
            // those checks fail.
            BankDetails.CountryDescription = SelectedCountry.Description;
            BankDetails.CountryId = SelectedCountry?.Id;

            // Preselects the allotment currency whose description contains the country
            // description, ignoring case, and takes the first match or null. For example, a
            // country "Japan" matches a currency described as "Japan Yen". This replaces any
            // earlier choice on every pass through step three.
            SelectedAllotmentCurrency = CurrencyList.Where(x => x.Description.ToLower().Contains(SelectedCountry.Description.ToLower())).FirstOrDefault();

            if (string.IsNullOrWhiteSpace(BankDetails.BankTown))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("EnterCityOrTown"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            if (string.IsNullOrWhiteSpace(BankDetails.BankPostCode))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("EnterPostalOrZipCode"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }
            return true;
        }


        /// <summary>
        /// With a fixed allotment the method requires priority, currency and amount. Without one it
        /// stores false for the flags. An attachment is required in both cases.
        /// </summary>
        public async Task<bool> StepFourValidation()
        {
            if (BankDetails.FixedAllotment.HasValue && BankDetails.FixedAllotment.Value)
            {
                // A null or negative priority is rejected, and 0 passes.
                if (SelectedPriorityItem == null || SelectedPriorityItem < 0)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("SelectPriority"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return false;
                }
                BankDetails.DeductionPriority = SelectedPriorityItem;


                if (SelectedAllotmentCurrency == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("SelectCurrency"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return false;
                }
                BankDetails.Currency = SelectedAllotmentCurrency.CurrencyText;

                // A null or negative amount is rejected, and zero is accepted.
                if (BankDetails.Amount == null || BankDetails.Amount < 0)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("EnterAmount"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return false;
                }
            }
            else
            {
                // A null FixedAllotment is stored as an explicit false, and the allotment fields
                // are hidden.
                BankDetails.FixedAllotment = false;
                BankDetails.ShowAllotments = false;
            }


            if (AttachmentUploadList == null || AttachmentUploadList.Count < 1)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("BankDetails"), GetDynamicStringByKey("AddAttachment"), GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }


            return true;
        }


        #endregion


        /// <summary>
        /// Sends the typed code value to the IBAN service and keeps the result. On a valid status
        /// it fills the bank fields and shows the result popup. Any exception goes to the exception
        /// service.
        /// </summary>
        private async Task ValidateIBAN()
        {
            try
            {

                var networkStatus = IsDataConnectionEnabled();

                if (!networkStatus)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                // Returns early only when both the code value and the chosen code type are
                // missing.
                if (BankDetails.BankCodeType1Value == null && SelectedCodeType == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.BankDetails, "Enter IBAN", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                IBANValidateResponse ibanResponse = new IBANValidateResponse();
                IBANNoValidateRequest iban = new IBANNoValidateRequest();
                // Fixed source markers for the request. RequestSourceMatchedId stays "NA" until
                // SaveBankDetails links the history record to the saved record's Id through
                // UpdateIBANSourceMatchKeyId.
                iban.RequestSource = "Seafarer";
                iban.RequestSourceMatchedId = "NA";
                iban.IBANNo = BankDetails.BankCodeType1Value;
                iban.RequestSourceTable = "CRWAllotments2";
                await InvokeAsync(() => _crewService.ValidateIBANNumber(iban, GetCurrentCancellationToken()),
                  (result) =>
                  {
                      ibanResponse = result;
                  }, resetBusyIndicator: true);
                // Stored whatever the status, so an invalid result is also carried through
                // AddAttachment.
                IbanResponse = ibanResponse;

                // The status is compared after lower-casing, so "VALID" and "Valid" both count.
                if (IbanResponse != null && "valid".Equals(IbanResponse.IBANValidationStatus.ToLower()))
                {
                    IbanPopupTitle = BankDetails.BankCodeType1Value + " IBAN is VALID";
                    IsIbanValid = true;
                    ShowIbanValidationPopup = true;
                    BankDetails.BankName = IbanResponse.BankName;
                    BankDetails.BankBranch = IbanResponse.Branch;
                    BankDetails.BankTown = IbanResponse.City;
                    BankDetails.BankAddressLine1 = IbanResponse.Address;
                    BankDetails.CountryDescription = IbanResponse.Country;
                    // Picks the first country whose description is contained in the response's
                    // country text, ignoring case. For example, the text "Germany" selects a list
                    // entry described as "Germany". BankDetails.CountryId becomes null when
                    // nothing matches.
                    SelectedCountry = Countries.Where(x => IbanResponse.Country.ToLower().Contains(x.Description.ToLower())).FirstOrDefault();
                    BankDetails.CountryId = SelectedCountry?.Id;
                    BankDetails.BankPostCode = IbanResponse.Zip;
                    // The details are changed in place, so the bound entries are told to read them again.
                    RaisePropertyChanged(nameof(BankDetails));
                }
                else
                {
                    // An invalid result changes no bank field filled in by an earlier valid check,
                    // and the false flag keeps step one blocked.
                    IbanPopupTitle = BankDetails.BankCodeType1Value + " IBAN is INVALID";
                    IsIbanValid = false;
                    ShowIbanValidationPopup = true;
                }

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Builds the request, saves it, and after a successful save links the IBAN history record
        /// when there is one. It then shows a success or failure status. Any exception, including
        /// one raised while mapping, goes to the exception service.
        /// </summary>
        public async Task SaveBankDetails()
        {
            try
            {

                var networkStatus = IsDataConnectionEnabled();

                if (!networkStatus)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                bool res = false;
                var addBankRequest = mapAddBankRequest();
                AddBankResponse addBankResponse = new AddBankResponse();

                await InvokeAsync(() => _crewService.SaveBankDetails(addBankRequest, GetCurrentCancellationToken()),
                    (result) =>
                    {
                        addBankResponse = result;
                    }, resetBusyIndicator: true);

                if (addBankResponse != null && addBankResponse.Success)
                {
                    bool reponse = false;
                    // Linking happens only when IBAN validation returned a history id. The status
                    // shown below depends only on the save result.
                    if (IbanResponse != null && IbanResponse.IBANRequestHistoryId != null)
                    {
                        var tableUpdateRequest = new IbanSourceTableUpdateRequest();
                        tableUpdateRequest.IbanRequestHistoryId = IbanResponse.IBANRequestHistoryId;
                        tableUpdateRequest.RequestSourceMatchedId = addBankResponse.Results.Id;
                        await InvokeAsync(() => _crewService.UpdateIBANSourceMatchKeyId(tableUpdateRequest, GetCurrentCancellationToken()),
                    (result) =>
                    {
                        reponse = result;
                    }, resetBusyIndicator: true);
                    }

                    // CloseStatusCommandAction reads SuccessVisibility to decide whether to leave
                    // the page.
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = SeafarerResources.BankDetailsSavedSuccessfully;
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = SeafarerResources.FailedToSaveBankDetails;
                }
                // Cleared after the status is set, so the commands guarded by Busy become
                // available again.
                Busy = false;

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Converts the display values in BankDetails into the codes and identifiers the save
        /// service expects, and adds the first attachment as Base64 data.
        /// </summary>
        public AddBankRequest mapAddBankRequest()
        {
            AddBankRequest addBankRequest = new AddBankRequest();
            addBankRequest.AlloteeName = BankDetails.AlloteeName;
            addBankRequest.AccountNo = BankDetails.AccountNo;
            // Finds the Code of the currency whose CurrencyText matches the stored account
            // currency, ignoring case.
            addBankRequest.AccountCurrency = CurrencyList.Where(x => x.CurrencyText.ToLower().Equals(BankDetails.AccountCurrency.ToLower())).FirstOrDefault().Code;
            // Reads .Value without a null check, because step one refuses to continue while this
            // field is null.
            addBankRequest.IsSalaryAccount = BankDetails.IsSalaryAccount.Value;
            addBankRequest.CrewNOKId = BankDetails.CrewNOKId;
            // IBAN uses _bankType1 from the first lookup list. Other types use the identifier of
            // the CodeTypeList entry with exactly the same description. Convert.ToInt32 turns a
            // null identifier into 0, so no match sends 0.
            addBankRequest.BankCodeType1 = "iban".Equals(BankDetails.BankCodeType1Description?.ToLower()) ? _bankType1 : Convert.ToInt32(CodeTypeList.FirstOrDefault(x => x.Description == BankDetails.BankCodeType1Description)?.Identifier);
            addBankRequest.BankCodeType1Value = BankDetails.BankCodeType1Value;
            // Holds the SWIFT identifier found by GetCountries, and stays 0 when none was found.
            addBankRequest.BankCodeType2 = _bankType2;
            addBankRequest.BankCodeType2Value = BankDetails.BankCodeType2Value;
            addBankRequest.BankName = BankDetails.BankName;
            addBankRequest.BankBranch = BankDetails.BankBranch;
            addBankRequest.BankAddressLine1 = BankDetails.BankAddressLine1;
            addBankRequest.BankAddressLine2 = BankDetails.BankAddressLine2;
            addBankRequest.BankAddressLine3 = BankDetails.BankAddressLine3;
            addBankRequest.CountryId = BankDetails.CountryId;
            addBankRequest.BankTown = BankDetails.BankTown;
            addBankRequest.BankPostCode = BankDetails.BankPostCode;
            // Missing flags are sent as false, and a missing priority is sent as 0.
            addBankRequest.AvailableForAllotment = BankDetails.AvailableForAllotment.HasValue ? BankDetails.AvailableForAllotment.Value : false;
            addBankRequest.FixedAllotment = BankDetails.FixedAllotment.HasValue ? BankDetails.FixedAllotment.Value : false;
            addBankRequest.DeductionPriority = BankDetails.DeductionPriority.HasValue ? BankDetails.DeductionPriority.Value : 0;

            // The allotment currency Code is sent only when an allotment currency was chosen.
            if (BankDetails.Currency != null)
            {
                addBankRequest.Currency = CurrencyList.Where(x => x.CurrencyText.ToLower().Equals(BankDetails.Currency?.ToLower())).FirstOrDefault().Code;
            }
            addBankRequest.Amount = BankDetails.Amount;
            // Local device time, not UTC.
            addBankRequest.UpdatedOn = DateTime.Now;
            // Only the first attachment is sent. FileSize is its byte count, and FileType is the
            // extension with its dot, such as ".pdf".
            addBankRequest.FileName = AttachmentUploadList.FirstOrDefault().DocumentName;
            addBankRequest.FileSize = AttachmentUploadList.FirstOrDefault().ImageBytes.Count();
            addBankRequest.Base64Attachment = Convert.ToBase64String(AttachmentUploadList.FirstOrDefault().ImageBytes);
            addBankRequest.FileType = Path.GetExtension(AttachmentUploadList.FirstOrDefault().DocumentName);
            return addBankRequest;
        }

        /// <summary>
        /// After a successful save it navigates back. After a failure it only hides the status so
        /// the user can try again. Busy is true meanwhile, which disables the guarded commands.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                if (SuccessVisibility)
                {

                    await Navigation.GoBackAsync();

                }
                StatusVisibility = false;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }
        /// <summary>
        /// Backing fields for the bindable properties above, written through SetProperty so that
        /// each change raises a notification.
        /// </summary>
        bool _isIbanValid;
        bool _isIbanAvialable;
        BankDetails _bankDetails;
        List<NextOfKinDetails> _NextOfKinList;
        NextOfKinDetails _selectedNextOfKin;
        List<LookupDto> _codeTypeList;
        LookupDto _selectedCodeType;
        int _currentStep;
        bool _stepOneVisible;
        bool _stepTwoVisible;
        bool _stepThreeVisible;
        bool _stepFourVisible;
        bool _stepFiveVisible;
        bool _showSave;
        bool _showAllotmentSummary;
        bool _showbank;
        bool _showAttachmentList;
        List<CountriesResponse> _countries;
        CountriesResponse _selectedCountry;
        List<Currency> _currencyList;
        List<LookupDto> _states;
        List<int> _priority;
        int? _selectedPriorityItem;
        LookupDto _stateSelecteItem;
        Currency _selectedCurrency;
        Currency _selectedAllotmentCurrency;
        IBANValidateResponse _ibanResponse;
        bool _showIbanValidationPopup;
        string _ibanPopupTitle;

        #region private fields

        /// <summary>
        /// Value of the "prioritydeduction" navigation parameter, read before GetCountries builds
        /// PriorityList from it.
        /// </summary>
        public int? _priorityDeduction;
        /// <summary>
        /// Identifier of the IBAN code type from the first lookup list. It stays 0 when no entry
        /// matched.
        /// </summary>
        public int _bankType1;
        /// <summary>
        /// Identifier of the SWIFT code type from the second lookup list, sent as BankCodeType2 on
        /// every save.
        /// </summary>
        public int _bankType2;
        /// <summary>
        /// Command caches filled on first access by the null-coalescing assignments above, so each
        /// command is created once per view model.
        /// </summary>
        DelegateCommand _addAttachmentCommand;
        DelegateCommand<DocumentUploadList> _deleteImageCommand;
        DelegateCommand _ibanYesCommand;
        DelegateCommand _closeIbanValidationPopupCommand;
        DelegateCommand _nextStepCommand;
        DelegateCommand _previousStepCommand;
        DelegateCommand _validateIBANCommand;
        DelegateCommand _addBankCommand;
        DelegateCommand _closeStatusCommand;
        DelegateCommand _showNoNOKpopupCommand;
        #endregion

    }
}
