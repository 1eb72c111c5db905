/*
 * Loads the signed-in crew member's expenses and turns them into one total per category for a
 * single year. On navigation the view model translates its texts and resets the year range and
 * ExpenseYear to the current year. It then loads the expense categories before the expenses,
 * because each category total takes its name from the loaded Category list. The first expense load
 * widens MinYear and MaxYear to cover the years found in the data. A year change reloads the
 * expenses for ExpenseYear and keeps that range; Busy blocks the year command while a load runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;
using Xamarin.CommunityToolkit.Markup;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ExpenseOverviewPageViewModel : SeafarerBaseViewModel
    {
        IExpenseService _expenseService;

        private readonly ISettingService _settingService;
        private readonly INotificationService _notificationService;
        private readonly IPageDialogService _dialogService;
        private readonly ICrewService _crewService;
        private List<String> categoryItems;
        private List<Currency> currencyItems;
        private List<ServiceDetail> serviceItems;
        /// <summary>
        /// Categories from the service, used only to name the groups; stays null or keeps the
        /// previous list when the service returns nothing or fails.
        /// </summary>
        private List<ExpenseCategory> _category;
        /// <summary>
        /// Year whose expenses are shown; only its Year part is compared when filtering.
        /// </summary>
        private DateTime _expenseYear;
        private DateTime _maxYear;
        private DateTime _minYear;
        private bool _noDataMessage;
        private ObservableCollection<ExpenseItemViewModel> expensesItems;        
        private ObservableCollection<CategoricalData> data;
        private DelegateCommand _navigateAddExpenseCommand;
        private DelegateCommand _changedYearCommand;

        public ObservableCollection<CategoricalData> Data
        {
            get => data;
            set => SetProperty(ref data, value);
        }
               
        public List<String> CategoryItems
        {
            get => categoryItems;
            set => SetProperty(ref categoryItems, value);
        }

        public DateTime ExpenseYear
        {
            get => _expenseYear;
            set => SetProperty(ref _expenseYear, value);
        }
        public DateTime MaxYear
        {
            get => _maxYear;
            set => SetProperty(ref _maxYear, value);
        }
        public DateTime MinYear
        {
            get => _minYear;
            set => SetProperty(ref _minYear, value);
        }
        public bool NoDataMessage
        {
            get => _noDataMessage;
            set => SetProperty(ref _noDataMessage, value);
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

        public List<ExpenseCategory> Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }

        public ObservableCollection<ExpenseItemViewModel> ExpensesItems
        {
            get => expensesItems;
            set => SetProperty(ref expensesItems, value);
        }

        public ExpenseOverviewPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator,
            ISettingService settingService, IPageDialogService pageDialogService, INotificationService notificationService, ICrewService crewService, IExpenseService expenseService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _settingService = settingService;
            _dialogService = pageDialogService;
            _notificationService = notificationService;
            _crewService = crewService;
            _expenseService = expenseService;
        }

        /// <summary>
        /// Created once on first access; it has no can-execute check, so it stays enabled while
        /// Busy is true.
        /// </summary>
        public DelegateCommand NavigateAddExpenseCommand =>
            _navigateAddExpenseCommand ?? (_navigateAddExpenseCommand = new DelegateCommand(async () => await NavigateAddExpense()));

        /// <summary>
        /// Disabled while Busy; ObservesProperty raises CanExecuteChanged whenever Busy changes, so
        /// a year change made during a load is ignored.
        /// </summary>
        public DelegateCommand ChangedYearCommand =>
            _changedYearCommand ?? (_changedYearCommand = new DelegateCommand(async () => await ChangedYear(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Passing the year explicitly makes GetExpenses keep the current MinYear and MaxYear
        /// instead of recomputing them from the data.
        /// </summary>
        async Task ChangedYear()
        {            
            await GetExpenses(ExpenseYear);
        }
        async Task NavigateAddExpense()
        {
            try
            {
                // This early return skips setting Busy, but the finally block still sets it to
                // false.
                if (App.IsSessionOut)
                    return;

                Busy = true;
                await Navigation.NavigateAsync("AddExpense");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;

                Exception.Error(this.GetType().Name, ex, true);
                this.IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Categories must be loaded before expenses, since the grouping looks names up in
        /// Category; base runs only after both loads finish.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            var keys = new List<string>() { "ThatsAll", "SelectYear", "CancelText", "ButtonOk", "ExpenseOverview", "ExpensesOf", "NoDataToDisplay" };
            this.SetSelectedLanguageByKey(keys);

            this.NoDataMessage = false;
            // Until the data is read, the range is just the current year, from January 1 through
            // December 31.
            this.MaxYear = new DateTime(DateTime.Now.Year, 12, 31);
            this.MinYear = new DateTime(DateTime.Now.Year, 1, 1);
            this.ExpenseYear = DateTime.Now;
            await GetExpenseCategory();
            // No year is passed here, so this first load recomputes the year bounds from the
            // expense dates.
            await GetExpenses();

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Returns null for a missing id, an unknown id or a Category list that isn't loaded; that
        /// group then has a null name.
        /// </summary>
        private ExpenseCategory GetExpenseCategory(int? categoryId)
        {
            if (!categoryId.HasValue)
                return null;

            return Category?.Where(x => x.Id == categoryId)?.FirstOrDefault();
        }

        /// <summary>
        /// Exceptions are swallowed, and the finally block restores AllowNavigation, Busy and
        /// Status even when the method returns early because there is no connection.
        /// </summary>
        async Task GetExpenseCategory()
        {
            List<ExpenseCategory> _expenseCategoryList = null;
            try
            {
                this.AllowNavigation = false;
                Busy = true;

                if (!this.IsConnectionEnabled)
                    return;

                // The result comes back through the callback, so the local list stays null if the
                // call yields nothing.
                await InvokeAsync(() => _expenseService.GetExpenseCategoriesAsync(GetCurrentCancellationToken()),
                        (res) =>
                        {
                            _expenseCategoryList = res;
                        }, null, true, true);

                if (_expenseCategoryList != null && _expenseCategoryList.Any())
                {
                    Category = _expenseCategoryList.ToList();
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
        /// A null expenseYear marks the first load from navigation; ChangedYear always passes a
        /// value.
        /// </summary>
        async Task GetExpenses(DateTime? expenseYear = null)
        {
            List<ExpenseHeader> _expenseList = null;
            try
            {
                this.AllowNavigation = false;
                Busy = true;

                if (!this.IsConnectionEnabled)
                    return;

                await InvokeAsync(() => _expenseService.GetExpenseByCrwIdAsync(GetSeafarereCrewID()),
                        (res) =>
                        {
                            _expenseList = res;
                        }, null, true, true);

                // Flattens the details of every header into one list; headers with null or empty
                // Details add nothing.
                var ExpenseDetailList = new List<ExpenseDetail>();
                if (_expenseList != null && _expenseList.Any())
                {
                    foreach (var item in _expenseList)
                    {
                        if (item.Details != null && item.Details.Any())
                        {
                            ExpenseDetailList.AddRange(item.Details);
                        }
                    }
                }
                else
                {
                    this.NoDataMessage = true;
                }

                if (ExpenseDetailList.Any())
                {
                    var allExpenseYearList = new List<DateTime>();
                    ExpenseDetailList.ForEach(x =>
                    {
                        // The null-conditional skips null entries, because a null Year compares as
                        // false; dates with a year of zero are also left out of the range.
                        if (x?.ExpenseDate.Year > 0)
                        {
                            allExpenseYearList.Add(x.ExpenseDate);
                        }
                    });

                    // Only the first load does this: if the earliest detail falls in one year and
                    // the latest falls three years later, the range runs from January 1 of the
                    // first year to December 31 of the last.
                    if (allExpenseYearList.Any() && !expenseYear.HasValue)
                    {
                        MaxYear = new DateTime(allExpenseYearList.Max().Year, 12, 31);
                        MinYear = new DateTime(allExpenseYearList.Min().Year, 1, 1);
                    }

                    // The details are narrowed to the year shown: the one passed, else ExpenseYear
                    // (today on navigation).
                    ExpenseDetailList = ExpenseDetailList.Where(x => x.ExpenseDate.Year == (expenseYear ?? ExpenseYear).Year).ToList();

                    // Each CategoryId becomes one entry with the summed values and the first
                    // item's currency; for example, details of 10 and 5 in the same category give
                    // a Value of 15.
                    List<CategoricalData> categoryGrpup = ExpenseDetailList.GroupBy(x => x.CategoryId)
                        .Select(cl => new CategoricalData
                        {
                            Category = GetExpenseCategory(cl.First().CategoryId)?.Name,
                            Value = cl.Sum(x => x.Value),
                            Currency = cl.First().Currency,
                        }).ToList();

                    // Data is replaced only on this path; when there are no details at all, the
                    // earlier Data stays in place and only NoDataMessage changes.
                    this.Data = new ObservableCollection<CategoricalData>(categoryGrpup);
                    if (this.Data != null && this.Data.Count > 0)
                    {
                        this.NoDataMessage = false;
                    }
                    else
                    {
                        this.NoDataMessage = true;
                    }
                }
                else
                {
                    // Also reached when no headers came back, which repeats the flag already set
                    // above.
                    this.NoDataMessage = true;
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after an early return for a missing connection and after a swallowed
                // exception, so the page never stays busy.
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        
    }

    /// <summary>
    /// One row per expense category: a name, a total and a currency.
    /// </summary>
    public class CategoricalData
    {
        public object Category { get; set; }
        public double Value { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// For example, Category "Food", Value 15 and Currency "EUR" give "Food - 15 EUR"; the
        /// number uses default double formatting.
        /// </summary>
        public object CategoryValue => $"{Category} - {ValueText}";

        public string ValueText => $"{Value} {Currency}";

    }
}
