/*
 * View model for a page where a crew member views and edits their height, weight, hair colour, eye
 * colour and blood group. On navigation it loads the page's localized labels, then fetches the
 * three lookup lists and the stored record through the crew service, one call after another. It
 * copies the stored values into the bound properties and picks list entries whose Description
 * matches. The save command validates the inputs, builds a PhysicalCharacteristics, sends it and
 * shows a status from whether a response came back. The close command navigates back, and both
 * commands are disabled while Busy is true.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Busy, IsPopUpDisplayed, InvokeAsync, the status properties and Exception are not declared
    /// here, so they are inherited from SeafarerBaseViewModel.
    /// </summary>
    public class PhysicalCharacteristicsAddEditPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly ICrewService _crewService;
        /// <summary>
        /// Height and weight are held as raw entry text, so any input is kept until
        /// ValidatePhysicalAttribute parses it on save.
        /// </summary>
        private string _heightCm;
        private string _weightKg;
        /// <summary>
        /// Each lookup list is paired with a selected item; the item is filled from the stored
        /// record by matching Description and is null until matched or picked.
        /// </summary>
        private List<LookupDto> _hairColourlist;
        private LookupDto _hairColourSelectedItem;
        private List<LookupDto> _eyeColourList;
        private LookupDto _eyeColourSelectedItem;
        private List<LookupDto> _bloodGroupList;
        private LookupDto _bloodGroupSelectedItem;
        private DelegateCommand _savePhysicalCharacteristicsCommand;
        private DelegateCommand _closeStatusCommand;

        public string HeightCm { get => _heightCm; set => SetProperty(ref _heightCm, value); }
        public string WeightKg { get => _weightKg; set => SetProperty(ref _weightKg, value); }
        public List<LookupDto> HairColourList { get => _hairColourlist; set => SetProperty(ref _hairColourlist, value); }
        public LookupDto HairColourSelectedItem { get => _hairColourSelectedItem; set => SetProperty(ref _hairColourSelectedItem, value); }
        public List<LookupDto> EyeColourList { get => _eyeColourList; set => SetProperty(ref _eyeColourList, value); }
        public LookupDto EyeColourSelectedItem { get => _eyeColourSelectedItem; set => SetProperty(ref _eyeColourSelectedItem, value); }
        public List<LookupDto> BloodGroupList { get => _bloodGroupList; set => SetProperty(ref _bloodGroupList, value); }
        public LookupDto BloodGroupSelectedItem { get => _bloodGroupSelectedItem; set => SetProperty(ref _bloodGroupSelectedItem, value); }
        /// <summary>
        /// Created on first access; ObservesProperty re-queries the can-execute check whenever Busy
        /// changes, so the button is disabled while Busy is true.
        /// </summary>
        public DelegateCommand SavePhysicalCharacteristicsCommand => _savePhysicalCharacteristicsCommand ?? (_savePhysicalCharacteristicsCommand = new DelegateCommand(async () => await UpdatePhysicalCharacteristics(), () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// Built the same way as the save command, so closing is also blocked while Busy is true.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));

        #region Constructors
        public PhysicalCharacteristicsAddEditPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, IPageDialogService pageDialogService,
                                                           ICrewService crewService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Labels are requested before the awaited data load, so the page text is set even if the
        /// fetches are slow.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Keys of the resource strings shown on this page, passed to SetSelectedLanguageByKey.
            List<string> keys = new List<string>
            {
                "PhysicalCharacteristicsDetails",
                "Height",
                "InCentimeter",
                "HeightInCentimeter",
                "Weight",
                "InKilogram",
                "WeightInKilogram",
                "HairColour",
                "SelectHairColour",
                "EyeColour",
                "SelectEyeColour",
                "BloodGroup",
                "SelectBloodGroup",
                "Save",

            };
            SetSelectedLanguageByKey(keys);
            await GetPhysicalCharacteristics();
        }
        #endregion

        #region Method 

        async Task GetPhysicalCharacteristics()
        {
            if (!IsDataConnectionEnabled())
            {
                // IsPopUpDisplayed is true only while the alert is open and is reset when it
                // closes.
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }

            // These stay null when InvokeAsync does not run its result callback, and the checks
            // below rely on that.
            List<LookupDto> hairColors = null;
            List<LookupDto> eyeColors = null;
            List<LookupDto> bloodGroups = null;

            // The three lookups run in sequence, each awaited, with every result callback writing
            // into its local.
            await InvokeAsync(() => _crewService.GetAllHairColor(GetCurrentCancellationToken()), result => { hairColors = result; });
            await InvokeAsync(() => _crewService.GetAllEyeColor(GetCurrentCancellationToken()), result => { eyeColors = result; });
            await InvokeAsync(() => _crewService.GetAllBloodGroup(GetCurrentCancellationToken()), result => { bloodGroups = result; });

            // A list property is replaced only by a non-empty result, so a null or empty fetch
            // leaves the current list (initially null) as it is.
            if (hairColors != null && hairColors.Count > 0)
            {
                // Sorted by Sequence for display, so entries with sequences 3, 1, 2 are shown as
                // 1, 2, 3.
                HairColourList = hairColors.OrderBy(x => x.Sequence).ToList();
            }
            if (eyeColors != null && eyeColors.Count > 0)
            {
                EyeColourList = eyeColors.OrderBy(x => x.Sequence).ToList();
            }

            if (bloodGroups != null && bloodGroups.Count > 0)
            {
                BloodGroupList = bloodGroups.OrderBy(x => x.Sequence).ToList();
            }

            PhysicalCharacteristics CrewPhysicalInfo = null;
            // Fetched after the lookups so the stored descriptions can be matched against them.
            await InvokeAsync(() => _crewService.GetCrewPhysicalCharacteristics(GetCurrentCancellationToken()), result => { CrewPhysicalInfo = result; });
            if (CrewPhysicalInfo != null)
            {
                HeightCm = CrewPhysicalInfo.HeightInCm;
                WeightKg = CrewPhysicalInfo.WeightInKg;

                if (hairColors != null && hairColors.Count > 0)
                {
                    // When no Description matches, FirstOrDefault gives null, nothing is selected,
                    // and validation asks for a selection on save.
                    HairColourSelectedItem = hairColors.Where(x => x.Description == CrewPhysicalInfo.HairColour).FirstOrDefault();
                }
                if (eyeColors != null && eyeColors.Count > 0)
                {
                    EyeColourSelectedItem = eyeColors.Where(x => x.Description == CrewPhysicalInfo.EyeColour).FirstOrDefault();
                }
                if (bloodGroups != null && bloodGroups.Count > 0)
                {
                    BloodGroupSelectedItem = bloodGroups.Where(x => x.Description == CrewPhysicalInfo.BloodGroup).FirstOrDefault();
                }
            }
        }
        async Task UpdatePhysicalCharacteristics()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                }
               
                // ValidatePhysicalAttribute shows its own alert for the first failing check, and a
                // false result skips the save entirely.
                bool valid = await ValidatePhysicalAttribute();
                if (valid)
                {
                    PhysicalCharacteristicsResponse reponse = null;
                    PhysicalCharacteristics physicalCharacteristics = new PhysicalCharacteristics();
                    physicalCharacteristics.HeightInCm = HeightCm;
                    // The weight is rounded to a whole number with decimal Math.Round, which
                    // rounds halves to even, so "72.5" becomes 72, "73.5" becomes 74 and "72.6"
                    // becomes 73. Validation has already parsed it with the same culture, so Parse
                    // succeeds here.
                    physicalCharacteristics.WeightInKg = Math.Round(decimal.Parse(WeightKg)).ToString();
                    // All three selected items are non-null here, because validation returned
                    // false when any was missing.
                    physicalCharacteristics.HairColour = HairColourSelectedItem.Description;
                    physicalCharacteristics.EyeColour = EyeColourSelectedItem.Description;
                    physicalCharacteristics.BloodGroup = BloodGroupSelectedItem.Description;

                    await InvokeAsync(() => _crewService.UpdatePhysicalCharacteristics(physicalCharacteristics, GetCurrentCancellationToken()), result => { reponse = result; });
                    // Success depends only on whether a response object came back; its contents
                    // are not read.
                    if (reponse != null)
                    {
                        // StatusVisibility, SuccessVisibility, UpdateFailed and StatusText
                        // together drive the status shown after the save attempt.
                        StatusVisibility = true;
                        SuccessVisibility = true;
                        UpdateFailed = false;
                        StatusText = "Successfully Updated";
                    }
                    else
                    {
                        StatusVisibility = true;
                        SuccessVisibility = false;
                        UpdateFailed = true;
                        StatusText = "Try Again";
                    }
                }

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                // The error is logged silently, and the status properties keep the values they had
                // before this attempt.
                Exception.Error(GetType().Name, ex, silent: true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                // Runs on every path, including a failed validation and a caught exception, so the
                // commands become usable again.
                Busy = false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order: height, weight, hair, eye, blood group, then special
        /// characters. Only the first failure shows an alert, so the user fixes one field at a
        /// time.
        /// </summary>
        public async Task<bool> ValidatePhysicalAttribute()
        {
            // Whitespace-only text counts as empty here.
            if (string.IsNullOrWhiteSpace(HeightCm))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.PhysicalCharacteristicsDetails, SeafarerResources.HeightInCentimeter, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // Height must parse as an int from 1 to 999. Text that does not parse gets the same
            // alert.
            if (!string.IsNullOrWhiteSpace(HeightCm) && (!int.TryParse(HeightCm, out int height) || height < 1 || height > 999))
            {
                IsPopUpDisplayed = true;
                // With the range 1 to 999, "0" and "1000" fail, "180.5" fails because it is not an
                // int, and "180" passes.
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.PhysicalCharacteristicsDetails, SeafarerResources.EnterValidHeight, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }


            if (string.IsNullOrWhiteSpace(WeightKg))
            {
                // An empty weight gets the WeightInKilogram prompt rather than the invalid-weight
                // alert.
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.PhysicalCharacteristicsDetails, SeafarerResources.WeightInKilogram, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }
            // Weight may hold decimals, such as "72.5"; the save rounds them.
            if (!string.IsNullOrWhiteSpace(WeightKg) && (!decimal.TryParse(WeightKg, out decimal weight) || weight < 1 || weight > 999))
            {
                // The range applies before rounding, so "0.5" fails while "999.4" passes and is
                // saved as 999.
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.PhysicalCharacteristicsDetails, SeafarerResources.EnterValidWeight, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }
            // Pickers are checked only after both numbers are valid.
            if (HairColourSelectedItem == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.PhysicalCharacteristicsDetails, SeafarerResources.SelectHairColour, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }
            if (EyeColourSelectedItem == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.PhysicalCharacteristicsDetails, SeafarerResources.SelectEyeColour, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }
            if (BloodGroupSelectedItem == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.PhysicalCharacteristicsDetails, SeafarerResources.SelectBloodGroup, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // Runs last, after the numeric checks, so special characters in height or weight
            // usually get the invalid height or weight alert before this check.
            if (IsEntryTextValid(HeightCm) || IsEntryTextValid(WeightKg))
            {
                // A true result from IsEntryTextValid for either height or weight blocks the save
                // with this alert.
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Busy is set to true for the navigation, so both commands stay disabled until it
        /// finishes.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                await Navigation.GoBackAsync();
            }
            catch (Exception ex)
            {
                // A navigation failure is logged silently and the page stays open.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: true);
                IsPopUpDisplayed = false;
            }

            // Runs after both the normal path and the catch, since the catch does not rethrow.
            Busy = false;
        }
        #endregion



    }
}
