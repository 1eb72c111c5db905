/*
 * Builds a grouped profile-completion checklist for a crew member and sends each tapped item to
 * the page that fills it in. On navigation the view model takes a CrewProfile from the navigation
 * parameters or, without one, fetches it through the crew service. SetProfileCheckList then turns
 * the profile's flags and documents into up to three groups and assigns them to ProfileCheckLists.
 * NavigateToUpdatePageCommand passes a tapped CrewProfileCheckList to NavigateToUpdatePage, which
 * reads its CommandParameter and Status to choose the target page and its parameters.
 * LoadCheckList is false while a load runs and true once it ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ProfileChecklistPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Supplies the checklist profile and the uniform sizes read before the PPE page opens.
        /// </summary>
        private ICrewService _crewService;
        /// <summary>
        /// Used here only for the no-connection alert.
        /// </summary>
        private readonly IPageDialogService _pageDialogService;

        private List<CrewProfileCheckList> _crewProfileCheckList;
        private ObservableCollection<ProfileChecklistItemViewModel> profileCheckLists;
        /// <summary>
        /// Groups bound to the page, in the order pending, personal details, documents.
        /// SetProfileCheckList replaces the whole collection rather than editing it in place.
        /// </summary>
        public ObservableCollection<ProfileChecklistItemViewModel> ProfileCheckLists
        {
            get { return profileCheckLists; }
            set { SetProperty(ref profileCheckLists, value); }
        }
        public List<CrewProfileCheckList> CrewProfileCheckList
        {
            get { return _crewProfileCheckList; }
            set { SetProperty(ref _crewProfileCheckList, value); }
        }

        private bool _loadCheckList;

        /// <summary>
        /// OnNavigatedTo clears this at its start and sets it at its end, so it is false only while
        /// a load is in progress.
        /// </summary>
        public bool LoadCheckList
        {
            get { return _loadCheckList; }
            set { SetProperty(ref _loadCheckList, value); }
        }


        /// <summary>
        /// Created on first read and cached in the backing field, so every binding gets the same
        /// command instance. Its async lambda awaits NavigateToUpdatePage with the tapped item.
        /// </summary>
        public DelegateCommand<CrewProfileCheckList> NavigateToUpdatePageCommand => _navigateToUpdatePageCommand
            ?? (_navigateToUpdatePageCommand = new DelegateCommand<CrewProfileCheckList>(async (obj) => await NavigateToUpdatePage(obj)));

        private DelegateCommand<CrewProfileCheckList> _navigateToUpdatePageCommand;

        public ProfileChecklistPageViewModel(
            IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            ICrewService crewService,
            IPageDialogService pageDialogService,
            IDocumentService documentService
        ) : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;
        }

        /// <summary>
        /// Runs on each navigation to the page, so the checklist is rebuilt every time the page is
        /// shown.
        /// </summary>
        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            LoadCheckList = false;
            base.OnNavigatedTo(parameters);
            // The list includes the three keys that SetProfileCheckList later reads through
            // GetDynamicStringByKey, so this call comes before the checklist is built.
            var keys = new List<string>
            {
                "ProfileSetUp",
                "ProfileFieldMandatoryMessage",
                "PersonalDetailsTitle",
                "ImportantPersonalDetails",
                "Documents",
                "ClickAndUploadData",
                "PendingData"
            };
            SetSelectedLanguageByKey(keys);
            // A missing connection only shows an alert; loading still continues afterwards.
            // IsPopUpDisplayed stays true while the alert is open.
            if(!IsDataConnectionEnabled()) {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            // A profile handed over by the previous page is used as is, and no service call is
            // made. A null value under this key leaves the current groups unchanged.
            if(parameters.ContainsKey("CrewProfile"))
            {
                CrewProfile crewProfile = new CrewProfile();
                crewProfile = parameters.GetValue<CrewProfile>("CrewProfile");
                if(crewProfile != null)
                    SetProfileCheckList(crewProfile);
            }
            else
            {
                await GetCrewProfileCheckList();
            }

            LoadCheckList = true;
        }

        /// <summary>
        /// Fetches the profile from the crew service. The callback given to InvokeAsync stores the
        /// result in the local variable.
        /// </summary>
        private async Task GetCrewProfileCheckList()
        {
            CrewProfile crewProfile = new CrewProfile();
            await InvokeAsync(() => _crewService.GetCrewProfileCheckList(false, GetCurrentCancellationToken()), (data) =>
            {
                 crewProfile = data;
            });
            // If the callback never runs, crewProfile is still the instance created above, so the
            // checklist is built from a new CrewProfile. A null result skips the rebuild.
            if(crewProfile != null)
                SetProfileCheckList(crewProfile);
        }


        /// <summary>
        /// Chooses the target page from the item's CommandParameter. The specific checks run before
        /// the generic inputs lookup, so a page listed in both, such as UpdateMobileNumberPage,
        /// takes its special path. Any value that matches none of them is treated as a document id.
        /// </summary>
        private async Task NavigateToUpdatePage(CrewProfileCheckList checkListItem)
        {
            // Only the profile photo item can be locked. SetProfileCheckList sets its EditAllowed
            // to false once a photo exists, so tapping it then does nothing.
            if(!checkListItem.EditAllowed)
            {
                return;
            }
            // These pages open directly with only the ProfileChecklistPage marker.
            // AddEditAirportPage is not listed and has its own branch.
            var inputs = new[] { "ProfilePhotoUploadPage", "UpdateMobileNumberPage", "SecurityAndTaxUpdatePage",
                "EditPPEDetailsPage", "AvailabilityPage", "NextOfKinListPage",  "AddEditNextOfKinDetailPage", "UpdateContactDetailsPage",
                "AddEditPlaceOfBirthPage","MaritalStatusAddEditPage","PhysicalCharacteristicsAddEditPage"
            };

            // Current uniform sizes are loaded first so the edit page opens with them filled in.
            // If nothing arrives, UniformSizes stays null and the ?. operators give a null suit
            // size and a shoe size of just " EU". A ShoeSizeCm of 42 gives "42 EU".
            if(checkListItem.CommandParameter == "EditPPEDetailsPage")
            {
                CrewUniformSizes UniformSizes = null;
                await InvokeAsync(() => _crewService.GetCrewUniformSizes(GetCurrentCancellationToken()),
                  (result) =>
                  {
                      UniformSizes = result;
                  }); 
                NavigationParameters parameter = new NavigationParameters();
                parameter.Add("BoilerSuitSize", UniformSizes?.BoilerSuitSizeDescription);
                parameter.Add("ShoeSize", UniformSizes?.ShoeSizeCm + " EU");
                parameter.Add("ProfileChecklist", true);
                await Navigation.NavigateAsync("EditPPEDetailsPage", parameter);
            }
            else if(checkListItem.CommandParameter == "AddEditNextOfKinDetailPage")
            {
                // This CommandParameter is set only when the profile has no next of kin, so no
                // primary entry can exist yet.
                NavigationParameters parameters = new NavigationParameters()
                {
                    {"IsPrimaryAlreadyExist", false}
                };
                await Navigation.NavigateAsync("AddEditNextOfKinDetailPage", parameters);
            }
            else if(checkListItem.CommandParameter == "AvailabilityPage")
            {

                NavigationParameters parameter = new NavigationParameters();
                // ShowEdit is passed as the inverse of Status, so it is true for an incomplete
                // availability item.
                parameter.Add("ShowEdit", !checkListItem.Status);
                parameter.Add("ProfileChecklistPage", "ProfileChecklistPage");
                await Navigation.NavigateAsync("AvailabilityPage", parameter);
            }
            else if(checkListItem.CommandParameter == "AddEditAirportPage")
            {
                NavigationParameters parameter = new NavigationParameters();
                parameter.Add("ProfileChecklistPage", "ProfileChecklistPage");
                await Navigation.NavigateAsync("AddEditAirportPage", parameter);
            }
            else if(checkListItem.CommandParameter == "UpdateMobileNumberPage"  )
            {
                // A completed mobile item opens UpdateContactDetailsPage instead of the number
                // entry page.
                if(checkListItem.Status)
                {
                    NavigationParameters parameter = new NavigationParameters();
                    parameter.Add("ProfileChecklistPage", "ProfileChecklistPage");
                    await Navigation.NavigateAsync("UpdateContactDetailsPage", parameter);
                }
                else
                {
                    NavigationParameters parameter = new NavigationParameters();
                    parameter.Add("ProfileChecklistPage", "ProfileChecklistPage");
                    await Navigation.NavigateAsync("UpdateMobileNumberPage", parameter);
                }

            }
            else if(checkListItem.CommandParameter != null && inputs.Contains(checkListItem.CommandParameter))
            {
                // Covers the listed pages without special handling, including NextOfKinListPage
                // when next of kin already exist.
                NavigationParameters parameter = new NavigationParameters();
                parameter.Add("ProfileChecklistPage", "ProfileChecklistPage");
                await Navigation.NavigateAsync(checkListItem.CommandParameter, parameter);
            }
            else
            {
                // Document items reach this branch, and their CommandParameter holds the
                // DocumentId. An incomplete document opens its metadata page with that id; a
                // completed one opens the documents list without parameters.
                if(!checkListItem.Status)
                {
                    NavigationParameters navParams = new NavigationParameters
                    {
                        { "Id", checkListItem.CommandParameter },
                        { "IsFromProfile", true }
                    };
                    await Navigation.NavigateAsync("DocumentMetaDataPage", navParams);
                }
                else
                {

                    await Navigation.NavigateAsync("MyDocumentsPage");
                }
            }





        }

        /// <summary>
        /// Converts the profile into checklist items and groups. Each of the eleven fixed items
        /// copies one boolean flag of the profile into Status and a target page name into
        /// CommandParameter.
        /// </summary>
        private async void SetProfileCheckList(CrewProfile profile)
        {
            // An exception anywhere in the build is caught and ignored, so ProfileCheckLists keeps
            // its previous groups.
            try
            {
                List<CrewProfileCheckList> crewProfile = new List<CrewProfileCheckList>();
                crewProfile.Add(new CrewProfileCheckList() { Name = "Profile Photo", Status = profile.ProfilePic,
                    CommandParameter = "ProfilePhotoUploadPage",
                    EditAllowed = !profile.ProfilePic,
                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "Primary Mobile No", Status = profile.PrimaryMobile,
                    CommandParameter = "UpdateMobileNumberPage",
                    EditAllowed  = true,
                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "Social Security & Tax", Status = profile.SocialSecurityAndTax,
                    CommandParameter = "SecurityAndTaxUpdatePage",
                    EditAllowed = true,

                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "PPE Measurement", Status = profile.PPE,
                    CommandParameter = "EditPPEDetailsPage",
                    EditAllowed = true,
                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "Availability", Status = profile.Availability,
                    CommandParameter = "AvailabilityPage",
                    EditAllowed = true,
                });
                // The target depends on whether any next of kin exists: the list page when one
                // does, the add page otherwise.
                crewProfile.Add(new CrewProfileCheckList() { Name = "Next Of Kin", Status = profile.NextOfKin,
                    CommandParameter = profile.NextOfKin ? "NextOfKinListPage" : "AddEditNextOfKinDetailPage",
                    EditAllowed = true,
                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "Addresses", Status = profile.Addresses,
                    CommandParameter = "UpdateContactDetailsPage",
                    EditAllowed = true,
                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "Place Of Birth", Status = profile.PlaceOfBirth,
                    CommandParameter = "AddEditPlaceOfBirthPage",
                    EditAllowed = true,
                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "Marital Status", Status = profile.MaritalStatus,
                    CommandParameter = "MaritalStatusAddEditPage",
                    EditAllowed = true,
                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "Physical Characteristics", Status = profile.PhysicalCharacteristics,
                    CommandParameter = "PhysicalCharacteristicsAddEditPage",
                    EditAllowed = true,
                });
                crewProfile.Add(new CrewProfileCheckList() { Name = "International Airport", Status = profile.InternationalAirport,
                    CommandParameter = "AddEditAirportPage",
                    EditAllowed = true,
                });



                // Only documents with a non-blank DocumentId become items, because that id is
                // later passed as the Id of DocumentMetaDataPage. A null Documents list yields no
                // document items.
                var crewProfileDocument = new List<CrewProfileCheckList>();
                profile.Documents?.ForEach(doc =>
                {
                    if (!string.IsNullOrWhiteSpace(doc.DocumentId))
                    {
                        crewProfileDocument.Add(new CrewProfileCheckList()
                        {
                            Name = doc.Name,
                            Status = doc.IsCompleted,
                            CommandParameter = doc.DocumentId,
                            EditAllowed = true,
                        });
                    }

                });


                // Incomplete items from both sources share one pending group, while complete ones
                // are split into personal details and documents.
                var crewProfilePendingList = new List<CrewProfileCheckList>();
                crewProfilePendingList.AddRange(crewProfile.Where(x => x.Status == false).ToList());
                crewProfilePendingList.AddRange(crewProfileDocument.Where(x => x.Status == false).ToList());

                // For example, a profile with every flag true except PrimaryMobile, and two
                // documents of which one is incomplete, gives a pending group of two items, a
                // personal group of ten and a documents group of one, each sorted by Name.
                ProfileChecklistItemViewModel personalDetails = new ProfileChecklistItemViewModel(GetDynamicStringByKey("PersonalDetailsTitle"), GetDynamicStringByKey("ImportantPersonalDetails"), false, crewProfile.Where(y => y.Status == true).OrderBy(x => x.Name).ToList());
                ProfileChecklistItemViewModel documentDetails = new ProfileChecklistItemViewModel(GetDynamicStringByKey("Documents"), GetDynamicStringByKey("ImportantPersonalDetails"), false, crewProfileDocument.Where(y => y.Status == true).OrderBy(x => x.Name).ToList());
                ProfileChecklistItemViewModel pendingDetails = new ProfileChecklistItemViewModel(GetDynamicStringByKey("PendingData"), GetDynamicStringByKey("ClickAndUploadData"), true, crewProfilePendingList.OrderBy(x => x.Name).ToList());

                
                // The pending group is added first, and any group with no items is left out. At
                // least one group always remains, because each of the eleven fixed items falls
                // into either pending or personal details.
                ObservableCollection<ProfileChecklistItemViewModel> tempProfileCheckLists = new ObservableCollection<ProfileChecklistItemViewModel>();
                if(pendingDetails != null && pendingDetails.Count > 0)
                {
                    tempProfileCheckLists.Add(pendingDetails);
                }
                if (personalDetails != null && personalDetails.Count > 0)
                {
                    tempProfileCheckLists.Add(personalDetails);
                }
                if (documentDetails != null && documentDetails.Count > 0)
                {
                    tempProfileCheckLists.Add(documentDetails);
                }
                // The collection is assigned in one step, so SetProperty raises a single change
                // notification after all groups are built.
                ProfileCheckLists = tempProfileCheckLists;
            }
            catch(Exception)
            {

            }

        }





    }
}
