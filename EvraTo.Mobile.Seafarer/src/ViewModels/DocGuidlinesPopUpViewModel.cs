/*
 * Backs the guidelines popup: it shows the text that the container page publishes and lets the
 * user close the popup. The constructor subscribes to DocGuidlinesEvent, so the view model must
 * exist before the container publishes, or the text never arrives. Closing pops the top popup,
 * with Busy blocking a second close while the first runs.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class DocGuidlinesPopUpViewModel : SeafarerBaseViewModel
    {
        #region--Initialization--
        string _documentGuidlines;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        DelegateCommand _closePopUpCommand;
        #endregion

        #region--Constructor--
        public DocGuidlinesPopUpViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting, IAppSettings appSettings)
                                : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            // Subscribed for the lifetime of this view model; each published string replaces the
            // text shown.
            _eventAggregator.GetEvent<DocGuidlinesEvent>().Subscribe(UpdateGreeting);

        }
        #endregion
        #region-- Public properties --       
        public string DocumentGuidlines
        {
            get { return _documentGuidlines; }
            set { SetProperty(ref _documentGuidlines, value); }
        }
        /// <summary>
        /// Disabled while Busy, so a double tap cannot pop a second popup off the stack.
        /// </summary>
        public DelegateCommand ClosePopUpCommand => _closePopUpCommand ?? (_closePopUpCommand = new DelegateCommand(async () => await CloseAllPopup(), () => !Busy).ObservesProperty(() => Busy));

        #endregion
        /// <summary>
        /// Stores the published text as is, including null or empty values.
        /// </summary>
        public void UpdateGreeting(string param)
        {
            DocumentGuidlines = param;
        }
        #region--Commands--
        async Task CloseAllPopup()
        {
            // Busy is set before the pop and cleared after it finishes, which disables the close
            // command for that time.
            Busy = true;

            await PopupNavigation.Instance.PopAsync(true);

            Busy = false;
        }
        #endregion
    }
}
