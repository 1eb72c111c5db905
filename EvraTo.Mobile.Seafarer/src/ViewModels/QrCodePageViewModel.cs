/*
 * Builds a QR payload from the crew identity stored in Application.Current.Properties and offers
 * to add a pass to the device wallet. On navigation it reads PCN, CrewID, CrewName and LastName
 * into a dictionary, which it serializes to JSON, encodes as UTF-8 and then base64, and exposes
 * the result as QrData. AddToWalletTappedCommand runs AddToWallet. On Android that method fetches
 * a URL and opens it in the browser; on iOS it downloads a pass stream, reads it into bytes and
 * hands them to the wallet service.
 */
using Newtonsoft.Json;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class QrCodePageViewModel : SeafarerBaseViewModel
    {
        #region"Variables"
        private IPageDialogService _dialogService;
        private readonly ICrewService _crewService;
        private IWalletService _walletService;
        #endregion

        #region "constructor"
        public QrCodePageViewModel(IExceptionService exService, ISecurityService securityService, IWalletService walletService,
            INavigationService navigationService, IEventAggregator eventAggregator, IPageDialogService pageDialogService
            , ICrewService crewService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = pageDialogService;
            _crewService = crewService;
            _walletService = walletService;
        }
        #endregion

        #region"Properties"
        private string _qrData;
        public string QrData
        {
            get { return _qrData; }
            set { SetProperty(ref _qrData, value); }
        }

        private string _pcn;

        public string PCN
        {
            get { return _pcn; }
            set { SetProperty(ref _pcn, value); }
        }

        #endregion

        #region"Commands"
        private DelegateCommand _addToWalletTappedCommand;
        public DelegateCommand AddToWalletTappedCommand =>
            _addToWalletTappedCommand ?? (_addToWalletTappedCommand = new DelegateCommand(async () => await AddToWallet(), () => !Busy).ObservesProperty(() => Busy));
        #endregion

        #region" Page Navigation"
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            List<string> keys = new List<string>() { "QRCodeMessage", "QRCode", "SaveToWallet", "PcnTitle" };
            SetSelectedLanguageByKey(keys);
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                // The Properties indexer throws when a key is missing, and the catch below then
                // leaves PCN and QrData unchanged. A value that is present but not a string
                // becomes null through the as cast.
                string crewId = (Application.Current.Properties["CrewID"]) as string;
                string firstName = (Application.Current.Properties["CrewName"]) as string;
                string pcn = (Application.Current.Properties["PCN"]) as string;
                string lastName = (Application.Current.Properties["LastName"]) as string;

                // PCN is bound separately so the page can show it as text next to the QR code.
                PCN = pcn;
                dict.Add("PCN", pcn);
                dict.Add("CRWID", crewId);
                dict.Add("FIRSTNAME", firstName);
                dict.Add("LASTNAME", lastName);

                // The pipeline runs dictionary to JSON text to UTF-8 bytes to base64, so a reader
                // of the code must reverse these steps in that order.
                QrData = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dict)));
            }
            catch (Exception)
            {
            }
        }

        #endregion
        #region"Methods"
        /// <summary>
        /// Returns false only when there is no data connection. It returns true in every other
        /// case, including failed service calls and platforms other than Android or iOS.
        /// </summary>
        public async Task<bool> AddToWallet()
        {
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information,"No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return false;
            }

            try
            {
                // Only Android and iOS are handled; on any other platform nothing happens.
                if (Device.RuntimePlatform == "Android")//Android
                {

                    string url = null;
                    await InvokeAsync(() => _crewService.GetAndroidWallerURL(GetCurrentCancellationToken()), result =>
                    {
                        url = result;
                    }, errorCallback: null);
                    // A URL that is blank or not a well-formed absolute URI is ignored, so nothing
                    // opens.
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                        {
                            Uri uri = new Uri(url);
                            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                        }
                    }
                }
                else if (Device.RuntimePlatform == "iOS")//ios
                {
                    System.IO.Stream PassFile = null;
                    // The pass arrives as a stream, which is turned into bytes below only when the
                    // service actually returned one.
                    await InvokeAsync(() => _crewService.DownloadiOSWalletFile(GetCurrentCancellationToken()), result =>
                    {
                        PassFile = result;
                    }, errorCallback: null);

                    if (PassFile != null)
                    {
                        byte[] passBytes = ReadFully(PassFile);
                        await _walletService.AddToWalletAsync(passBytes);
                    }
                }
            }
            catch (Exception)
            {
            }

            return true;
        }
        #endregion  
        #region utl
        /// <summary>
        /// Copies the stream from its current position to the end into a byte array. The caller
        /// keeps ownership of input, which is not disposed here.
        /// </summary>
        public static byte[] ReadFully(System.IO.Stream input)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
        #endregion

    }
}
