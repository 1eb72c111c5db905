/*
 * Presents one expense claim header and its list of expense items for binding, and converts it to
 * and from the server-side header entity and request objects. GetExpenseHeaderViewModel builds the
 * view model from an ExpenseHeader. It wraps and sorts the detail items, then calls
 * ExpenseUpdateUI to derive the count, total, currency text, error count and expander height.
 * Setting Discription, Expenses, Service or Currency marks IsDirty, so the factory clears it once
 * loading is done. Three static builders turn the view model into add, update, and full
 * update-with-details requests. Validate checks the header fields and, when asked, each item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    /// <summary>
    /// Holds the editable state of one claim header plus derived display values; the derived values
    /// stay current only when ExpenseUpdateUI is called after the items change.
    /// </summary>
    public class ExpenseHeaderViewModel : BindableBase
    {
        private string discription;
        private ExpenseStatus status;
        private DateTime? createdOn;
        private string vesselName;
        private ObservableCollection<ExpenseItemViewModel> expenses;
        private double totalAmount;
        private ServiceDetail service;
        private int expenseCount;
        private bool hasError;
        private int expenseHeaderHeight;
        private DelegateCommand _expandCollapseCommand;
        private bool isNew;
        private DelegateCommand<ExpenseHeaderViewModel> _navigateAddExpenseCommand;
        private Currency currency;
        private string discriptionCount;
        private string statusCode;
        private int? activityId;
        private int errorCount;
        /// <summary>
        /// Source entity the view model was loaded from; its Id decides whether update requests can
        /// be built, and its fields fill gaps the view model leaves null.
        /// </summary>
        private ExpenseHeader entity;
        private int paymentType;
        private string paymentMethodId;
        /// <summary>
        /// Shared navigation callback: the add command invokes it with this header, and the factory
        /// also hands it to every item as its edit callback.
        /// </summary>
        public NavigateAddExpenseItemDelegate NavigateAddExpense;
        private string totalAmountText;
        public string Discription
        {
            get => discription;
            set
            {
                SetProperty(ref discription, value);
                IsDirty = true;
            }
        }
        public ExpenseStatus Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }
        public DateTime? CreatedOn
        {
            get => createdOn;
            set => SetProperty(ref createdOn, value);
        }
        public string VesselName
        {
            get => vesselName;
            set => SetProperty(ref vesselName, value);
        }

        public int PaymentType
        {
            get
            {
                return paymentType;
            }
            set
            {
                SetProperty(ref paymentType, value);
            }
        }
        public string PaymentMethodId
        {
            get
            {
                return paymentMethodId;
            }
            set
            {
                SetProperty(ref paymentMethodId, value);
            }
        }

        public ObservableCollection<ExpenseItemViewModel> Expenses
        {
            get => expenses;
            set
            {
                SetProperty(ref expenses, value);
                ExpenseUpdateUI();
                IsDirty = true;
            }
        }
        public double TotalAmount
        {
            get => totalAmount;
            set => SetProperty(ref totalAmount, value);
        }

        public string TotalAmountText
        {
            get => totalAmountText;
            set => SetProperty(ref totalAmountText, value);
        }
        public ServiceDetail Service
        {
            get => service;
            set
            {
                SetProperty(ref service, value);
                IsDirty = true;
            }
        }
        public Currency Currency
        {
            get => currency;
            set
            {
                SetProperty(ref currency, value);
                IsDirty = true;
            }
        }
        /// <summary>
        /// Rotation follows the expanded flag: 270 when expanded, 90 when collapsed, matching the
        /// initial 90 given to the collapsed default.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                SetProperty(ref isExpanded, value);
                ExpanderRotation = IsExpanded ? 270 : 90;
            }
        }
        public bool HasError
        {
            get => hasError;
            set => SetProperty(ref hasError, value);
        }
        public int ExpenseCount
        {
            get => expenseCount;
            set => SetProperty(ref expenseCount, value);
        }
        public int ExpenseHeaderHeight
        {
            get => expenseHeaderHeight;
            set => SetProperty(ref expenseHeaderHeight, value);
        }
        public int ExpanderRotation
        {
            get => expanderRotation;
            set => SetProperty(ref expanderRotation, value);
        }

        public bool IsNew
        {
            get => isNew;
            set => SetProperty(ref isNew, value);
        }
        /// <summary>
        /// Plain flag with no change notification; only the Discription, Expenses, Service and
        /// Currency setters raise it, and the factory resets it after loading.
        /// </summary>
        public bool IsDirty { get; set; } = false;
        public string DiscriptionCount
        {
            get => discriptionCount;
            set => SetProperty(ref discriptionCount, value);
        }
        /// <summary>
        /// Raises IsApproved as well, because that computed property depends only on this code.
        /// </summary>
        public string StatusCode
        {
            get => statusCode;
            set
            {
                SetProperty(ref statusCode, value);
                RaisePropertyChanged(nameof(IsApproved));
            }
        }
        public int? ActivityId
        {
            get => activityId;
            set
            {
                SetProperty(ref activityId, value);
            }
        }
        public DateTime? ProcessedOn { get; set; }
        public DateTime? ApprovedOn { get; set; }
        public DateTime? SubmittedOn { get; set; }
        public int ErrorCount
        {
            get => errorCount;
            set => SetProperty(ref errorCount, value);
        }
        /// <summary>
        /// True for the codes mapped from Approved ("A") and Cancelled ("CR"); an empty code from
        /// an unmapped status gives false.
        /// </summary>
        public bool IsApproved => StatusCode == "A" || StatusCode == "CR";
        /// <summary>
        /// Editable while the header is a draft or when at least one item is cancelled; a null item
        /// list counts as having no cancelled item.
        /// </summary>
        public bool IsEnable => Status == ExpenseStatus.Draft || Expenses?.Where(x => ExpenseStatus.Cancelled.Equals(x.Status)).FirstOrDefault() != null;
        /// <summary>
        /// Gives 1 when any item is cancelled, archived or returned, otherwise 2; a null list also
        /// gives 2.
        /// </summary>
        public int EditAndDeleteRow => Expenses?.Where(x => ExpenseStatus.Cancelled.Equals(x.Status)
        || ExpenseStatus.Archived.Equals(x.Status) || ExpenseStatus.Return.Equals(x.Status)).FirstOrDefault() != null ? 1 : 2;
        public ExpenseHeader Entity
        {
            get => entity;
            set => entity = value;
        }
        /// <summary>
        /// Null when the item list is null or empty.
        /// </summary>
        public ExpenseItemViewModel FirstExpenseItem => Expenses?.FirstOrDefault();
        public bool IsHistorical { get; set; }
        public bool IsArchiveAllowed => ExpenseStatus.Archived.Equals(Status) || ExpenseStatus.Return.Equals(Status);
        /// <summary>
        /// Created once on first access; it can execute only when ExpenseCount is above zero, and
        /// ObservesProperty re-evaluates that whenever ExpenseCount changes. Toggling also
        /// recomputes the height for the new state.
        /// </summary>
        public DelegateCommand ExpandCollapseCommand => _expandCollapseCommand ?? (_expandCollapseCommand = new DelegateCommand(() =>
               {
                   IsExpanded = !IsExpanded;
                   UpdateExpenseHeight();
               }, () => ExpenseCount > 0).ObservesProperty(()=> ExpenseCount));
        /// <summary>
        /// Calls the navigation delegate with the header and a null second argument; if no delegate
        /// is set it awaits a completed task, so the command does nothing.
        /// </summary>
        public DelegateCommand<ExpenseHeaderViewModel> NavigateAddExpenseCommand => _navigateAddExpenseCommand ?? (_navigateAddExpenseCommand
            = new DelegateCommand<ExpenseHeaderViewModel>(async obj => await (NavigateAddExpense?.Invoke(obj, null) ?? Task.CompletedTask)));
        private bool isExpanded = false;
        private int expanderRotation = 90;
        public int? StatusId { get; set; }

        public string CrewId { get; set; }
        public ExpenseHeaderViewModel()
        {

        }

        /// <summary>
        /// Recomputes every derived display value from the current items. Call it after adding,
        /// removing or editing items so the count, height, total and error badge agree.
        /// </summary>
        public void ExpenseUpdateUI()
        {
            ExpenseCount = Expenses?.Count ?? 0;
            UpdateExpenseHeight();
            DiscriptionCount = Discription ?? "";
            // The claim's total is the sum of its items' amounts (as loaded, or as entered).
            TotalAmount = Expenses?.Sum(x => x.Amount ?? 0) ?? TotalAmount;
            // With a null item list the earlier TotalAmount is kept; the text formats it with the
            // currency code, or an empty code when no currency is set.
            TotalAmountText = TotalAmount.ToCurrencyString(Currency?.Code ?? string.Empty);
            // Returned items count as errors; for example two returned items out of five give
            // ErrorCount 2 and HasError true.
            ErrorCount = Expenses?.Where(x => x.Status == ExpenseStatus.Return)?.ToList()?.Count ?? 0;
            HasError = ErrorCount > 0;
        }
        /// <summary>
        /// Each item row is given 120 units, so three items expanded give 360; collapsed is always
        /// 0.
        /// </summary>
        private void UpdateExpenseHeight()
        {
            ExpenseHeaderHeight = IsExpanded ? 120 * ExpenseCount : 0;
        }
        /// <summary>
        /// Builds a loaded, non-new header from the entity. StatusId must have a value, since
        /// .Value on an empty nullable throws InvalidOperationException. ExpenseCount and
        /// TotalAmount seeded here are overwritten by ExpenseUpdateUI from the actual items.
        /// </summary>
        public static ExpenseHeaderViewModel GetExpenseHeaderViewModel(ExpenseHeader expenseHeader, NavigateAddExpenseItemDelegate navigateAddExpense )
        {
            var expenseHeaderItem = new ExpenseHeaderViewModel
            {
                Entity = expenseHeader,
                SubmittedOn = expenseHeader.SubmittedDate,
                ApprovedOn = expenseHeader.ApprovalDate,
                CreatedOn = expenseHeader.CreatedOn
            };
            // Currency must be set before ExpenseUpdateUI runs, because the total text uses its
            // code.
            expenseHeaderItem.Currency = new Currency { Code = expenseHeader.Currency };
            expenseHeaderItem.ExpenseCount = expenseHeader.DetailItems;
            expenseHeaderItem.VesselName = expenseHeader.VesselName;
            expenseHeaderItem.Discription = expenseHeader.Comments;
            expenseHeaderItem.StatusId = expenseHeader.StatusId;
            expenseHeaderItem.IsNew = false;
            // The numeric status is cast straight to the enum and also mapped to its short code,
            // which in turn refreshes IsApproved.
            expenseHeaderItem.Status = (ExpenseStatus)expenseHeader.StatusId.Value;
            expenseHeaderItem.StatusCode = GetExpenseStatusCode((ExpenseStatus)expenseHeader.StatusId.Value);
            expenseHeaderItem.TotalAmount = expenseHeader.TotalValue == null ? 0 : Convert.ToDouble(expenseHeader.TotalValue.Value);
            expenseHeaderItem.NavigateAddExpense = navigateAddExpense;
            expenseHeaderItem.PaymentMethodId = expenseHeader.PaymentMethodId;
            expenseHeaderItem.PaymentType = expenseHeader.PaymentType.GetValueOrDefault();
            expenseHeaderItem.ActivityId = expenseHeader.ActivityId;
            expenseHeaderItem.IsHistorical = expenseHeader.IsHistorical;
            // Each item is created with this header as its parent before the list is assigned;
            // with no details the list stays empty rather than null.
            List<ExpenseItemViewModel> expenses = new List<ExpenseItemViewModel>();
            if (expenseHeader.Details != null)
            {
                foreach (var detail in expenseHeader.Details)
                {
                    var item = ExpenseItemViewModel.GetExpenseItemViewModel(detail, expenseHeaderItem);
                    item.NavigateEditExpense = navigateAddExpense;
                    expenses.Add(item);
                }
            }

            // Returned items come first, then the rest newest first by CreatedOn; for example a
            // returned item from last month sorts above a draft item from today.
            expenses = expenses
                .OrderBy(x => x.Status == ExpenseStatus.Return ? 0 : 1)
                .ThenByDescending(x => x.CreatedOn)
                .ToList();

            // Assigning Expenses runs ExpenseUpdateUI and sets IsDirty; the explicit call and the
            // reset below leave a freshly loaded header recalculated but not dirty.
            expenseHeaderItem.Expenses = new ObservableCollection<ExpenseItemViewModel>(expenses);
            expenseHeaderItem.ExpenseUpdateUI();
            expenseHeaderItem.IsDirty = false;
            return expenseHeaderItem;
        }

        /// <summary>
        /// Builds a request for a new header from the selected service. Any Service field is null
        /// when no service is chosen. The numeric StatusId is used when present, otherwise the enum
        /// value, and CategoryId is fixed at 1. Both ServicerecordId and ServiceRecordId carry the
        /// same service id.
        /// </summary>
        public static AddExpenseHeaderRequest GetAddExpenseRequest(ExpenseHeaderViewModel expenseHeaderItem)
        {
            AddExpenseHeaderRequest expenseHeaderRequest = new AddExpenseHeaderRequest
            {
                CrewId = expenseHeaderItem.CrewId,
                ServicerecordId = expenseHeaderItem.Service?.CrewServiceId,
                ServiceRecordId = expenseHeaderItem.Service?.CrewServiceId,
                CompanyAccountingId = expenseHeaderItem.Service?.AccountingId,
                AssignmentDescription = expenseHeaderItem.Service?.DateSummary,
                VesselId = expenseHeaderItem.Service?.VesselId,
                VesselName = expenseHeaderItem.Service?.VesselName,
                StatusId = expenseHeaderItem.StatusId != null ? expenseHeaderItem.StatusId.GetValueOrDefault() : (int?)expenseHeaderItem.Status,
                CategoryId = 1,
                Currency = expenseHeaderItem.Currency?.Code,
                Comments = expenseHeaderItem.Discription,
                TotalValue = expenseHeaderItem.TotalAmount,
                SubmittedDate = expenseHeaderItem.SubmittedOn,
                Fullname = expenseHeaderItem.Entity?.Fullname,
                PCN = expenseHeaderItem.Entity?.PCN,
                ActivityId = expenseHeaderItem.ActivityId
            };
            return expenseHeaderRequest;
        }
        /// <summary>
        /// Returns null unless the header has a source entity with a positive Id. Otherwise each
        /// service, crew, vessel and currency field falls back to the entity's stored value when
        /// the view model has none. CategoryId always comes from the entity.
        /// </summary>
        public static UpdateExpenseHeaderRequest GetUpdateExpenseRequest(ExpenseHeaderViewModel expenseHeaderItem, bool isCancelled=false)
        {
            if(expenseHeaderItem != null && expenseHeaderItem.entity != null && expenseHeaderItem.entity.Id > 0)
            {
                var expenseHeaderRequest = new UpdateExpenseHeaderRequest
                {
                    Id = expenseHeaderItem.entity.Id,
                    CrewId = expenseHeaderItem.CrewId ?? expenseHeaderItem.entity.CrewId,
                    ServiceRecordId = expenseHeaderItem.Service?.CrewServiceId ?? expenseHeaderItem.entity.ServicerecordId,
                    AssignmentDescription = expenseHeaderItem.Service?.DateSummary,
                    VesselId = expenseHeaderItem.Service?.VesselId ?? expenseHeaderItem.entity.VesselId,
                    VesselName = expenseHeaderItem.Service?.VesselName ?? expenseHeaderItem.entity.VesselName,
                    StatusId = expenseHeaderItem.StatusId != null ? expenseHeaderItem.StatusId.GetValueOrDefault() : (int?)expenseHeaderItem.Status,
                    CategoryId = expenseHeaderItem.entity.CategoryId,
                    Currency = expenseHeaderItem.Currency?.Code ?? expenseHeaderItem.entity.Currency,
                    Comments = expenseHeaderItem.Discription,
                    TotalValue = expenseHeaderItem.TotalAmount,
                    SubmittedDate = expenseHeaderItem.SubmittedOn,
                    IsCancelled = isCancelled,
                    Fullname = expenseHeaderItem.Entity?.Fullname,
                    PCN = expenseHeaderItem.Entity?.PCN,
                    ActivityId = expenseHeaderItem.ActivityId
                };
                return expenseHeaderRequest;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same null rule and fallbacks as the header update, but it also carries the item details
        /// built from this header and an integer total. Convert.ToInt32 rounds to the nearest
        /// integer, with halves going to the even neighbour: 12.5 gives 12 and 13.5 gives 14.
        /// </summary>
        public static ExpenseUpdateRequest GetExpenseUpdateRequest(ExpenseHeaderViewModel expenseHeaderItem, bool isCancelled = false)
        {
            if (expenseHeaderItem != null && expenseHeaderItem.entity != null && expenseHeaderItem.entity.Id > 0)
            {
                var expenseHeaderRequest = new ExpenseUpdateRequest
                {
                    Id = expenseHeaderItem.entity.Id,
                    CrewId = expenseHeaderItem.CrewId ?? expenseHeaderItem.entity.CrewId,
                    ServiceRecordId = expenseHeaderItem.Service?.CrewServiceId ?? expenseHeaderItem.entity.ServicerecordId,
                    CompanyAccountingId = expenseHeaderItem.Service?.AccountingId,
                    AssignmentDescription = expenseHeaderItem.Service?.DateSummary,
                    VesselId = expenseHeaderItem.Service?.VesselId ?? expenseHeaderItem.entity.VesselId,
                    VesselName = expenseHeaderItem.Service?.VesselName ?? expenseHeaderItem.entity.VesselName,
                    StatusId = expenseHeaderItem.StatusId ?? (int)expenseHeaderItem.Status,
                    Currency = expenseHeaderItem.Currency?.Code ?? expenseHeaderItem.entity.Currency,
                    Comments = expenseHeaderItem.Discription,
                    TotalValue = Convert.ToInt32(expenseHeaderItem.TotalAmount),
                    SubmittedDate = expenseHeaderItem.SubmittedOn,
                    IsCancelled = isCancelled,
                    Fullname = expenseHeaderItem.Entity?.Fullname,
                    PCN = expenseHeaderItem.Entity?.PCN,
                    ExpenseDetails = ExpenseItemViewModel.GetExpenseDetailUpdateRequest(expenseHeaderItem),
                    ActivityId = expenseHeaderItem.ActivityId
                };
                return expenseHeaderRequest;
            }
            else
            {
                return null;
            }
        }
       
        /// <summary>
        /// Maps each status to its short code; any status not listed yields an empty string.
        /// </summary>
        private static string GetExpenseStatusCode(ExpenseStatus statusId)
        {
            switch (statusId)
            {
                case ExpenseStatus.Draft: return "D";
                case ExpenseStatus.Closed: return "S";
                case ExpenseStatus.Cancelled: return "CR";
                case ExpenseStatus.Approved: return "A";
                case ExpenseStatus.Archived: return "P";
                case ExpenseStatus.Return: return "RJ";
                case ExpenseStatus.Processing: return "IP";
                case ExpenseStatus.Verified: return "V";
                case ExpenseStatus.InitialApproved: return "SP";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the key of the first failed check, or null when everything passes. Description,
        /// assignment and currency are checked in that order, then the items only when
        /// validateItems is true.
        /// </summary>
        public string Validate(bool validateItems = false)
        {
            if (!Discription.IsNotNullOrWhiteSpace())
                return "EnterDescription";
            if (Service == null)
                return "PleaseSelectAssignment";
            if (Currency == null)
                return "PleaseSelectCurrency";

            if (validateItems)
            {
                if (Expenses == null || !Expenses.Any())
                {
                    return "AddOneExpenseItem";
                }
                foreach (var itemVM in Expenses)
                {
                    // The amount is split into whole and fractional parts before the item
                    // validates itself. A null amount gives an empty string, which splits into no
                    // parts and leaves Amount1 and Amount2 unchanged.
                    string amount = itemVM.Amount.ToString();
                    char[] delimiters = new char[] { '.' };
                    // The separator is a comma if the formatted amount contains one, otherwise a
                    // dot, so "12.75" and "12,75" both split into "12" and "75".
                    if (!string.IsNullOrWhiteSpace(amount) && amount.Contains(","))
                    {
                        delimiters = new char[] { ',' };
                    }
                    var arrMount = amount.Split(delimiters, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (arrMount != null && arrMount.Count > 0)
                    {
                        // Amount1 takes the whole part, 12 in that example; Amount2 is only set
                        // when a fractional part exists, so "12" leaves it untouched.
                        itemVM.Amount1 = int.Parse(arrMount[0], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                        if (arrMount.Count>1)
                        {
                            itemVM.Amount2 = arrMount[1];
                        }
                    }
                    // The first item that reports an error stops validation and its message is
                    // returned.
                    var error = itemVM.Validate();
                    if (error.IsNotNullOrWhiteSpace())
                        return error;
                }
            }
            return null;
        }
    }

}
