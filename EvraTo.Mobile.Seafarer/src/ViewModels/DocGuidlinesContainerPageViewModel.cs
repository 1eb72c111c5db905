/*
 * Shows the guidelines for one document type in a popup and can start that document's upload.
 * OnNavigatingTo copies the document details from the navigation parameters. When no guidelines
 * text was passed but an "Id" was, it fetches the type's details from the document service and
 * takes the name and guidelines from there. It then pushes the popup and publishes the guidelines
 * on DocGuidlinesEvent, where the popup's view model picks them up. Upload opens the metadata page
 * with the selected type's Id, and Close pops the top popup.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class DocGuidlinesContainerPageViewModel : SeafarerBaseViewModel
    {
        #region--Initialization--
        string _documentNumber, _issuedPlace, _issuedDate, _expiryDate, _issuedBy, _docGuidlines;
        DocumentTypeResponses _documentTypeSelecteItem;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private readonly IDocumentService _documentService;
        /// <summary>
        /// Created anew on each navigation to this page; only pushed, never read again here.
        /// </summary>
        DocGuidlinesPopUp _docGuidlinesPopup;
        DelegateCommand _closePopUpCommand;
        DelegateCommand _uploadCommand;
        #endregion

        #region--Constructor--
        public DocGuidlinesContainerPageViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting, IAppSettings appSettings,
            IDocumentService documentService) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _documentService = documentService;
        }
        #endregion
        #region-- Public properties --       
        public string DocumentNumber
        {
            get { return _documentNumber; }
            set { SetProperty(ref _documentNumber, value); }
        }
        public string IssuedPlace
        {
            get { return _issuedPlace; }
            set { SetProperty(ref _issuedPlace, value); }
        }
        public string IssuedDate
        {
            get { return _issuedDate; }
            set { SetProperty(ref _issuedDate, value); }
        }
        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { SetProperty(ref _expiryDate, value); }
        }
        public string IssuedBy
        {
            get { return _issuedBy; }
            set { SetProperty(ref _issuedBy, value); }
        }
        public string DocGuidlines
        {
            get { return _docGuidlines; }
            set { SetProperty(ref _docGuidlines, value); }
        }
        public DocumentTypeResponses DocumentTypeSelectedItem
        {
            get { return _documentTypeSelecteItem; }
            set { SetProperty(ref _documentTypeSelecteItem, value); }

        }

        /// <summary>
        /// Pops only the topmost popup on the Rg.Plugins stack, whichever popup that is.
        /// </summary>
        public DelegateCommand ClosePopUpCommand => _closePopUpCommand ?? (_closePopUpCommand = new DelegateCommand(async () => await CloseAllPopup()));

        /// <summary>
        /// Takes a photo of, or uploads, the document whose guidelines were shown: the upload page
        /// opens with its type chosen.
        /// </summary>
        public DelegateCommand UploadCommand => _uploadCommand ?? (_uploadCommand = new DelegateCommand(async () =>
            await Navigation.NavigateAsync("DocumentMetaDataPage", new NavigationParameters { { "Id", DocumentTypeSelectedItem?.Id } })));
        #endregion

        #region-- Overrides --
        /// <summary>
        /// Declared async void, so the caller does not wait for the detail fetch or the popup push
        /// to finish.
        /// </summary>
        public async override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            var available = new List<string> { "TakePhoto", "Upload" };
            SetSelectedLanguageByKey(available);
            if (parameters != null)
            {
                DocumentTypeSelectedItem = parameters["DocType"] as DocumentTypeResponses;
                // DocumentNumber is filled from the "DocCountry" parameter; Convert.ToString turns
                // a null value into an empty string.
                DocumentNumber = Convert.ToString(parameters["DocCountry"]);
                IssuedDate = Convert.ToString(parameters["IssuedDate"]);
                ExpiryDate = Convert.ToString(parameters["ExpiryDate"]);
                IssuedPlace = Convert.ToString(parameters["IssuedPlace"]);
                IssuedBy = Convert.ToString(parameters["IssuedBy"]);
                DocGuidlines = Convert.ToString(parameters["Guidlines"]);
                // A notification names the document type by its "Id": its guidelines are the
                // type's own, as the upload pages show them.
                if (string.IsNullOrEmpty(DocGuidlines) && parameters.ContainsKey("Id"))
                {
                    DocumentDetailsResponse details = null;
                    // The lookup uses the current cancellation token, so leaving the page can
                    // cancel it; details stays null if no result is delivered.
                    await InvokeAsync(() => _documentService.GetDocumentDetails(GetCurrentCancellationToken(), parameters.GetValue<string>("Id")), (result) => details = result);
                    // Rebuilds the selected type from the fetched details so UploadCommand sends
                    // the same Id; a failed lookup clears the selection and the upload then sends
                    // a null Id.
                    DocumentTypeSelectedItem = details == null ? null : new DocumentTypeResponses { Id = details.Id, Name = details.Name };
                    DocGuidlines = details?.DocGuidelines;
                }
            }
           
            // The popup is pushed before publishing because its view model subscribes to
            // DocGuidlinesEvent when created, and Prism events are not replayed to later
            // subscribers.
            _docGuidlinesPopup = new DocGuidlinesPopUp();
            await PopupNavigation.Instance.PushAsync(_docGuidlinesPopup, true);
            // Published even when DocGuidlines is null or empty, so the popup then shows no text.
            _eventAggregator.GetEvent<DocGuidlinesEvent>().Publish(DocGuidlines);
        }
        #endregion
        #region--Commands--
        async Task CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
        #endregion
    }
}
