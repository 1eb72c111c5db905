/*
 * Builds and drives the app's side drawer menu. The constructor starts InitializeMenu without
 * awaiting it. That method resolves the app name, stores the language key, loads localized labels
 * into the application resources, asks the content service which optional modules to show, and
 * then assigns the finished list to MenuItems in one step. Each entry carries a lazily created
 * command that is disabled while Busy is true and leads to NavigateToPage, NavigateToCmsPage or
 * NavigateToLMS. The crew name and status come from application properties on navigation and from
 * CrewNameUpdateEvent afterwards.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class MasterPageViewModel : SeafarerBaseViewModel
    {
        #region Parameters

        private readonly ISettingService _settingService;
        private readonly IContentService _contentService;
        private readonly ISecurityService _securityService;

        private ObservableCollection<DrawerMenuItem> menuItems;
        private DelegateCommand<DrawerMenuItem> _expenseCommand;
        private DrawerMenuItem selectedMenuItem;
        private DelegateCommand<DrawerMenuItem> _payslipCommand;
        private DelegateCommand<DrawerMenuItem> _crewTeamDetailCommand;
        private DelegateCommand<DrawerMenuItem> _voyageCommand;
        private DelegateCommand<DrawerMenuItem> _dashBoardCommand;
        private DelegateCommand<DrawerMenuItem> _prepaidCommand;
        private DelegateCommand<DrawerMenuItem> _tandCCommand;
        private DelegateCommand<DrawerMenuItem> _accountSettingsCommand;
        private DelegateCommand<DrawerMenuItem> _qrCodeCommand;
        private DelegateCommand<DrawerMenuItem> _lmsCommand;
        private DelegateCommand<DrawerMenuItem> _contactUsDrawerCommand;
        private DelegateCommand<DrawerMenuItem> _contactDetailsCommand;
        private DelegateCommand<DrawerMenuItem> _MessageDrawerCommand;
        private DelegateCommand<DrawerMenuItem> _ReportSafetyDrawerCommand;
        private DelegateCommand<DrawerMenuItem> _CmsMenuItemCommand;
        private string applicationName;
        /// <summary>
        /// Holds the content-managed entries returned with the module flags. NavigateToCmsPage maps
        /// a tapped drawer item back to its entry by matching the item's Text against each
        /// Description.
        /// </summary>
        private List<LookupDto> _lookupDtos;

        #endregion Parameters

        /// <summary>
        /// Reads straight through to App.AppVersion and raises no change notification, so a binding
        /// sees the value present when it first reads it.
        /// </summary>
        public string AppVersion
        {
            get
            {
                return App.AppVersion;
            }
        }

        public string ApplicationName
        {
            get => applicationName;
            set => SetProperty(ref applicationName, value);
        }

        /// <summary>
        /// Bound by the drawer view. It stays null until InitializeMenu completes, and an exception
        /// inside that method leaves it null.
        /// </summary>
        public ObservableCollection<DrawerMenuItem> MenuItems
        {
            get
            {
                return menuItems;
            }
            set
            {
                SetProperty(ref menuItems, value);
                // SetProperty already notifies when the value changes. This call notifies again
                // even when SetProperty found the same instance.
                RaisePropertyChanged("MenuItems");
            }
        }

        /// <summary>
        /// Every command below is created on first access and cached in its field. The can-execute
        /// predicate is !Busy, and ObservesProperty re-evaluates it whenever Busy changes. Every
        /// page command except the LMS and CMS ones passes a PageLibrary name plus the tapped item
        /// to NavigateToPage.
        /// </summary>
        public DelegateCommand<DrawerMenuItem> DashBoardCommand => _dashBoardCommand ??
                    (_dashBoardCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.HomePage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> PrepaidCommand => _prepaidCommand ??
                    (_prepaidCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.PrepaidPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> TandCCommand => _tandCCommand ??
                    (_tandCCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.SeafarerAppPolicyPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> ExpenseCommand => _expenseCommand ??
                    (_expenseCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.ExpenseMainPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> PayslipCommand => _payslipCommand ??
                    (_payslipCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.PayslipPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> CrewTeamDetailCommand => _crewTeamDetailCommand ??
                    (_crewTeamDetailCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.CrewTeamDetailPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> VoyageCommand => _voyageCommand ??
            (_voyageCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.VLoyaltyPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> AccoutSettingsCommand => _accountSettingsCommand ??
            (_accountSettingsCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.AccountSettingsPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> QrCodeCommand => _qrCodeCommand ??
            (_qrCodeCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.QrCodePage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// The tapped item is ignored here. NavigateToLMS opens an external URI instead of
        /// navigating inside the app.
        /// </summary>
        public DelegateCommand<DrawerMenuItem> LmsCommand => _lmsCommand ??
            (_lmsCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToLMS(), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> ContactUsDrawerCommand =>
                    _contactUsDrawerCommand ??
                    (_contactUsDrawerCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.ContactUsPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> ContactDetailsCommand => _contactDetailsCommand ??
                    (_contactDetailsCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.ContactMainPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> MessageDrawerCommand => _MessageDrawerCommand ??
                    (_MessageDrawerCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.MobileAppMessagePage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand<DrawerMenuItem> ReportSafetyDrawerCommand => _ReportSafetyDrawerCommand ??
                    (_ReportSafetyDrawerCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToPage(PageLibrary.SafetyReportListPage, menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// One command is shared by every content-managed entry. The tapped item itself tells
        /// NavigateToCmsPage which lookup entry to open.
        /// </summary>
        public DelegateCommand<DrawerMenuItem> CmsMenuItemCommand => _CmsMenuItemCommand ??
                    (_CmsMenuItemCommand = new DelegateCommand<DrawerMenuItem>(async (DrawerMenuItem menuItem) => await NavigateToCmsPage(menuItem), (DrawerMenuItem menuItem) => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Keeps at most one item highlighted. Every item in MenuItems is cleared and then the new
        /// value is marked. Assigning null clears all highlights.
        /// </summary>
        public DrawerMenuItem SelectedMenuItem
        {
            get => selectedMenuItem;
            set
            {
                SetProperty(ref selectedMenuItem, value);

                // The clearing loop runs even when SetProperty saw no change. Re-selecting the
                // current item therefore re-applies the same highlight.
                if (MenuItems != null)
                {
                    foreach (var item in MenuItems)
                    {
                        item.IsSelected = false;
                    }
                }

                if (selectedMenuItem != null)
                {
                    selectedMenuItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// InitializeMenu is async void, so the constructor returns before the menu is built. The
        /// event subscription starts immediately after that call.
        /// </summary>
        public MasterPageViewModel(IExceptionService exService, ISecurityService securityService, IContentService contentService, INavigationService navigationService, IEventAggregator eventAggregator, ISettingService settingService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _settingService = settingService;
            _contentService = contentService;
            _securityService = securityService;
            InitializeMenu();
            eventAggregator.GetEvent<CrewNameUpdateEvent>().Subscribe(UpdateCrewInfo);
        }

        /// <summary>
        /// Handler for CrewNameUpdateEvent. It overwrites the values that OnNavigatedTo read from
        /// the application properties, so later updates replace the stored ones.
        /// </summary>
        private void UpdateCrewInfo(SeafarerDetails obj)
        {
            CrewDisplayName = obj.DisplayName;
            CurrentFriendlyStatus = obj.CurrentStatus;
        }

        /// <summary>
        /// Reads the crew name and status persisted in Application.Current.Properties. A missing
        /// key yields an empty string rather than keeping the previous value.
        /// </summary>
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("CrewDisplayName"))
            {
                CrewDisplayName = Xamarin.Forms.Application.Current.Properties["CrewDisplayName"]?.ToString();
            }
            else
            {
                CrewDisplayName = string.Empty;
            }

            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("FriendStatus"))
            {
                CurrentFriendlyStatus = Xamarin.Forms.Application.Current.Properties["FriendStatus"]?.ToString();
            }
            else
            {

                CurrentFriendlyStatus = string.Empty;
            }
        }

        /// <summary>
        /// Any exception thrown anywhere in this method is caught below. The drawer then keeps
        /// whatever MenuItems held before, which is null on the first run.
        /// </summary>
        public async void InitializeMenu()
        {
            try
            {
                ClientCompany clientData = await _settingService.GetClientCompany();
                // Falls back to the resource app name when the client record is missing or its
                // name is blank.
                if (clientData != null && clientData.ClientName.IsNotNullOrWhiteSpace())
                {
                    ApplicationName = clientData.ClientName;
                }
                else
                {
                    ApplicationName = SeafarerResources.AppName;
                }

                // Starts as a non-null default instance. It is replaced only if InvokeAsync passes
                // a result to the callback, so the properties block below can run with default
                // field values.
                LanguageKey languageKey = new LanguageKey();
                await InvokeAsync<LanguageKey>(
                                   method: () =>
                                       _settingService.GetLanguageKey(),
                                    result: (data) =>
                                    {
                                        languageKey = data;
                                    }
                                );

                if (languageKey != null)
                {
                    // Stored under "languageKey" and "languageVariation" so the check below and
                    // later launches can read them. SavePropertiesAsync persists them to storage.
                    Xamarin.Forms.Application.Current.Properties["languageKey"] = languageKey.LangaugeId;
                    Xamarin.Forms.Application.Current.Properties["languageVariation"] = languageKey.VariationId;
                    // A blank token is not written. Any token saved by an earlier run therefore
                    // stays in the properties.
                    if (!string.IsNullOrWhiteSpace(languageKey.Token))
                    {
                        Xamarin.Forms.Application.Current.Properties["languageToken"] = languageKey.Token;
                    }
                    await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                }
                // Each key is both the lookup key for the downloaded dictionary and the name of an
                // entry in the built-in resources.
                var keys = new List<string>()
                  {
                       "Home","Messages","MyCards","PayslipMenuLabel","Expense","Settings","ContactUs","LogOut","ReportSafetyObservation","CrewTeamDetail","ContactDetails"
                  };
                // The dictionary is fetched only when both stored values exist, the key is not
                // "en" and the variation is not "gb". For example, key "fr" with variation "gb"
                // skips the fetch and uses the built-in strings. A stored value that is not a
                // string reads as null, and null differs from "en".
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("languageKey") &&
                  Xamarin.Forms.Application.Current.Properties.ContainsKey("languageVariation") &&
                      (Xamarin.Forms.Application.Current.Properties["languageKey"] as string) != "en" &&
                       (Xamarin.Forms.Application.Current.Properties["languageVariation"] as string) != "gb"
                  )
                {
                    string langId = (Xamarin.Forms.Application.Current.Properties["languageKey"] as string);
                    string variation = (Xamarin.Forms.Application.Current.Properties["languageVariation"] as string);
                    // Keys are sent lowercased, for example "PayslipMenuLabel" becomes
                    // "payslipmenulabel". Rows are then matched against the same lowercased form.
                    List<LangDictionaryDataTable> dataTables = await _settingService.GetLangDictionaryDataList(keys.Select(x => x.ToLower()).ToList(), langId, variation);
                    keys.ForEach((key) =>
                    {
                        // When several rows share a key, the first one wins. A key with no row
                        // falls back to the built-in resource string for that key.
                        var value = dataTables.Where(x => x.Key == key.ToLower()).Select((lang) => lang.Value).FirstOrDefault();
                        if (value != null)
                        {
                            // Values are written under the original mixed-case key, which is the
                            // name the lookups below read.
                            Xamarin.Forms.Application.Current.Resources[key] = value;
                        }
                        else
                        {
                            Xamarin.Forms.Application.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                        }
                    });

                }
                else
                {
                    keys.ForEach((key) =>
                    {
                        Xamarin.Forms.Application.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                    });

                }

                // The as-string casts yield null if a resource entry is missing or is not a
                // string. The affected menu item then has a null Text.
                var home = Xamarin.Forms.Application.Current.Resources["Home"] as string;
                var cards = Xamarin.Forms.Application.Current.Resources["MyCards"] as string;
                var messages = Xamarin.Forms.Application.Current.Resources["Messages"] as string;
                var payslipMenuLabel = Xamarin.Forms.Application.Current.Resources["PayslipMenuLabel"] as string;
                var expense = Xamarin.Forms.Application.Current.Resources["Expense"] as string;
                var settings = Xamarin.Forms.Application.Current.Resources["Settings"] as string;
                var contactUs = Xamarin.Forms.Application.Current.Resources["ContactUs"] as string;
                var logout = Xamarin.Forms.Application.Current.Resources["LogOut"] as string;
                var reportSafetyObservation = Xamarin.Forms.Application.Current.Resources["ReportSafetyObservation"] as string;
                var crewingTeamDetails = Xamarin.Forms.Application.Current.Resources["CrewTeamDetail"] as string;
                var contactDetails = Xamarin.Forms.Application.Current.Resources["ContactDetails"] as string;

                // Collects every entry before assigning it to MenuItems, so the drawer receives
                // one complete list. The first item starts highlighted, matching the home page
                // shown at launch.
                var tempMenu = new ObservableCollection<DrawerMenuItem>
                {
                      new DrawerMenuItem
                        {
                            Text = home,
                            Command = DashBoardCommand,
                            IconImageSource =   GetImageSource( "\uF015"),
                            IsSelected = true,
                        },
                      new DrawerMenuItem
                        {
                            Text = messages,
                            Command = MessageDrawerCommand,
                            IconImageSource =   GetImageSource( "\uF0E0"),
                        },
                       new DrawerMenuItem
                        {
                            Text = cards,
                            Command = PrepaidCommand,
                            IconImageSource =   GetImageSource( "\uF09D"),
                        }
                };

                ExpenseModuleAvaialability moduleAvaialability = null;
                // moduleAvaialability stays null unless a result arrives. In that case every
                // optional entry below is omitted.
                await InvokeAsync<ExpenseModuleAvaialability>(
                                () => _contentService.GetDynamicMenuItem(GetCurrentCancellationToken()),
                                (result) => { moduleAvaialability = result; }
                           );
                // MenuManager drives the optional entries in this order: safety observation,
                // expense, CMS items and loyalty. With no module data the drawer has 10 fixed
                // items: three leading entries, payslip, crew support, training, settings, QR
                // code, terms and logout. With safety, two CMS items and loyalty, but no expense,
                // it has 14.
                MenuManager = moduleAvaialability;
                if (MenuManager != null && MenuManager.ShowSafetyMoment)
                {
                    tempMenu.Add(new DrawerMenuItem
                    {
                        Text = "Report Safety Observation",
                        Command = ReportSafetyDrawerCommand,
                        IconImageSource =   GetImageSource( "\uF1CD"),
                    });

                    // Persists the outcome as the "SafetyObservation" setting, "true" or "false",
                    // so code that reads settings can learn whether the option was shown.
                    await _settingService.AddOrUpdateSetting(new AppSetting
                    {
                        SettingName = "SafetyObservation",
                        SettingValue = "true"

                    });
                }
                else
                {
                    await _settingService.AddOrUpdateSetting(new AppSetting
                    {
                        SettingName = "SafetyObservation",
                        SettingValue = "false"

                    });
                }


                tempMenu.Add( new DrawerMenuItem
                       {
                           Text = payslipMenuLabel,
                            Command = PayslipCommand, 
                           IconImageSource =   GetImageSource( "\uF571"),
                       });

                if (MenuManager != null && MenuManager.ShowExpenseManager)
                {
                    tempMenu.Add(new DrawerMenuItem
                    {
                        Text = expense,
                        Command = ExpenseCommand,
                        IconImageSource =  GetImageSource( "\uF543"),
                    });
                }

                // Kept in the field for NavigateToCmsPage. Each entry becomes a drawer item whose
                // Text is its Description.
                _lookupDtos = MenuManager?.MenuItems;
                if (_lookupDtos != null && _lookupDtos.Count > 0)
                {
                    _lookupDtos.ForEach((lookUp) =>
                            {
                                tempMenu.Add(new DrawerMenuItem
                                {
                                    Text = lookUp.Description,
                                    Command = CmsMenuItemCommand,
                                    IconImageSource = GetImageSource("\uF061"),
                                });

                            });
                }


                tempMenu.Add(new DrawerMenuItem
                {
                    Text = "Crew Support",
                    Command = CrewTeamDetailCommand,
                    IconImageSource = GetImageSource("\uF007")
                });


                if (MenuManager != null && MenuManager.ShowVLoyalty)
                {
                    // IsVLoyaltyVisible mirrors the flag so other bindings can show or hide
                    // loyalty content. The entry uses an SVG source instead of a font glyph.
                    IsVLoyaltyVisible = true;
                    tempMenu.Add(new DrawerMenuItem
                    {
                        Text = MenuManager?.VLoyaltyConfig?.LoyaltyMenuName ?? "Loyalty",
                        Command = VoyageCommand,
                        IsSvg = true,
                        SvgSource = MenuManager.VLoyaltyConfig?.MenuIconUri?.ToString()
                    });
                }
                else
                {
                    IsVLoyaltyVisible = false;
                }

                tempMenu.Add(new DrawerMenuItem
                {
                    Text = "Training",
                    Command = LmsCommand,
                    IconImageSource =   GetImageSource( "\uF02D"),
                });
                tempMenu.Add(new DrawerMenuItem
                {
                    Text = settings,
                    Command = AccoutSettingsCommand,
                    IconImageSource = GetImageSource( "\uF013"),
                });
                tempMenu.Add(new DrawerMenuItem
                {
                    Text = "QR Code",
                    Command = QrCodeCommand,
                    IconImageSource =   GetImageSource( "\uF029"),
                });
                tempMenu.Add(new DrawerMenuItem
                {
                    Text = "Terms and Conditions",
                    Command = TandCCommand,
                    IconImageSource =   GetImageSource( "\uF3ED")
                });
                // Uses EndSessionCommand instead of a command defined in this class.
                tempMenu.Add(new DrawerMenuItem
                {
                    Text = logout,
                    Command = EndSessionCommand,
                    IconImageSource = GetImageSource( "\uF2F5")
                });

                // Raises the MenuItems change, so the drawer rebuilds from the new collection.
                MenuItems = tempMenu;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This builds a 20-unit Font Awesome glyph icon. It requires a
        /// "FontAwesomeSolidFontFamily" string in the application resources, or
        /// the cast throws. The colour is bound dynamically, so a change to "SecondaryColor"
        /// restyles the icons that already exist.
        /// </summary>
        private static FontImageSource GetImageSource(string icon)
        {
            FontImageSource imageSource = new FontImageSource
            {
                FontFamily = (string)Xamarin.Forms.Application.Current.Resources["FontAwesomeSolidFontFamily"],
                Glyph = icon,
                Size = 20
            };
            imageSource.SetDynamicResource(FontImageSource.ColorProperty, "SecondaryColor");
            return imageSource;
        }

        private async Task NavigateToLMS()
        {
            // The session token is appended as the id query value. Launcher hands the resulting
            // URI to the device. SelectedMenuItem and Busy are left unchanged.
            await Xamarin.Essentials.Launcher.OpenAsync(new Uri(ApiUriConstants.PolicySignURL + "LMS" + "?id=" + _securityService.Token));
        }

        /// <summary>
        /// Shared by all the page commands. It highlights the tapped item and then either runs
        /// HomeTapCommand or navigates to the master-page route for pageName. Errors are reported
        /// through the exception service.
        /// </summary>
        private async Task NavigateToPage(string pageName, DrawerMenuItem drawerMenuItem)
        {
            try
            {
                // When App.IsSessionOut is true, the method returns from inside the try. The final
                // Busy assignment is then not reached, and the highlight does not change.
                if (App.IsSessionOut)
                {
                    return;
                }

                SelectedMenuItem = drawerMenuItem;

                // A null or empty page name only changes the highlight.
                if (!string.IsNullOrEmpty(pageName))
                {
                    // The literal "HomePage" goes through HomeTapCommand, which may be null,
                    // rather than through a navigation call.
                    if (pageName == "HomePage")
                    {
                        HomeTapCommand?.Execute();
                    }
                    else
                    {
                        await Navigation.NavigateAsync(PageLibrary.GetPageFromMasterPage(pageName));
                    }
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised only while Exception.Error runs.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // Clears Busy after a navigation attempt or a reported error. Through
            // ObservesProperty, this re-enables every drawer command.
            Busy = false;
        }

        /// <summary>
        /// Opens the shared content page for a content-managed entry. The matching lookup entry is
        /// passed as the "MenuItem" navigation parameter.
        /// </summary>
        private async Task NavigateToCmsPage(DrawerMenuItem drawerMenuItem)
        {
            try
            {
                if (App.IsSessionOut)
                {
                    return;
                }

                SelectedMenuItem = drawerMenuItem;
                var param = new NavigationParameters();
                // Matching is by display text. Two entries with the same Description both open the
                // first one, and no match passes null as the parameter.
                var lookupDto = _lookupDtos.Where(lookup => lookup.Description.Equals(drawerMenuItem.Text)).FirstOrDefault();
                param.Add("MenuItem", lookupDto);
                await Navigation.NavigateAsync(PageLibrary.GetPageFromMasterPage("MenuContentPage"), param);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // As in NavigateToPage, this is skipped when the session-out check returns early.
            Busy = false;
        }
    }
}
