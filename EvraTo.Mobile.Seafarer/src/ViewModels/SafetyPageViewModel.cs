/*
 * Runs the entry page of the safety section. OnNavigatingTo passes the two title keys to
 * SetSelectedLanguageByKey, and ReportSafetyCommand opens ReportSafetyConcernPage. The constructor
 * keeps the injected services in fields and hands the shared ones to the base view model.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class SafetyPageViewModel : SeafarerBaseViewModel
    {
        #region private Members
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        DelegateCommand _reportSafetyCommand;
        #endregion

        public SafetyPageViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting, IAppSettings appSettings) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
           _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
        }
        /// <summary>
        /// Disabled while Busy is true; ObservesProperty re-evaluates that check whenever Busy
        /// changes.
        /// </summary>
        public DelegateCommand ReportSafetyCommand => _reportSafetyCommand ?? (_reportSafetyCommand = new DelegateCommand(async () => await NavigateToSafetyDetails(), () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// Runs on every arrival at the page, so the title keys are set again each time.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            // set any relevant properties (used both at construction and when resuming an existing instance of the view model)
            base.OnNavigatingTo(parameters);
            List<string> keys = new List<string>()
            {
                "SafetyTitle",               
                "SafetyConcernTitle"
            };
            SetSelectedLanguageByKey(keys);
        }
        /// <summary>
        /// Pushes ReportSafetyConcernPage by its class name, relative to the current page and
        /// without navigation parameters.
        /// </summary>
        private  async Task NavigateToSafetyDetails()
        {
            
            await Navigation.NavigateAsync(nameof(Views.ReportSafetyConcernPage));
        }
    }
}
