/*
 * Lets the user pick a boiler suit size and a shoe size and saves them through the crew service.
 * The constructor fills the two picker lists. On a fresh navigation only, OnNavigatingTo reads the
 * current sizes as display strings and turns them into picker indexes. SaveCommandAction takes the
 * selected picker strings, maps the boiler suit label to a numeric code and parses both values to
 * integers. It sends them in a PPEUpdateRequest and then sets the status flags and text from the
 * boolean result. CloseStatusCommandAction leaves the page: it goes back when the page was opened
 * from the profile checklist and otherwise opens ProfileInformationPage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class EditPPEDetailsPageViewModel : SeafarerBaseViewModel
    {
        DelegateCommand _saveCommand;
        IPageDialogService _pageDialogService;
        DelegateCommand _closeStatusCommand;
        string _height;
        string _weight;
        string _boilerSuitSize;
        string _shoeSize;
        readonly ICrewService _crewService;
        private List<string> _shoeSizeChoice;
        private List<string> _boilerSuitSizeChoice;

        public EditPPEDetailsPageViewModel(IExceptionService exService,
            ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, IPageDialogService pageDialogService, ICrewService crewService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _crewService = crewService;

            // Seven labels in a fixed order. Their positions 0 to 6 are the indexes OnNavigatingTo
            // assigns, and the labels themselves are the keys SaveCommandAction maps to codes.
            BoilerSuitSizeChoice = new List<string>();
            BoilerSuitSizeChoice.Add("XS");
            BoilerSuitSizeChoice.Add("Small");
            BoilerSuitSizeChoice.Add("Medium");
            BoilerSuitSizeChoice.Add("Large");
            BoilerSuitSizeChoice.Add("XL");
            BoilerSuitSizeChoice.Add("XXL");
            BoilerSuitSizeChoice.Add("XXXL");

            ShoeSizeChoice = new List<string>();
            // Fifteen entries from "35" to "49", so position i holds size 35 + i; for example,
            // index 7 holds "42".
            for (int i = 35; i <= 49; i++)
            {
                ShoeSizeChoice.Add(i.ToString());
            }
        }

        /// <summary>
        /// Label bound to the boiler suit picker; SaveCommandAction reads this value, not
        /// BoilerSuitSize.
        /// </summary>
        string selectedboilerSuitSize;
        public string SelectedboilerSuitSize
        {
            get { return selectedboilerSuitSize; }
            set { SetProperty(ref selectedboilerSuitSize, value); }
        }


        /// <summary>
        /// Bound shoe size string; it is parsed as an integer on save, so it has to be one of the
        /// numeric entries.
        /// </summary>
        string selectedshoeSize;
        public string SelectedshoeSize
        {
            get { return selectedshoeSize; }
            set { SetProperty(ref selectedshoeSize, value); }
        }

        public List<string> BoilerSuitSizeChoice
        {
            get { return _boilerSuitSizeChoice; }
            set { SetProperty(ref _boilerSuitSizeChoice, value); }
        }

        public List<string> ShoeSizeChoice
        {
            get { return _shoeSizeChoice; }
            set { SetProperty(ref _shoeSizeChoice, value); }
        }

        public ICrewService CrewService => _crewService;

        public string Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        public string Weight
        {
            get => _weight;
            set => SetProperty(ref _weight, value);
        }

        /// <summary>
        /// Size text received from the previous page, such as "Extra Large"; it is used only to
        /// seed SelectedboilerSuitSizeIndex.
        /// </summary>
        public string BoilerSuitSize
        {
            get => _boilerSuitSize;
            set => SetProperty(ref _boilerSuitSize, value);
        }

        int _selectedboilerSuitSizeIndex;
        public int SelectedboilerSuitSizeIndex
        {
            get { return _selectedboilerSuitSizeIndex; }
            set { SetProperty(ref _selectedboilerSuitSizeIndex, value); }
        }

        /// <summary>
        /// Received as text like "42 EU" and turned into a picker index in OnNavigatingTo.
        /// </summary>
        public string ShoeSize
        {
            get => _shoeSize;
            set => SetProperty(ref _shoeSize, value);
        }

        int _selectedshoeSizeIndex;
        public int SelectedshoeSizeIndex
        {
            get { return _selectedshoeSizeIndex; }
            set { SetProperty(ref _selectedshoeSizeIndex, value); }
        }

        /// <summary>
        /// Working object whose two string fields hold the values about to be parsed into the
        /// request.
        /// </summary>
        CrewUniformSizes _updateUniformSize = new CrewUniformSizes();
        public CrewUniformSizes UpdateUniformSize
        {
            get => _updateUniformSize;
            set => SetProperty(ref _updateUniformSize, value);
        }

        CrewUniformSizesResponse _crewUpdatedUniformResponse;
        /// <summary>
        /// Set from the ProfileChecklist parameter; decides whether closing the status goes back or
        /// opens ProfileInformationPage.
        /// </summary>
        bool isFromProfileCheckList;

        public CrewUniformSizesResponse CrewUpdatedUniformResponse
        {
            get => _crewUpdatedUniformResponse;
            set => SetProperty(ref _crewUpdatedUniformResponse, value);
        }

        /// <summary>
        /// Disabled while Busy. ObservesProperty makes Prism re-query the condition each time Busy
        /// changes, so a second tap during navigation is refused.
        /// </summary>
        public DelegateCommand CloseStatusCommand
        {
            get
            {
                return _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(
                            async () => await CloseStatusCommandAction(),
                            () =>
                            {
                                return !Busy;
                            }).ObservesProperty(() => Busy));
            }
        }

        public DelegateCommand SaveCommand =>
            _saveCommand ?? (_saveCommand = new DelegateCommand(async () => await SaveCommandAction()));

        async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = true;

                if (isFromProfileCheckList)
                {
                    await Navigation.GoBackAsync();
                }
                else
                {
                    await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("ProfileInformationPage"));
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised around the error report and lowered again afterwards.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // Busy is cleared after both the normal path and the exception path, which re-enables
            // the command.
            Busy = false;
        }

        private async Task SaveCommandAction()
        {
            if (App.IsSessionOut)
                return;

            // Without a data connection an alert is shown and nothing is sent; Busy is not set on
            // this path.
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.PopupDialogGeneralInfo, SeafarerResources.CommonNoInternetConenction, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return;
            }

            try
            {
                Busy = true;
                // The selected shoe string goes through unchanged, for example "42".
                UpdateUniformSize.ShoeSizeCm = SelectedshoeSize;

                var boilerSize = SelectedboilerSuitSize;

                // Maps the picker label to the numeric code the request uses. The codes do not
                // follow the list order: XS is 7, and Small through XXXL are 1 through 6, so
                // "Large" becomes "3". A null or unknown label matches no case and leaves
                // UpdateUniformSize.BoilerSuitSize as it was.
                switch (boilerSize)
                {
                    case "XS":
                        UpdateUniformSize.BoilerSuitSize = "7";
                        break;
                    case "Small":
                        UpdateUniformSize.BoilerSuitSize = "1";
                        break;
                    case "Medium":
                        UpdateUniformSize.BoilerSuitSize = "2";
                        break;
                    case "Large":
                        UpdateUniformSize.BoilerSuitSize = "3";
                        break;
                    case "XL":
                        UpdateUniformSize.BoilerSuitSize = "4";
                        break;
                    case "XXL":
                        UpdateUniformSize.BoilerSuitSize = "5";
                        break;
                    case "XXXL":
                        UpdateUniformSize.BoilerSuitSize = "6";
                        break;
                }

                bool res = false;

                PPEUpdateRequest ppeUpdateRequest = new PPEUpdateRequest();
                // int.Parse throws on null or non-numeric text. The exception lands in the catch
                // below, which clears Busy and reports it, and no request is sent.
                ppeUpdateRequest.BoilerSuitSize = int.Parse(UpdateUniformSize.BoilerSuitSize);
                ppeUpdateRequest.ShoeSize = int.Parse(UpdateUniformSize.ShoeSizeCm);

                // res starts false and only the result callback overwrites it, so it stays false
                // unless InvokeAsync delivers a result.
                await InvokeAsync(async () => await CrewService.UpdatePPEUniformSizes(ppeUpdateRequest, GetCurrentCancellationToken()), result => res = result);

                // Success and failure both show the status panel; they differ in the success flag,
                // the UpdateFailed flag and the message.
                if (res)
                {
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = SeafarerResources.UpdatedPPEDetailsSuccessfully;
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = SeafarerResources.TryAgain;
                }

                Busy = false;
            }
            catch (Exception ex)
            {
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            try
            {
                var keys = new List<string>
               {
                   "PPEMeasurement",
                   "BoilerSuitSize",
                   "ShoeSize",
                   "Save"
               };
                SetSelectedLanguageByKey(keys);

                // Only a new navigation seeds the fields, so returning to this page keeps the
                // user's current picks.
                if (parameters != null && parameters.GetNavigationMode() == Prism.Navigation.NavigationMode.New)
                {
                    if (parameters.ContainsKey("Height")) Height = parameters.GetValue<string>("Height");
                    if (parameters.ContainsKey("Weight")) Weight = parameters.GetValue<string>("Weight");
                    if (parameters.ContainsKey("BoilerSuitSize")) BoilerSuitSize = parameters.GetValue<string>("BoilerSuitSize");
                    if (parameters.ContainsKey("ProfileChecklist")) isFromProfileCheckList = parameters.GetValue<bool>("ProfileChecklist");

                    if (BoilerSuitSize != null)
                    {
                        // Surrounding spaces are trimmed before matching, and text that matches no
                        // case leaves the index unchanged; for example, "Medium" gives index 2,
                        // which is the "Medium" entry.
                        switch (BoilerSuitSize.TrimStart().TrimEnd())
                        {
                            case "Extra XSmall":
                                SelectedboilerSuitSizeIndex = 0;
                                break;
                            case "Small":
                                SelectedboilerSuitSizeIndex = 1;
                                break;
                            case "Medium":
                                SelectedboilerSuitSizeIndex = 2;
                                break;
                            case "Large":
                                SelectedboilerSuitSizeIndex = 3;
                                break;
                            case "Extra Large":
                                SelectedboilerSuitSizeIndex = 4;
                                break;
                            case "Extra Extra Large":
                                SelectedboilerSuitSizeIndex = 5;
                                break;
                            case "Extra Extra Extra Large":
                                SelectedboilerSuitSizeIndex = 6;
                                break;
                        }
                    }

                    if (parameters.ContainsKey("ShoeSize")) ShoeSize = parameters.GetValue<string>("ShoeSize");
                    if (ShoeSize != null)
                    {
                        // Each "N EU" maps to index N - 35, the position of "N" in ShoeSizeChoice;
                        // for "42 EU" that is 7, the "42" entry.
                        switch (ShoeSize.TrimStart().TrimEnd())
                        {
                            case "35 EU":
                                SelectedshoeSizeIndex = 0;
                                break;
                            case "36 EU":
                                SelectedshoeSizeIndex = 1;
                                break;
                            case "37 EU":
                                SelectedshoeSizeIndex = 2;
                                break;
                            case "38 EU":
                                SelectedshoeSizeIndex = 3;
                                break;
                            case "39 EU":
                                SelectedshoeSizeIndex = 4;
                                break;
                            case "40 EU":
                                SelectedshoeSizeIndex = 5;
                                break;
                            case "41 EU":
                                SelectedshoeSizeIndex = 6;
                                break;
                            case "42 EU":
                                SelectedshoeSizeIndex = 7;
                                break;
                            case "43 EU":
                                SelectedshoeSizeIndex = 8;
                                break;
                            case "44 EU":
                                SelectedshoeSizeIndex = 9;
                                break;
                            case "45 EU":
                                SelectedshoeSizeIndex = 10;
                                break;
                            case "46 EU":
                                SelectedshoeSizeIndex = 11;
                                break;
                            case "47 EU":
                                SelectedshoeSizeIndex = 12;
                                break;
                            case "48 EU":
                                SelectedshoeSizeIndex = 13;
                                break;
                            case "49 EU":
                                SelectedshoeSizeIndex = 14;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error while reading parameters is reported, and whatever was already set
                // before the failure stays in place.
                Exception.Error(GetType().Name, ex);
            }
        }
    }
}
