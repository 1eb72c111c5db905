/*
 * Backs the expenses screen, which has active and historical tabs. On navigation it calls
 * GetExpenses. GetExpenses fetches the crew member's expense headers, loads the categories, fills
 * in each item's category and date, and splits the headers into two collections sorted by date.
 * Commands toggle the tab, expand one header at a time, open the add and overview pages, and
 * delete or archive a header. Delete and archive reload the list through GetExpenses afterwards.
 * Each async path sets Busy and blocks navigation on entry, then clears Busy and Status and
 * re-enables navigation in its finally block.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Holds two lists of header view models bound by the view, plus their tab captions, and
    /// rebuilds all of them after every successful fetch.
    /// </summary>
    public class ExpenseMainViewModel : SeafarerBaseViewModel
    {
        #region --- Class Variables ---
        private readonly ISettingService _settingService;
        private readonly INotificationService _notificationService;
        private readonly IPageDialogService _dialogService;
        private readonly ICrewService _crewService;
        private IExpenseService _expenseService;
        private List<string> categoryItems;
        /// <summary>
        /// Category lookup filled by GetExpenseCategory. GetExpenses uses it to match each expense
        /// item's CategoryId to a category object.
        /// </summary>
        private List<ExpenseCategory> category;
        private List<Currency> currencyItems;
        private List<ServiceDetail> serviceItems;
        /// <summary>
        /// Replaced with a new collection on each reload rather than changed in place, so bindings
        /// are notified through the property setter.
        /// </summary>
        private ObservableCollection<ExpenseHeaderViewModel> activeExpensesItems;
        private ObservableCollection<ExpenseHeaderViewModel> historicExpensesItems;
        private ObservableCollection<CategoricalData> data;
        private DelegateCommand<ExpenseHeaderViewModel> _navigateAddExpenseCommand;
        private DelegateCommand _navigateExpenseOverviewCommand;
        private DelegateCommand<ExpenseHeaderViewModel> _deleteExpenseCommand;
        private DelegateCommand<int?> _markHistoricExpenseCommand;
        private DelegateCommand<ExpenseHeaderViewModel> _expandActiveExpenseCommand;
        private DelegateCommand<ExpenseHeaderViewModel> _expandHistorExpenseCommand;
        private DelegateCommand _isSelectedTabCommand;
        private bool _isSelectedTab;
        /// <summary>
        /// Read from the "IsFromNotificationMessage" navigation parameter when present. Otherwise
        /// it keeps its previous value.
        /// </summary>
        private bool IsFromNotificationMessage;
        /// <summary>
        /// Tab caption such as "Active (3)", rebuilt from the collection count after each fetch.
        /// </summary>
        private string activeHeader;
        private string historicalHeader;

        #endregion
        #region --- Public Variables ---

        public ObservableCollection<CategoricalData> Data
        {
            get => data;
            set => SetProperty(ref data, value);
        }

        public List<string> CategoryItems
        {
            get => categoryItems;
            set => SetProperty(ref categoryItems, value);
        }

        public List<ExpenseCategory> Category
        {
            get => category;
            set => SetProperty(ref category, value);
        }

        public List<Currency> CurrencyItems
        {
            get => currencyItems;
            set => SetProperty(ref currencyItems, value);
        }

        public List<ServiceDetail> ServiceItems
        {
            get => serviceItems;
            set => SetProperty(ref serviceItems, value);
        }

        public ObservableCollection<ExpenseHeaderViewModel> ActiveExpensesItems
        {
            get => activeExpensesItems;
            set => SetProperty(ref activeExpensesItems, value);
        }

        public ObservableCollection<ExpenseHeaderViewModel> HistoricExpensesItems
        {
            get => historicExpensesItems;
            set => SetProperty(ref historicExpensesItems, value);
        }

        public string ActiveHeader
        {
            get => activeHeader;
            set => SetProperty(ref activeHeader, value);
        }

        public string HistoricalHeader
        {
            get => historicalHeader;
            set => SetProperty(ref historicalHeader, value);
        }

        /// <summary>
        /// Starts as true on every navigation and is flipped by IsSelectedTabCommand, so the view
        /// can tell which of the two tabs is showing.
        /// </summary>
        public bool IsSelectedTab
        {
            get { return _isSelectedTab; }
            set { SetProperty(ref _isSelectedTab, value); }
        }
        #endregion

        #region --- Constructor ---
        /// <summary>
        /// All dependencies arrive through the container. The first four go to the base view model,
        /// which supplies Busy, Navigation, Exception and the connection checks used below.
        /// </summary>
        public ExpenseMainViewModel(IExceptionService exService, ISecurityService securityService,
            INavigationService navigationService, IEventAggregator eventAggregator,
            ISettingService settingService, IPageDialogService pageDialogService,
            INotificationService notificationService, ICrewService crewService, IExpenseService expenseService)
             : base(exService, securityService, navigationService, eventAggregator)
        {
            _settingService = settingService;
            _dialogService = pageDialogService;
            _notificationService = notificationService;
            _crewService = crewService;
            _expenseService = expenseService;
        }
        #endregion

        #region --- Commands --- 

        /// <summary>
        /// Each command is created on first access and cached through the ?? assignment, so
        /// bindings always get the same instance. This one never passes an expense item, so the add
        /// page receives only the header.
        /// </summary>
        public DelegateCommand<ExpenseHeaderViewModel> NavigateAddExpenseCommand => _navigateAddExpenseCommand ?? (_navigateAddExpenseCommand = new DelegateCommand<ExpenseHeaderViewModel>(async (obj) => await NavigateAddExpense(obj, null)));

        public DelegateCommand NavigateExpenseOverviewCommand => _navigateExpenseOverviewCommand ?? (_navigateExpenseOverviewCommand = new DelegateCommand(async () => await NavigateExpenseOverviewPage()));
        public DelegateCommand<ExpenseHeaderViewModel> DeleteExpenseCommand => _deleteExpenseCommand ?? (_deleteExpenseCommand = new DelegateCommand<ExpenseHeaderViewModel>(async (obj) => await DeleteExpense(obj)));

        /// <summary>
        /// Takes a nullable id, so a binding with no value still reaches MarkHistoricExpense, which
        /// then skips the service call.
        /// </summary>
        public DelegateCommand<int?> MarkHistoricExpenseCommand => _markHistoricExpenseCommand ?? (_markHistoricExpenseCommand = new DelegateCommand<int?>(async (headerId) => await MarkHistoricExpense(headerId)));
        public DelegateCommand<ExpenseHeaderViewModel> ExpandActiveExpenseCommand => _expandActiveExpenseCommand ?? (_expandActiveExpenseCommand = new DelegateCommand<ExpenseHeaderViewModel>(obj => UpdateActiveExpenseHeight(obj)));

        public DelegateCommand<ExpenseHeaderViewModel> ExpandHistorExpenseCommand => _expandHistorExpenseCommand ?? (_expandHistorExpenseCommand = new DelegateCommand<ExpenseHeaderViewModel>(obj => UpdateHistoryExpenseHeight(obj)));

        public DelegateCommand IsSelectedTabCommand => _isSelectedTabCommand ?? (_isSelectedTabCommand = new DelegateCommand(() => ToggleSelectedTab()));

        private void ToggleSelectedTab()
        {
            IsSelectedTab = !IsSelectedTab;
        }

        /// <summary>
        /// Keeps at most one active header open. Other expanded headers are collapsed by comparing
        /// Entity.Id, then the tapped header is toggled. Its height is 80 per expense, so a header
        /// with 3 expenses opens to 240, and tapping it again sets 0.
        /// </summary>
        private void UpdateActiveExpenseHeight(ExpenseHeaderViewModel expenseHeader)
        {
            if (expenseHeader != null)
            {
                foreach (var item in ActiveExpensesItems)
                {
                    // Comparing by Id rather than by reference means a header rebuilt by a reload
                    // still counts as the tapped one.
                    if (item.IsExpanded && item.Entity.Id != expenseHeader.Entity.Id)
                    {
                        item.ExpenseHeaderHeight = 0;
                        item.IsExpanded = false;
                    }
                }
                expenseHeader.IsExpanded = !expenseHeader.IsExpanded;
                expenseHeader.ExpenseHeaderHeight = expenseHeader.IsExpanded ? 80 * expenseHeader.ExpenseCount : 0;
            }
        }

        /// <summary>
        /// Same one-open-at-a-time rule as the active list, but each row is 100 high. A header with
        /// 2 expenses opens to 200.
        /// </summary>
        private void UpdateHistoryExpenseHeight(ExpenseHeaderViewModel expenseHeader)
        {
            if (expenseHeader != null)
            {
                foreach (var item in HistoricExpensesItems)
                {
                    if (item.IsExpanded && item.Entity.Id != expenseHeader.Entity.Id)
                    {
                        item.ExpenseHeaderHeight = 0;
                        item.IsExpanded = false;
                    }
                }
                expenseHeader.IsExpanded = !expenseHeader.IsExpanded;
                expenseHeader.ExpenseHeaderHeight = expenseHeader.IsExpanded ? 100 * expenseHeader.ExpenseCount : 0;
            }
        }

        /// <summary>
        /// Asks for confirmation first, and nothing is changed if the user answers No. The delete
        /// is sent as an update request built from the header, and the list is reloaded afterwards.
        /// </summary>
        private async Task DeleteExpense(ExpenseHeaderViewModel obj)
        {
            try
            {
                var response = await _dialogService.DisplayAlertAsync(SeafarerResources.DeleteExpense, SeafarerResources.ExpenseDeleteConfirmation, "Yes", "No");
                if (response)
                {
                    AllowNavigation = false;

                    Busy = true;
                    // Without a data connection the user sees an alert and the method returns
                    // early. The finally block still restores Busy, Status and navigation.
                    if (!IsDataConnectionEnabled())
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                        IsPopUpDisplayed = false;
                        return;
                    }

                    ExpenseHeader result = null;
                    // A null request skips both the service call and the reload.
                    var updatecontract = ExpenseHeaderViewModel.GetUpdateExpenseRequest(obj, true);
                    if (updatecontract != null)
                    {
                        await this.InvokeAsync(() => _expenseService.UpdateExpenseHeaderAsync(updatecontract), res => { result = res; }, null, true, false);
                        // GetExpenses is async void and is not awaited, so it runs on after this
                        // method returns.
                        GetExpenses();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit path: a No answer, no connection, success or a swallowed
                // exception.
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        /// <summary>
        /// Archives one header on the server and then reloads, so the header moves from the active
        /// collection to the historical one.
        /// </summary>
        private async Task MarkHistoricExpense(int? headerId)
        {
            try
            {
                AllowNavigation = false;

                Busy = true;
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;
                    return;
                }

                // With a nullable int, a null id compares as false here, as do 0 and negative ids.
                // In those cases nothing is sent and nothing is reloaded.
                if (headerId > 0)
                {
                    Result<bool> result = new Result<bool>();
                    await this.InvokeAsync(() => _expenseService.MarkArchiveExpenseHeaderAsync((int)headerId), res => { result = res; }, null, true, false);
                    GetExpenses();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }

        }

        /// <summary>
        /// Navigates to the page for adding or editing an expense
        /// </summary>
        private async Task NavigateAddExpense(ExpenseHeaderViewModel expenseHeader, ExpenseItemViewModel expense)
        {
            try
            {
                // When the session has ended the method returns at once. The finally block still
                // runs and sets Busy to false.
                if (App.IsSessionOut)//Validation
                    return;

                Busy = true;
                NavigationParameters navigationParameters = new NavigationParameters();
                // Keys are added only for supplied values, so the AddExpense page can use their
                // presence to tell editing a header or item apart from adding a new one.
                if (expenseHeader != null)
                {
                    navigationParameters.Add("ExpenseHeader", expenseHeader);
                }
                if (expense != null)
                {
                    navigationParameters.Add("ExpenseItem", expense);
                }
                // Navigates by the registered page name. Any failure is reported through the
                // exception service, with IsPopUpDisplayed set while the error shows.
                await Navigation.NavigateAsync("AddExpense", navigationParameters);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Async Method for Navigation
        /// </summary>
        private async Task NavigateExpenseOverviewPage()
        {
            try
            {
                if (App.IsSessionOut)//Validation
                    return;

                Busy = true;
                // No parameters are passed, so the overview page has to load its own data.
                await Navigation.NavigateAsync("ExpenseOverviewPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }
        #endregion

        #region --- Overrides ---

        /// <summary>
        /// Function that calls on navigation
        /// </summary>
        /// <param name="parameters"></param>
        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            // Set before the base call so the page always opens on the same tab, whatever state
            // the previous visit left.
            IsSelectedTab = true;
            base.OnNavigatedTo(parameters);

            // These resource keys are handed to SetSelectedLanguageByKey for the texts this page
            // shows.
            var keys = new List<string>() { "ThatsAll", "SelectYear", "CancelText",
                                            "ButtonOk", "Expense"};
            SetSelectedLanguageByKey(keys);

            // Check for Parameters
            if (parameters.ContainsKey("IsFromNotificationMessage"))
            {
                // Only assigned when the key exists, so a plain navigation does not reset a flag
                // set by an earlier one.
                IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
            }

            // Each arrival on the page triggers a fresh fetch, including a return from the add or
            // overview pages.
            GetExpenses();
        }
        #endregion

        #region --- Private functions --

        /// <summary>
        /// Fills the chart data
        /// </summary>
        private void GetCategoricalData()
        {
            // Builds three fixed entries. Data then gets a new collection built from them, so the
            // chart binding receives a fresh instance.
            ObservableCollection<CategoricalData> categoricalData = new ObservableCollection<CategoricalData>
            {
                new CategoricalData
                {
                    Category = "Travel",
                    Value = 522
                },
                new CategoricalData
                {
                    Category = "Training",
                    Value = 1900
                },
                new CategoricalData
                {
                    Category = "Misc",
                    Value = 900
                }

            };
            this.Data = new ObservableCollection<CategoricalData>(categoricalData);
        }

        /// <summary>
        /// Loads the expenses and splits them into active and historical
        /// </summary>
        private async void GetExpenses()
        {
            // A local variable, so each call starts from null and the check below always passes.
            List<ExpenseHeader> _expenseList = null;
            try
            {
                if (_expenseList == null)
                {
                    AllowNavigation = false;
                    Busy = true;
                    // If there is no connection the method returns before fetching. The
                    // collections and tab captions keep their previous values.
                    if (!IsConnectionEnabled)
                    {
                        return;
                    }
                    // The callback stores the service result. If the call fails, _expenseList
                    // stays null.
                    await this.InvokeAsync(() => _expenseService.GetExpenseByCrwIdAsync(GetSeafarereCrewID()), res => { _expenseList = res; }, null, true, false);
                    // When the server returns an empty list, both collections are cleared. A null
                    // result leaves the existing collections as they were. The headers below
                    // recount them either way.
                    if (_expenseList != null && _expenseList.Any())
                    {
                        // Categories are reloaded before the headers are built because the loop
                        // below resolves every item's category against Category.
                        await GetExpenseCategory();
                        List<ExpenseHeaderViewModel> tempExpensesItems = new List<ExpenseHeaderViewModel>();
                        List<ExpenseHeaderViewModel> HistoricalExpensesItems = new List<ExpenseHeaderViewModel>();
                        foreach (var item in _expenseList)
                        {
                            // NavigateAddExpense is passed in so that a header can open the add
                            // page for a specific item, which is the only path that supplies an
                            // expense item.
                            var header = ExpenseHeaderViewModel.GetExpenseHeaderViewModel(item, NavigateAddExpense);
                            foreach (var detail in header.Expenses)
                            {
                                // FirstOrDefault leaves the category null when no loaded category
                                // has a matching Id, or when the item has no entity.
                                detail.Category = Category.Where(x => x.Id == detail.Entity?.CategoryId).FirstOrDefault();
                                if (detail.Entity != null)
                                {
                                    detail.ExpenseDate = detail.Entity.ExpenseDate;
                                }
                            }
                            // The IsHistorical flag on each header decides which tab it appears
                            // in. Archiving through MarkHistoricExpense is what moves a header
                            // across.
                            if (!header.IsHistorical)
                                tempExpensesItems.Add(header);
                            else
                                HistoricalExpensesItems.Add(header);
                        }
                        // Sorts by the date of each header's first item, not its newest one.
                        // Headers with no items produce a null key, which sorts lowest and so ends
                        // up last in descending order.
                        ActiveExpensesItems = new ObservableCollection<ExpenseHeaderViewModel>(tempExpensesItems.OrderByDescending(x => x.Expenses?.FirstOrDefault()?.ExpenseDate));
                        HistoricExpensesItems = new ObservableCollection<ExpenseHeaderViewModel>(HistoricalExpensesItems.OrderByDescending(x => x.Expenses?.FirstOrDefault()?.ExpenseDate));
                    }
                    else if (_expenseList != null)
                    {
                        ActiveExpensesItems = new ObservableCollection<ExpenseHeaderViewModel>();
                        HistoricExpensesItems = new ObservableCollection<ExpenseHeaderViewModel>();
                    }
                    // The ?? 0 covers a first load where the collections were never assigned. For
                    // example, two active headers give "Active (2)".
                    ActiveHeader = $"Active ({ActiveExpensesItems?.Count ?? 0})";
                    HistoricalHeader = $"Historical ({HistoricExpensesItems?.Count ?? 0})";
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }
        /// <summary>
        /// Loads the expense categories
        /// </summary>
        private async Task GetExpenseCategory()
        {
            // Runs the same Busy and navigation guard as its caller, and its finally block resets
            // those flags when it returns.
            List<ExpenseCategory> _expenseList = null;
            try
            {
                AllowNavigation = false;
                Busy = true;
                if (!IsConnectionEnabled)
                {
                    return;
                }
                // The request passes the current cancellation token, and the callback stores the
                // result in the local list.
                await this.InvokeAsync(() => _expenseService.GetExpenseCategoriesAsync(GetCurrentCancellationToken()), res => { _expenseList = res; }, null, true, true);
                // Category is replaced only when the server returns at least one category. An
                // empty or null result keeps the previous list.
                if (_expenseList != null && _expenseList.Any())
                {
                    Category = _expenseList.ToList<ExpenseCategory>();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        #endregion
    }

}
