/*
 * Shows a seafarer's social security and tax details and saves either one separately. After
 * navigation, GetDetails loads the crew profile and the country list. It preselects each country
 * from the profile's origin, or else from the stored nationality, and builds the two form models.
 * Each save command first validates its own pair of fields, then posts the social security model
 * or a tax dictionary. It reports the outcome through the status properties StatusVisibility,
 * SuccessVisibility, UpdateFailed and StatusText. CloseStatusCommand hides that status and
 * navigates back; it is disabled while Busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class SecurityAndTaxUpdatePageViewModel : SeafarerBaseViewModel
    {
        #region private property
        private readonly ICrewService _crewService;

        private readonly Prism.Services.IPageDialogService _pageDialogService;
        #endregion private property
        #region Binding property
        private UpdateSocialSecurityCode _socialSecurity;

        private List<CountriesResponse> _countries;

        private CountriesResponse _selectedSecurityCountries;

        private CountriesResponse _selectedTaxCountries;

        private bool _showTaxLabel;

        private bool _showSecurityLabel;

        private UpdateTaxCodeRequest _taxCode;

        private bool _enableButton;

        private CrewMemberDetails _crewDetails;

        #endregion Binding property

        #region Commands
        private DelegateCommand _updateSocialCommand;
        /// <summary>
        /// Both save commands share UpdateSecurityAndTax: true selects the social security path and
        /// false selects the tax path, so each save sends only its own section.
        /// </summary>
        public DelegateCommand UpdateSocialCommand => _updateSocialCommand ?? (_updateSocialCommand = new DelegateCommand(async () => await UpdateSecurityAndTax(true)));
        private DelegateCommand _updateTaxCommand;
        public DelegateCommand UpdateTaxCommand => _updateTaxCommand ?? (_updateTaxCommand = new DelegateCommand((async () => await UpdateSecurityAndTax(false))));

        private DelegateCommand _closeStatusCommand;
        /// <summary>
        /// ObservesProperty re-queries CanExecute whenever Busy changes, so the close button is
        /// disabled while a save is in progress.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));

        #endregion Commands

        #region Binding properties

        /// <summary>
        /// Exposes the injected service; the methods below use it and _crewService interchangeably.
        /// </summary>
        public ICrewService CrewService
        {
            get { return _crewService; }
        }

        public UpdateSocialSecurityCode SocialSecurity
        {
            get { return _socialSecurity; }
            set { SetProperty(ref _socialSecurity, value); }
        }

        public List<CountriesResponse> Countries
        {
            get { return _countries; }
            set { SetProperty(ref _countries, value); }
        }

        public CountriesResponse SelectedSecurityCountries
        {
            get { return _selectedSecurityCountries; }
            set { SetProperty(ref _selectedSecurityCountries, value); }
        }

        public CountriesResponse SelectedTaxCountries
        {
            get { return _selectedTaxCountries; }
            set { SetProperty(ref _selectedTaxCountries, value); }
        }

        public bool ShowTaxLabel
        {
            get { return _showTaxLabel; }
            set { SetProperty(ref _showTaxLabel, value); }
        }

        public bool ShowSecurityLabel
        {
            get { return _showSecurityLabel; }
            set { SetProperty(ref _showSecurityLabel, value); }
        }

        public UpdateTaxCodeRequest TaxCode
        {
            get { return _taxCode; }
            set { SetProperty(ref _taxCode, value); }
        }

        public bool EnableButton
        {
            get { return _enableButton; }
            set { SetProperty(ref _enableButton, value); }
        }

        public CrewMemberDetails CrewDetails
        {
            get { return _crewDetails; }
            set { SetProperty(ref _crewDetails, value); }
        }
        #endregion Binding properties

        #region Ctor

        public SecurityAndTaxUpdatePageViewModel(IExceptionService exService,
                                               ISecurityService securityService,
                                               INavigationService navigationService,
                                               IEventAggregator eventAggregator
                                               , ICrewService crewService,
                                               IPageDialogService pageDialogService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;

        }

        #endregion Ctor
        #region Navigation
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Includes the keys that GetDynamicStringByKey reads later for validation alerts and
            // the success or retry status text.
            var keys = new List<string> { "SocialSecurityTaxDetails", "SocialSecurityDetails", "SocialSecurityOriginCountry",
                "EnterYourCountryName","SocialSecurityNumber", "EnterSocialSecurityCode","Save"
            ,"TaxDetails","TaxOriginCountry","EnterYourCountryName","TaxNumber","EnterTaxcode",
             "SuccessfullyUpdated", "TryAgain", "PleaseAddSocialSecurityCountry","AddSocialSecurityCode",
        "AddTaxCountry","AddTaxCode"};
            SetSelectedLanguageByKey(keys);
            // Both labels are cleared before loading; GetDetails sets both to true once a profile
            // is received.
            ShowSecurityLabel = false;
            ShowTaxLabel = false;
            await GetDetails();

        }
        #endregion Navigation

        #region Command functions

        private async Task GetDetails()
        {
            try
            {
                // When offline, an alert is shown and the method returns before any fetch, leaving
                // Countries and both form models unchanged.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                List<CountriesResponse> countrieList = null;
                // The profile is fetched before the countries; the countries go to a local first
                // and are published to Countries with a single assignment.
                await InvokeAsync(() => CrewService.GetSeafarerProfileDetail(GetCurrentCancellationToken()),
                                   profileResult => CrewDetails = profileResult);
                await InvokeAsync(() => _crewService.GetCountries(GetCurrentCancellationToken()),
                         (List<CountriesResponse> res) => { countrieList = res; });

                Countries = countrieList;
                if (CrewDetails != null)
                {
                    // Application.Current.Properties is a dictionary, so a missing "NationalityId"
                    // key makes this indexer throw, which the catch below reports.
                    string Nationality = Xamarin.Forms.Application.Current.Properties["NationalityId"] as string;
                    // Matching lowercases both sides. For example, a profile origin of "ABC"
                    // matches a country whose Id is "abc". A null profile origin never matches,
                    // which leaves the selection null so the nationality fallback applies.
                    SelectedSecurityCountries = Countries.Where(x => x.Id.ToLower().Equals((CrewDetails.CrewSocialSecOrigin?.ToLower()))).FirstOrDefault();
                    SelectedTaxCountries = Countries.Where(x => x.Id.ToLower().Equals((CrewDetails.CrewTaxOrigin?.ToLower()))).FirstOrDefault();
                    // The label is shown on both branches; only the source of the selected country
                    // differs.
                    if (SelectedTaxCountries != null)
                    {
                        ShowTaxLabel = true;
                    }
                    else
                    {
                        // Fallback to the nationality stored in application properties; this
                        // selection can still be null if nothing matches.
                        SelectedTaxCountries = Countries.Where(x => x.Id.ToLower().Equals(Nationality?.ToLower())).FirstOrDefault();
                        ShowTaxLabel = true;
                    }
                    if (SelectedSecurityCountries != null)
                    {
                        ShowSecurityLabel = true;
                    }
                    else
                    {
                        SelectedSecurityCountries = Countries.Where(x => x.Id.ToLower().Equals(Nationality?.ToLower())).FirstOrDefault();
                        ShowSecurityLabel = true;
                    }

                    // The form models start with the country's name, as its picker shows it. Before
                    // sending, UpdateSecurityAndTax overwrites the social security origin with the
                    // country Id, while the tax request reads its Id straight from the selection.
                    SocialSecurity = new UpdateSocialSecurityCode()
                    {
                        SocialSecurityOrigin = SelectedSecurityCountries.Description,
                        SocialSecurityCode = CrewDetails.CrewSocialSecNo
                    };
                    // If neither the origin nor the nationality matched a country, reading
                    // Description on the null selection throws, and the catch reports the error.
                    TaxCode = new UpdateTaxCodeRequest()
                    {
                        TaxOrigin = SelectedTaxCountries.Description,
                        TaxCode = CrewDetails.CrewTaxNo
                    };
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: false);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// The order is: validate the chosen section, check connectivity, call the service, and set
        /// the status properties. Busy is cleared on both the normal and the exception path.
        /// </summary>
        private async Task UpdateSecurityAndTax(bool isSocialNo)
        {
            // Validation alerts are shown before connectivity is checked, so an empty field is
            // reported even when offline.
            var res = await EnableUpdateButton(isSocialNo);
            if (!res)
            {
                return;
            }
            else
            {
                try
                {
                    if (!IsDataConnectionEnabled())
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                        IsPopUpDisplayed = false;
                        return;
                    }

                    Busy = true;
                    // These flags stay null when the guard skips the call or the result callback
                    // never assigns them, and null is then treated as failure.
                    bool? tax = null, socialSecurity = null;
                    if (isSocialNo)
                    {
                        // The form holds the country's Description from GetDetails. It is replaced
                        // by the Id here on every save, so the service receives the Id.
                        SocialSecurity.SocialSecurityOrigin = SelectedSecurityCountries.Id;
                        if ((SelectedSecurityCountries?.Id != null) && (SocialSecurity?.SocialSecurityCode != null))
                        {
                            await InvokeAsync(() => CrewService.UpdateSocialSecurityDetail(SocialSecurity, GetCurrentCancellationToken()),
                                              result => { socialSecurity = result; });
                        }
                        // Any outcome other than an explicit true, including a skipped call, shows
                        // the "TryAgain" status.
                        if ((socialSecurity.HasValue) && socialSecurity.Value)
                        {
                            StatusVisibility = true;
                            SuccessVisibility = true;
                            UpdateFailed = false;
                            StatusText = GetDynamicStringByKey("SuccessfullyUpdated");
                        }
                        else
                        {
                            StatusVisibility = true;
                            SuccessVisibility = false;
                            UpdateFailed = true;
                            StatusText = GetDynamicStringByKey("TryAgain");
                        }
                    }
                    if (!isSocialNo)
                    {
                        // The tax request is sent as a dictionary built from the selected
                        // country's Id and the entered code. It does not use TaxCode.TaxOrigin,
                        // which still holds the Description.
                        var taxCodeDetail = new Dictionary<string, object>();
                        taxCodeDetail.Add("TaxOrigin", SelectedTaxCountries.Id);
                        taxCodeDetail.Add("TaxCode", TaxCode.TaxCode);
                        if ((SelectedTaxCountries?.Id != null) && (TaxCode?.TaxCode != null))
                        {
                            await InvokeAsync(() => CrewService.UpdateTaxDetail(taxCodeDetail, GetCurrentCancellationToken()),
                                              result => { tax = result; });
                        }

                        if ((tax.HasValue) && tax.Value)
                        {
                            StatusVisibility = true;
                            SuccessVisibility = true;
                            UpdateFailed = false;
                            StatusText = GetDynamicStringByKey("SuccessfullyUpdated");
                        }
                        else
                        {
                            StatusVisibility = true;
                            SuccessVisibility = false;
                            UpdateFailed = true;
                            StatusText = GetDynamicStringByKey("TryAgain");
                        }
                    }
                    // Cleared here and in the catch, so a failed save does not leave the close
                    // command disabled.
                    Busy = false;
                }
                catch (Exception ex)
                {
                    Busy = false;
                    IsPopUpDisplayed = true;
                    Exception.Error(GetType().Name, ex, silent: false);
                    IsPopUpDisplayed = false;
                }
            }
        }

        /// <summary>
        /// Returns false after the first missing field's alert, checking the country before the
        /// code. For example, a social security save with a country chosen but a code of "  " shows
        /// AddSocialSecurityCode and returns false; only the section being saved is checked.
        /// </summary>
        private async Task<bool> EnableUpdateButton(bool isSocialNo)
        {
            if (isSocialNo)
            {
                if (string.IsNullOrWhiteSpace(SelectedSecurityCountries?.Id))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("SocialSecurityDetails"), GetDynamicStringByKey("PleaseAddSocialSecurityCountry"), SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
                else if (string.IsNullOrWhiteSpace(SocialSecurity?.SocialSecurityCode))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("SocialSecurityDetails"), GetDynamicStringByKey("AddSocialSecurityCode"), SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
            }
            if (!isSocialNo)
            {
                if (string.IsNullOrWhiteSpace(SelectedTaxCountries?.Id))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("TaxDetails"), GetDynamicStringByKey("AddTaxCountry"), SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
                else if (string.IsNullOrWhiteSpace(TaxCode?.TaxCode))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("TaxDetails"), GetDynamicStringByKey("AddTaxCode"), SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The status is hidden and navigation goes back. Busy is cleared again after the
        /// try/catch, so CloseStatusCommand ends enabled even if GoBackAsync throws.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = false;
                StatusVisibility = false;
                await Navigation.GoBackAsync();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: false);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }
        #endregion command functions
    }
}
