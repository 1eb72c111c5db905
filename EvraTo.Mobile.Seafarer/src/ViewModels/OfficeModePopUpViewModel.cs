/*
 * Closes the office-mode popup after switching office mode on. It reads the user's office-mode
 * setting and, if one exists, writes it back with OfficeModeValue set to true. It then sets the
 * app-wide flag, restarts the shared stopwatch from zero and pops the top popup from the
 * Rg.Plugins.Popup stack.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class OfficeModePopUpViewModel : SeafarerBaseViewModel
    {
        private OfficeMode _officeModeSettings;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private DelegateCommand _closePopUpCommand;

        public OfficeModePopUpViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting,IAppSettings appSettings) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;

        }

        public OfficeMode OfficeModeSettings
        {
            get => _officeModeSettings;
            set => SetProperty(ref _officeModeSettings, value);
        }
        /// <summary>
        /// Wraps CloseAllPopup; all of the setting and timer work happens when the popup is closed.
        /// </summary>
        public DelegateCommand ClosePopUpCommand => _closePopUpCommand ?? (_closePopUpCommand = new DelegateCommand(async () => await CloseAllPopup()));

        /// <summary>
        /// Close ps Popup
        /// </summary>
        private async Task CloseAllPopup()
        {
            try
            {
                // The result is also kept in OfficeModeSettings for binding.
                OfficeModeSettings = await _settingService.GetOfficeModeSettingUser();
                if (OfficeModeSettings != null)
                {
                    // Only the setting id and the new value are set on this new object; its other
                    // members keep their defaults.
                    await _settingService.UpdateOfficeModeSetting(new OfficeMode
                    {
                        SettingId = OfficeModeSettings.SettingId,
                        OfficeModeValue = true
                    });
                }
                // Set even when no stored setting exists, so the app flag does not depend on the
                // update above.
                App.OfficeModeVal = true;
                // Reset stops and zeroes the stopwatch, so the check below is always true and
                // timing restarts from zero.
                App.stopWatch.Reset();
                if (!App.stopWatch.IsRunning)
                {
                    App.stopWatch.Start();
                }

                // Animated removal of the topmost popup.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                // Any failure in the steps above skips the pop, so the popup stays open after the
                // error is reported.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
    }
}
