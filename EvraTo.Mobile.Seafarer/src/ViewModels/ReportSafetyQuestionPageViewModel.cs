/*
 * Runs a three-question yes/no flow that can lead to ReportSafetyConcernPage. CurrentStep and the
 * StepOne, StepTwo and StepThree flags track which questions are shown. A No on question 1 or 2
 * reveals the next question and raises CurrentStep. A Yes records the answer and colours its
 * button, and a Yes on question 3 opens the concern page. The two back commands walk CurrentStep
 * down and leave the page from question 1, and OnNavigatingTo is what sets CurrentStep to 1 and
 * paints the six answer buttons white.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ReportSafetyQuestionPageViewModel : SeafarerBaseViewModel
    {
        #region private Members
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Number of the last question shown, from 1 to 3; the back handlers branch on it and each
        /// accepted No raises it by one.
        /// </summary>
        private int _currentStep;
        private bool _stepOne;
        private bool _stepTwo;
        private bool _stepThree;
        /// <summary>
        /// Set by a Yes on the question and checked by the No handler, so once true a No on that
        /// question does nothing; nothing here sets it back to false.
        /// </summary>
        private bool _stepOneAnswer;
        private bool _stepTwoAnswer;
        /// <summary>
        /// Answer button backgrounds: white after OnNavigatingTo, then the PrimaryColor resource
        /// once that answer is tapped.
        /// </summary>
        private Color _stepOneYesBtn;
        private Color _stepTwoYesBtn;
        private Color _stepThreeYesBtn;
        private Color _stepOneNoBtn;
        private Color _stepTwoNoBtn;
        private Color _stepThreeNoBtn;
        private DelegateCommand _backCommand;
        private DelegateCommand<string> _yesTappedCommand;
        private DelegateCommand<string> _noTappedCommand;
        private DelegateCommand _backTappedCommand;
        #endregion

        #region BINDABLE PROPERTIES  

        public int CurrentStep
        {
            get => _currentStep;
            set => SetProperty(ref _currentStep, value);
        }

        public bool StepOne
        {
            get => _stepOne;
            set => SetProperty(ref _stepOne, value);
        }

        public bool StepTwo
        {
            get => _stepTwo;
            set => SetProperty(ref _stepTwo, value);
        }
        public bool StepThree
        {
            get => _stepThree;
            set => SetProperty(ref _stepThree, value);
        }
        public bool StepOneAnswer
        {
            get => _stepOneAnswer;
            set => SetProperty(ref _stepOneAnswer, value);
        }

        public bool StepTwoAnswer
        {
            get => _stepTwoAnswer;
            set => SetProperty(ref _stepTwoAnswer, value);
        }
        public Color StepOneYesBtn
        {
            get => _stepOneYesBtn;
            set => SetProperty(ref _stepOneYesBtn, value);
        }
        public Color StepTwoYesBtn
        {
            get => _stepTwoYesBtn;
            set => SetProperty(ref _stepTwoYesBtn, value);
        }
        public Color StepThreeYesBtn
        {
            get => _stepThreeYesBtn;
            set => SetProperty(ref _stepThreeYesBtn, value);
        }
        public Color StepOneNoBtn
        {
            get => _stepOneNoBtn;
            set => SetProperty(ref _stepOneNoBtn, value);
        }
        public Color StepTwoNoBtn
        {
            get => _stepTwoNoBtn;
            set => SetProperty(ref _stepTwoNoBtn, value);
        }
        public Color StepThreeNoBtn
        {
            get => _stepThreeNoBtn;
            set => SetProperty(ref _stepThreeNoBtn, value);
        }

        /// <summary>
        /// The back commands are disabled while Busy is true. The Yes and No commands have no such
        /// check and take the question number as the string "1", "2" or "3"; any other value does
        /// nothing.
        /// </summary>
        public DelegateCommand BackCommand => _backCommand ?? (_backCommand = new DelegateCommand(async () => await Back(), () => !Busy).ObservesProperty(() => Busy));
        public DelegateCommand<string> YesTappedCommand => _yesTappedCommand ?? (_yesTappedCommand = new DelegateCommand<string>(async (currentStep) => await NavigateToSafetyConcernPage(currentStep)));
        public DelegateCommand<string> NoTappedCommand => _noTappedCommand ?? (_noTappedCommand = new DelegateCommand<string>(async(currentStep) => await GetNextQuestion(currentStep)));
        public DelegateCommand BackTappedCommand => _backTappedCommand ?? (_backTappedCommand = new DelegateCommand(async () => await GetBack(), () => !Busy).ObservesProperty(() => Busy));
        #endregion


        #region Command Impl
        private async Task NavigateToSafetyConcernPage(string currentStep)
        {
            // Each branch checks the next question's flag, so after a No has revealed question 2,
            // a Yes on question 1 changes nothing; only one of the two answers can take effect per
            // question.
            if(currentStep == "1")
            {
                if (!StepTwo)
                {
                    StepOneAnswer = true;
                    // The cast expects a Color stored under PrimaryColor in the application
                    // resources.
                    StepOneYesBtn = (Color)Application.Current.Resources["PrimaryColor"];
                }
            }
            else if (currentStep == "2")
            {
                if (!StepThree)
                {
                    StepTwoAnswer = true;
                    StepTwoYesBtn = (Color)Application.Current.Resources["PrimaryColor"];
                }
            }
            else if (currentStep == "3")
            {
                // Question 3 has no answer flag or guard, so every Yes on it colours the button
                // and opens the concern page.
                StepThreeYesBtn = (Color)Application.Current.Resources["PrimaryColor"];
                NavigationParameters param = new NavigationParameters();
                param.Add("CurrentStep", currentStep);
                await Navigation.NavigateAsync(nameof(Views.ReportSafetyConcernPage));

            }

        }
        private async Task Back()
        {
            try
            {
                // After the session has ended, the tap is ignored.
                if (App.IsSessionOut)
                    return;

                // For example, at question 3 Back leaves only StepTwo true with CurrentStep 2. A
                // second Back leaves only StepOne true with CurrentStep 1, and a third leaves the
                // page. Answer flags and button colours keep their values.
                if (CurrentStep == 3)
                {
                    StepOne = false;
                    StepTwo = true;
                    StepThree = false;
                    CurrentStep--;

                }
                else if (CurrentStep == 2)
                {
                    StepOne = true;
                    StepTwo = false;
                    StepThree = false;
                    CurrentStep--;

                }        
                else if(CurrentStep == 1)
                {
                    await Navigation.GoBackAsync();
                }


            }
            catch (Exception exception)
            {
                // IsPopUpDisplayed is true only while Exception.Error handles the failure.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, exception);
                IsPopUpDisplayed = false;
            }


        }
       
        #region privatemethod
        private async Task GetNextQuestion(string currentStep)
        {

            if (currentStep == "1")
            {
                if (!StepOneAnswer)
                {
                    // Question 1 stays visible beside question 2, and CurrentStep goes from 1 to
                    // 2.
                    StepOne = true;
                    StepTwo = true;
                    StepOneNoBtn = (Color)Application.Current.Resources["PrimaryColor"];
                    CurrentStep++;
                }

            }
            else if (currentStep == "2")
            {
                if (!StepTwoAnswer)
                {
                    // All three questions become visible, and CurrentStep goes from 2 to 3.
                    StepOne = true;
                    StepTwo = true;
                    StepThree = true;
                    StepTwoNoBtn = (Color)Application.Current.Resources["PrimaryColor"];
                    CurrentStep++;
                }    

            }
            else if (currentStep == "3")
            {
                // A No on the last question leaves the page instead of opening the concern page.
                await Navigation.GoBackAsync();
            }
        }
        private async Task GetBack()
        {

            // Same step-down as Back for steps 3 and 2, but without the session check or the error
            // handling.
            if (CurrentStep == 3)
            {

                StepOne = false;
                StepTwo = true;
                StepThree = false;
                CurrentStep--;

            }
            else if (CurrentStep == 2)
            {
                StepOne = true;
                StepTwo = false;
                StepThree = false;
                CurrentStep--;

            }
            else if (CurrentStep == 1)
            {
                await Navigation.GoBackAsync();
                CurrentStep++;

            }

        }
        #endregion

        #endregion
        public ReportSafetyQuestionPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator, IPageDialogService pageDialogService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
        }
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            // set any relevant properties (used both at construction and when resuming an existing instance of the view model)
            base.OnNavigatingTo(parameters);
            List<string> keys = new List<string>() { "Yes", "No", "Back" };
            SetSelectedLanguageByKey(keys);
            // Runs on each arrival, so the flow restarts at question 1 with white buttons, while
            // the visibility and answer flags keep the values they already had.
            CurrentStep = 1;
            StepOneYesBtn = Color.White;
            StepTwoYesBtn = Color.White;
            StepThreeYesBtn = Color.White;
            StepOneNoBtn = Color.White;
            StepTwoNoBtn = Color.White;
            StepThreeNoBtn = Color.White;

        }
    }
}
