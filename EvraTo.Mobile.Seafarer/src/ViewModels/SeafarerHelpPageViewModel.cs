/*
 * Loads the FAQ list for the help page and turns row taps into an accordion. The constructor
 * starts GetFAQDetails, which either shows a dialog when there is no data connection or stores the
 * fetched list in SeafarerQuestionAndAnswer. Setting SelectedQnA toggles answer visibility across
 * that list and then resets the selection to null.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class SeafarerHelpPageViewModel : SeafarerBaseViewModel
    {
        private int _iOSListItemRowHeight;
        private readonly IPageDialogService _pageDialogService;
        private readonly ICrewService _crewService;
        private SeafarerQuestionAndAnswer _SeafarerQuestionAndAnswer;
        private Faq _selectedQnA = null;

        public SeafarerHelpPageViewModel(IExceptionService exService, ISecurityService securityService, IPageDialogService pageDialogService, INavigationService navigationService, IEventAggregator eventAggregator, ICrewService crewService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _crewService = crewService;
            GetFAQDetails();
        }

        public SeafarerQuestionAndAnswer SeafarerQuestionAndAnswer
        {
            get { return _SeafarerQuestionAndAnswer; }
            set { SetProperty(ref _SeafarerQuestionAndAnswer, value); }
        }

        public int iOSListItemRowHeight
        {
            get { return _iOSListItemRowHeight; }
            set { SetProperty(ref _iOSListItemRowHeight, value); }
        }

        public Faq SelectedQnA
        {
            get { return _selectedQnA; }
            set
            {
                // On every platform except Android, the Faqs list is first replaced by a copy,
                // passing through null on the way, so the property ends up holding a different
                // list instance than before the tap.
                if (Device.RuntimePlatform != Device.Android)
                {
                    if (SeafarerQuestionAndAnswer.Faqs != null && value != null)
                    {
                        SeafarerQuestionAndAnswer seafarerQuestionAndAnswersHolder = new SeafarerQuestionAndAnswer();
                        foreach (Faq fAQ in SeafarerQuestionAndAnswer.Faqs)
                        {
                            seafarerQuestionAndAnswersHolder.Faqs.Add(fAQ);
                        }

                        SeafarerQuestionAndAnswer.Faqs = null;
                        SeafarerQuestionAndAnswer.Faqs = seafarerQuestionAndAnswersHolder.Faqs;

                    }
                }

                if (value != null)
                {
                    // Tapping an open answer closes it and keeps it closed, while tapping a closed
                    // one opens it. Example: with A open, tapping B leaves A closed and B open;
                    // tapping B again leaves all of them closed.
                    bool IsAnswerVisible = true;
                    if (value.IsAnswerVisible)
                    {
                        value.IsAnswerVisible = false;
                        value.IconStyle = "\uF107";
                        IsAnswerVisible = false;
                    }

                    // Every other open answer is closed, so at most one answer is visible after a
                    // tap. The matches are copied with ToList before the loop changes the items.
                    var openedItems = SeafarerQuestionAndAnswer.Faqs.Where(faq => faq.IsAnswerVisible).ToList();
                    foreach (Faq fAQ in openedItems)
                    {
                        fAQ.IsAnswerVisible = false;
                        fAQ.IconStyle = "\uF107";
                    }

                    // The glyph code follows the visibility flag: F106 goes with a shown answer
                    // and F107 with a hidden one.
                    value.IsAnswerVisible = IsAnswerVisible;
                    if (IsAnswerVisible)
                        value.IconStyle = "\uF106";
                }

                // The stored selection is always null, so the same row can be tapped again.
                // SetProperty raises no change when the value stays null, so the extra
                // RaisePropertyChanged tells the view anyway.
                value = null;
                SetProperty(ref _selectedQnA, value);
                RaisePropertyChanged(nameof(SelectedQnA));
            }
        }

        private async void GetFAQDetails()
        {
            // The dialog is awaited with IsPopUpDisplayed set, and no fetch is tried in this case.
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            else
            {
                await InvokeAsync(() => _crewService.GetFAQDetails(GetCurrentCancellationToken()), result => SeafarerQuestionAndAnswer = result);
            }
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            List<string> keys = new List<string>() { "Faqs" };
            SetSelectedLanguageByKey(keys);
        }
    }
}
