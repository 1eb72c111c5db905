/*
 * Base class for the seafarer app's view models, built on Prism. It holds the shared services and
 * the bindable status flags, and routes service calls through InvokeAsync. That path checks
 * connectivity, drives the Busy flag and reports errors. On a security failure it refreshes the
 * session and retries once; if that also fails, it expires the session, signs out of chat and push
 * notifications, and sends the user to the login page. It also provides close and refresh
 * commands, a reusable cancellation token that is released on Destroy, and helpers that trim the
 * Xamarin.Forms navigation stack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Subclasses get these flags and helpers; they supply their own data loading by overriding
    /// Refresh().
    /// </summary>
    public abstract class BaseViewModel : BindableBase, IDestructible, INavigationAware, INavigatedAware, INavigatingAware
    {
        #region Separator

        /// <summary>
        /// Only four services are injected. The chat and notification services are resolved from
        /// the App container, so Application.Current must already be the App with its container
        /// built.
        /// </summary>
        protected BaseViewModel(
            IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService,
            IEventAggregator eventAggregator)
        {
            try
            {
                IContainerProvider unityContainer = ((App)Application.Current).Container;
                _exService = exService;
                _securityService = securityService;
                _navigationService = navigationService;
                _eventAggregator = eventAggregator;

                _chatService = unityContainer.Resolve<IChatService>();
                _notificationManager = unityContainer.Resolve<INotificationManager>();
                // Stays false until OnNavigatedTo runs, so bindings can tell a constructed view
                // model from one that has been shown.
                Initialized = false;
            }
            catch (Exception ex)
            {
                // Every error report in this class is wrapped by setting IsPopUpDisplayed true and
                // then false; the false assignment is what triggers the App time check in the
                // IsPopUpDisplayed setter.
                IsPopUpDisplayed = true;
                    _exService.Error(GetType().Name, ex, true);
                    IsPopUpDisplayed = false;
                }
        }

        #endregion

        #region Members

        //watcher to cancel an operation 
        private CancellationTokenSource _cancelationTokenSource;

        private readonly IExceptionService _exService;
        readonly ISecurityService _securityService;
        readonly INavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Used only when session recovery fails in InvokeAsync.
        /// </summary>
        private readonly IChatService _chatService;
        readonly INotificationManager _notificationManager;

        /// <summary>
        /// Backing field for IsPopUpDisplayed, whose setter does more than raise change
        /// notification.
        /// </summary>
        private bool _isPopUpDisplayed;

        #endregion


        #region Commands

        DelegateCommand _closeCommand;

        /// <summary>
        /// Created lazily on first access and cached. Its CanExecute follows AllowNavigation, and
        /// ClosePage sets that flag to false.
        /// </summary>
        public DelegateCommand CloseCommand =>
            _closeCommand ?? (_closeCommand =
                new DelegateCommand(ClosePage).ObservesCanExecute(() => AllowNavigation));


        /// <summary>
        /// Cached like CloseCommand, and re-evaluated when Busy or AllowNavigation raises a change.
        /// </summary>
        DelegateCommand _refreshCommand;

        // Bind to CanExecute for pull to Refresh

        public DelegateCommand RefreshCommand =>
            _refreshCommand
                            ?? (_refreshCommand =
                    new DelegateCommand(RefreshAction, () => !Busy)
                        .ObservesProperty(() => Busy)
                        .ObservesCanExecute(() => AllowNavigation));


        #endregion


        #region Close Session

        /// <summary>
        /// Ends the session through the security service; any exception is logged and shown as an
        /// error instead of propagating to the caller.
        /// </summary>
        public async Task CloseSession()
        {
            try
            {
                await Security.EndSession();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        #endregion


        #region ExceptionMethod

        /// <summary>
        /// Default data refresh that reports success, so RefreshFailed stays false unless a
        /// subclass returns false.
        /// </summary>
        protected virtual Task<bool> Refresh() => Task.FromResult(true);

        #endregion

        #region TrackInfo

        /// <summary>
        /// Logs an informational entry for the given activity
        /// </summary>
        /// <param name="activity">Name of the activity being logged</param>
        /// <param name="log">Details to log with the activity</param>
        public void TrackInfo(string activity, IDictionary<string, string> log)
        {
            _exService.Info(activity, log);
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Responsible to handle the thread execution methods
        /// </summary>
        protected async Task InvokeAsync<T>(Func<Task<T>> method, Action<T> result,
          Action<Exception> errorCallback = null, bool resetBusyIndicator = true,bool leaveBusyFlagAlone = false)
        {
            // The setting service, the loginTime lookup and the dialog service are resolved and
            // awaited before the argument checks, so they run even when the call is rejected.
            IContainerProvider unityContainer = ((App)Application.Current).Container;
            ISettingService settingService = unityContainer.Resolve<ISettingService>();
            var loginUTCValue = await settingService.GetSetting("loginTime");
            IPageDialogService pageDialog = unityContainer.Resolve<IPageDialogService>();
            // Null method or result throws ArgumentNullException to the caller; this is the only
            // way the method itself throws.
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }

            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }
            // With no connection the call returns silently: method is not run, neither callback
            // fires and Busy is left untouched.
            if(!IsDataConnectionEnabled())
                    return;
            // Both TaskCanceledException and OperationCanceledException are swallowed without
            // logging, so a cancelled call just falls through to the Busy reset.
            try
            {
                // Only sets Busy when it is not already true, which avoids a redundant change
                // notification when calls are nested.
                if (!leaveBusyFlagAlone && !Busy)
                    Busy = true;

                // The result callback runs inside the try, so an exception thrown by the callback
                // is handled by the same catch blocks as one thrown by method.
                var res = await method();
                    result(res);
            }
            catch (SecurityException)
            {
                // On a SecurityException the session is refreshed and method is run exactly once
                // more; a second SecurityException is treated as an expired session.
                try
                {
                    _exService.Info("TokenRefresh", new Dictionary<string, string> { { "Class", method.Target.GetType().ToString() } });
                    await _securityService.RefreshSeafarerSession();
                    var res = await method();
                    result(res);
                }
                catch (SecurityException ex)
                {
                    // Marks the session expired, tells the security service, resets the chat user
                    // and unregisters push notifications before the alert is shown.
                    IsSessionExpired = true;
                    _securityService.SessionExpired(ex.Message);
                    _chatService.ResetFreshChatUser();
                    _notificationManager.UnregisterForPushNotifications();
                    await pageDialog.DisplayAlertAsync(SeafarerResources.Login, SeafarerResources.SessionExpired, "OK");


                  
                    IsPopUpDisplayed = true;
                    _exService.Error("TokenRefreshFailed", ex, true);
                    IsPopUpDisplayed = false;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.NavigateAsync("app:///NavigationPage/LoginSeafarerPage");
                    });
                    // errorCallback is invoked only on this path; other failures are logged but
                    // never reach the caller's callback.
                    errorCallback?.Invoke(ex);
                }
                catch (Exception ex)
                {
                    // A non-security failure during the refresh-and-retry path still sets
                    // IsSessionExpired, but is logged without the flag passed on the other error
                    // paths.
                    IsSessionExpired = true;
                    IsPopUpDisplayed = true;
                        _exService.Error(GetType().Name, ex, false);
                        IsPopUpDisplayed = false;
                    }
                
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other exception is logged and shown, and execution continues to the Busy
                // reset below.
                IsPopUpDisplayed = true;
                _exService.Error(GetType().Name, ex, false);
                IsPopUpDisplayed = false;
            }


            // Busy is cleared only when the caller neither left the flag alone nor asked to keep
            // it. For example, resetBusyIndicator false lets a chain of calls keep the indicator
            // on until the last one.
            if (!leaveBusyFlagAlone & resetBusyIndicator)
                Busy = false;
        }



        /// <summary>
        /// Bound to CloseCommand. It clears Busy, then disables further closes, then pops the
        /// current page.
        /// </summary>
        async void ClosePage()
        {
            Busy = false;

            // Disabling navigation turns CloseCommand off, so a second tap cannot start another
            // GoBack; nothing in this class sets it back to true.
            AllowNavigation = false;

            var vmName = GetType().Name;
            if (vmName.Equals(null))
                return;

            // Popup view models return here without navigating back, because IndexOf returns a
            // value above 0 when the type name contains "popup" after its first character.
            if (vmName.IndexOf("popup", StringComparison.OrdinalIgnoreCase) > 0)
            {
                return;
            }



            // Passes an appModalClose key with a null value, uses modal navigation and turns
            // animation off.
            await Navigation.GoBackAsync(new NavigationParameters {
                    { "appModalClose", null }
                }, true, false);
        }

        /// <summary>
        /// Clearing RefreshFailed first resets any earlier failure shown in the UI while the new
        /// refresh is running.
        /// </summary>
        async void RefreshAction()
        {
            RefreshFailed = false;

            // RefreshFailed becomes true only when Refresh() completes with false.
            RefreshFailed = !await Refresh();
        }

        /// <summary>
        /// Cancels and disposes the current token source so that work holding its token stops. The
        /// next GetCurrentCancellationToken call then creates a fresh source.
        /// </summary>
        protected void ReleaseCurrentCancelationToken()
        {
            var source = _cancelationTokenSource;

            if (source != null && !source.IsCancellationRequested)
            {
                // The field is cleared before cancelling, so code run by the Cancel callbacks
                // cannot receive the source being disposed.
                _cancelationTokenSource = null;

                try
                {
                    if (source.Token.CanBeCanceled)
                    {
                        Exception.Info("TaskCancelled", new Dictionary<string, string>());
                        source.Cancel(false);
                        source.Dispose();
                    }
                }
                catch (Exception)
                {
                    /* hide it in release */
                }

                _cancelationTokenSource = null;
            }
        }

        /// <summary>
        /// Replaces the field with a new source without cancelling or disposing any earlier one;
        /// callers reach it only when no live source exists.
        /// </summary>
        private CancellationToken CreateCurrentCancelationToken()
        {
            _cancelationTokenSource = new CancellationTokenSource();

            _cancelationTokenSource.Token.ThrowIfCancellationRequested();
            return _cancelationTokenSource.Token;
        }

        /// <summary>
        /// Returns the current token while its source is uncancelled, so successive calls share one
        /// token until it is released or cancelled.
        /// </summary>
        protected CancellationToken GetCurrentCancellationToken()
        {
            var tokenSource = _cancelationTokenSource;

            if (tokenSource != null && !tokenSource.IsCancellationRequested)
            {
                return _cancelationTokenSource.Token;
            }

            return CreateCurrentCancelationToken();
        }

        // Method to clear all Nav pages below the current one
        public  void ClearAllNavigationStack()
        {
            // Removes the bottom page one at a time until only the top page is left. For example,
            // with a stack of [A, B, C] there are two passes, leaving [C]. Failures are swallowed.
            try
            {
                if (Application.Current?.MainPage != null)
                {
                    var navStackCount = Application.Current.MainPage.Navigation.NavigationStack.Count;
                    if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                    {
                        // One pass per page below the top. Each pass re-reads the stack and stops
                        // early if another change has already shrunk it.
                        int pageCount = navStackCount - 1;
                        for (int index = 0; index < pageCount; index++)
                        {
                            if (Application.Current?.MainPage != null)
                            {
                                var stackCount = Application.Current.MainPage.Navigation.NavigationStack.Count;
                                if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                                {
                                    var pageToRemove =
                                        Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault();
                                    Application.Current.MainPage.Navigation.RemovePage(pageToRemove);
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Removes count pages near the top of the stack. Failures are swallowed.
        /// </summary>
        public void ClearNavigationStack(int count = 1, bool isDeleteFirst = false)
        {
            try
            {
                if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                {
                    for (int index = 0; index < count; index++)
                    {
                        // In this branch the last page, the one currently shown, is removed on
                        // each pass, and the stack size is not checked again between passes.
                        if (isDeleteFirst)
                        {
                            var pageToRemove =
                                Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                            Application.Current.MainPage.Navigation.RemovePage(pageToRemove);
                        }
                        else
                        {
                            if (Application.Current?.MainPage != null)
                            {
                                var navStackCount = Application.Current.MainPage.Navigation.NavigationStack.Count;
                                if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                                {
                                    // Removes the page just below the current one. For example,
                                    // with [A, B, C] and count 1 the stack becomes [A, C], and
                                    // count 2 leaves [C].
                                    var pageToRemove = Application.Current.MainPage.Navigation
                                        .NavigationStack[
                                            Application.Current.MainPage.Navigation.NavigationStack.Count - 2];
                                    Application.Current.MainPage.Navigation.RemovePage(pageToRemove);
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Called by Prism when the page is torn down; releasing the token source cancels any work
        /// that still holds its token.
        /// </summary>
        public virtual void Destroy()
        {
            if (_cancelationTokenSource != null)
            {
                ReleaseCurrentCancelationToken();
            }
        }

        public virtual Task Refresh(NavigationParameters parameters) => Task.FromResult((object)null);

        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// Overrides should call this base method, or Initialized stays false.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationParameters parameters)
        {
            Initialized = true;
        }

        public virtual void OnNavigatingTo(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// Reports only whether the device has a network connection, through the Connectivity
        /// plugin.
        /// </summary>
        protected static bool IsDataConnectionEnabled()
        {
            return (CrossConnectivity.Current.IsConnected);
        }

        #endregion
        #region Getters & Setters

        #region Status

        string _status;

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        #endregion

        #region Initialized

        bool _initialized;

        public bool Initialized
        {
            get => _initialized;
            set => SetProperty(ref _initialized, value);
        }

        #endregion

        #region Busy

        bool _busy;

        /// <summary>
        /// Set and cleared mainly by InvokeAsync and ClosePage; bind activity indicators to it.
        /// </summary>
        public bool Busy
        {
            get => _busy;
            set => SetProperty(ref _busy, value);
        }

        #endregion

        #region IsTokenExpired

        bool _isSessionExpired;

        public bool IsSessionExpired
        {
            get => _isSessionExpired;
            set => SetProperty(ref _isSessionExpired, value);
        }

        #endregion

        #region RefreshFailed

        bool _refreshFailed;

        public bool RefreshFailed
        {
            get => _refreshFailed;

            set => SetProperty(ref _refreshFailed, value);
        }

        #endregion


        #region AllowNavigation

        /// <summary>
        /// Starts true; when false, both CloseCommand and RefreshCommand are disabled.
        /// </summary>
        bool _allowNavigation = true;

        public bool AllowNavigation
        {
            get => _allowNavigation;

            set => SetProperty(ref _allowNavigation, value);
        }

        #endregion

        #region AllowChanges

        bool _allowChanges = true;

        public bool AllowChanges
        {
            get => _allowChanges;

            set => SetProperty(ref _allowChanges, value);
        }

        #endregion


        public INavigationService Navigation => _navigationService;
        public IExceptionService Exception => _exService;
        public ISecurityService Security => _securityService;


        public bool IsPopUpDisplayed
        {
            get { return _isPopUpDisplayed; }
            set { SetProperty(ref _isPopUpDisplayed, value);
                // When the flag goes back to false, App.IsTimeElapsed is started on the main
                // thread and not awaited by this setter.
                if (!value)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        bool isTimeElapsed = await ((App)Application.Current).IsTimeElapsed();
                    });
                }
            }
        }
       

		#region IsRefreshing

		bool isRefreshing;
		public bool IsRefreshing
		{
			get => isRefreshing;
			set => SetProperty(ref isRefreshing, value);
		}

        #endregion


        #region IsDirty

        bool isDirty;
        public bool IsDirty
        {
            get => isDirty;
            set => SetProperty(ref isDirty, value);
        }

		#endregion
	   
        #endregion
    }
}
