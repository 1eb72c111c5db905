/*
 * Shows the outcome of a document upload and decides where the user goes when the result popup is
 * closed. OnNavigatingTo reads the upload status and the sender's result flag.
 * DocumentStatusAction then turns that status into the status texts and the two visibility flags
 * the page binds to. OnNavigatingTo also stores an optional follow-on page and its parameters.
 * ClosePopUp later reads SuccessVisibility, IsFromProfile and those stored values to pick the next
 * route, so it relies on OnNavigatingTo having run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class DocUploadStatusPageViewModel : SeafarerBaseViewModel
    {
        private string _documentStatus;
        private string _documentStatusText;
        private bool _fileSizeLargeVisibility;
        private bool _successVisibility = false;
        private DelegateCommand _closePopUpCommand;
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Result flag received together with the upload status; it is passed on to HomePage only
        /// after a success with no follow-on page and no profile origin.
        /// </summary>
        bool _isOperationPerformed;

        public DocUploadStatusPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator) : base(exService, securityService, navigationService, eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public string DocumentStatus
        {
            get => _documentStatus;
            set => SetProperty(ref _documentStatus, value);
        }

        public string DocumentStatusText
        {
            get => _documentStatusText;
            set => SetProperty(ref _documentStatusText, value);
        }
        
        /// <summary>
        /// Display only if file uploaded successfully
        /// </summary>        
        public bool SuccessVisibility
        {
            get => _successVisibility;
            set => SetProperty(ref _successVisibility, value);
        }

        /// <summary>
        /// Display Only Poor internet connection & File Size Large
        /// </summary>
        public bool FileSizeLargeVisibility
        {
            get => _fileSizeLargeVisibility;
            set => SetProperty(ref _fileSizeLargeVisibility, value);
        }

        /// <summary>
        /// Optional route that a successful upload continues to under HomePage, sent with
        /// _onCompletePageParameters.
        /// </summary>
        string _onCompletePage;
        NavigationParameters _onCompletePageParameters;

        bool _isFromProfile = false;
        public bool IsFromProfile
        {
            get { return _isFromProfile; }
            set { SetProperty(ref _isFromProfile, value); }
        }

        /// <summary>
        /// Created on first access and then reused, so the view always binds to the same command
        /// instance.
        /// </summary>
        public DelegateCommand ClosePopUpCommand =>
            _closePopUpCommand ?? (_closePopUpCommand = new DelegateCommand(async () => await ClosePopUp()));

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            var keys = new List<string> { "ButtonOk" };
            SetSelectedLanguageByKey(keys);

            if (parameters != null)
            {
                if (parameters.ContainsKey("UploadStatus"))
                {
                    DocUploadStatus uploadStatus = (DocUploadStatus)parameters["UploadStatus"];

                    // Result is read only when UploadStatus is present, and it is unboxed straight
                    // to bool, so a sender that passes a status must also pass a bool under
                    // Result.
                    _isOperationPerformed = (bool)parameters["Result"];

                    DocumentStatusAction(uploadStatus);
                }
                if (parameters.ContainsKey("IsFromProfile"))
                {
                    IsFromProfile = parameters.GetValue<bool>("IsFromProfile");
                }
            }

            // The follow-on page and its parameters are read independently of the upload status;
            // either may be absent, which leaves its field null.
            if (parameters.ContainsKey(NavigationParams.OnCompletePage)) _onCompletePage = parameters.GetValue<string>(NavigationParams.OnCompletePage);
            if (parameters.ContainsKey(NavigationParams.OnCompletePageParameters)) _onCompletePageParameters = parameters.GetValue<NavigationParameters>(NavigationParams.OnCompletePageParameters);
        }

        /// <summary>
        /// Maps one upload status onto the bound texts and flags. Both failure cases share the
        /// UploadFailed heading and the failure panel and differ only in the detail text; for
        /// example FileTooBig gives UploadFailed with FileSizeLarge. Any other unlisted status
        /// leaves both texts empty and the failure panel hidden.
        /// </summary>
        void DocumentStatusAction(DocUploadStatus status)
        {
            // Reset first so that a later call shows nothing left over from an earlier status;
            // SuccessVisibility is not part of this reset.
            FileSizeLargeVisibility = false;
            DocumentStatusText = string.Empty;
            DocumentStatus = string.Empty;

            switch (status)
            {
                case DocUploadStatus.PoorInternet:
                    DocumentStatus = SeafarerResources.UploadFailed;
                    FileSizeLargeVisibility = true;
                    DocumentStatusText = SeafarerResources.PoorInternetConnection;
                    break;
                case DocUploadStatus.FileTooBig:
                    DocumentStatus = SeafarerResources.UploadFailed;
                    FileSizeLargeVisibility = true;
                    DocumentStatusText = SeafarerResources.FileSizeLarge;
                    break;
                case DocUploadStatus.Success:
                    DocumentStatus = SeafarerResources.UploadComplete;
                    DocumentStatusText = SeafarerResources.UploadComplete;
                    SuccessVisibility = true;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// A successful upload navigates on; a failed upload goes back to the page that sent it,
        /// so the user can try again.
        /// </summary>
        async Task ClosePopUp()
        {
            // A timed-out session blocks every navigation from the popup.
            if (App.IsSessionOut)
                return;

            if (SuccessVisibility)
            {
                // Flags the profile for an update only when the upload did not start from the
                // profile.
                if (!IsFromProfile)
                    AppProperties.SetAppProperty(Key.UpdateProfile, true);

                // When started from the profile, both branches go to ProfileChecklistPage.
                // Otherwise the route is the stored follow-on page under HomePage if one was
                // given, or HomePage itself with the Result flag.
                if (_onCompletePage.IsNotNullOrWhiteSpace())
                {
                    if (IsFromProfile)
                    {
                        await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("ProfileChecklistPage"));
                    }
                    else
                    {
                        await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("HomePage") + "/" + _onCompletePage, _onCompletePageParameters);
                    }
                }
                else
                {
                    if (IsFromProfile)
                    {
                        await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("ProfileChecklistPage"));
                    }
                    else
                    {
                        NavigationParameters parameters = new NavigationParameters();
                        parameters.Add("Result", _isOperationPerformed);
                        await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("HomePage"), parameters);
                    }
                }
            }
            else
            {
                // Any non-success outcome returns to the previous page, including a status
                // DocumentStatusAction did not recognise.
                await Navigation.GoBackAsync();
            }
        }
    }
}
