/*
 * Wraps one expense line for binding. It is created either empty for a new line or from a stored
 * ExpenseDetail by GetExpenseItemViewModel, and it is turned back into add, update or batch update
 * requests. The editable setters mark IsDirty, and the factory clears that flag after loading so
 * that only later edits count. Validate has to run before a request is built from user input,
 * because it is the step that merges the whole and fractional amount fields into Amount. The edit
 * command passes the parent header and the chosen item to a navigation delegate that is assigned
 * from outside.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    public class ExpenseItemViewModel : BindableBase
    {
        /// <summary>
        /// This is assigned by the owner of the item, and while it is null the edit command does
        /// nothing.
        /// </summary>
        public NavigateAddExpenseItemDelegate NavigateEditExpense;

        /// <summary>
        /// This is passed as the first argument to NavigateEditExpense whenever the edit command
        /// runs.
        /// </summary>
        private readonly ExpenseHeaderViewModel Parent;
        private string discription;
        private ExpenseCategory category;

        private ExpenseCategory activity;

        private ExpenseStatus status;
        private double? amount;
        private int? amount1;
        private DateTime? createdOn;
        private ObservableCollection<AddExpenseImageRequest> attachmentDetails;
        private Currency currency;
        private DelegateCommand<ExpenseItemViewModel> _navigateEditExpenseCommand;
        private string statusCode;
        private string strAmount;
        private string strAmount1;
        private string strAmount2;
        private bool hasAttachment;
        private decimal exchangeRate;
        private string exchangeRateDisplay;
        private bool showExchangeRate;

        public DateTime? RejectedOn { get; set; }
        public string RejectionDescription { get; set; }
        public int? RejectionId { get; set; }
        public string OfficeNotes { get; set; }
        public int? CorrectionId { get; set; }
        public string CorrectionDescription { get; set; }
        public string Notes { get; set; }


        public DateTime ExpenseDate { get; set; }

        /// <summary>
        /// Each editable setter sets IsDirty after SetProperty whatever SetProperty returns, so
        /// assigning an unchanged value still marks the item dirty.
        /// </summary>
        public string Discription { get => discription; set 
            {
                SetProperty(ref discription, value);
                IsDirty = true;
            } }
        public ExpenseCategory Category { get => category; set 
            {
                SetProperty(ref category, value);
                IsDirty = true;

            } }

        public new ExpenseCategory Activity { get => activity; set 
            {
                SetProperty(ref activity, value);
                IsDirty = true;

            } }

        /// <summary>
        /// Status does not mark the item dirty. It raises notices for IsApproved, IsRejected and
        /// IsCorrectionRequired because their getters read Status.
        /// </summary>
        public new ExpenseStatus Status
        {
            get => status;
            set
            {
                SetProperty(ref status, value);
                RaisePropertyChanged(nameof(IsApproved));
                RaisePropertyChanged(nameof(IsRejected));
                RaisePropertyChanged(nameof(IsCorrectionRequired));
            }
        }
        /// <summary>
        /// The text is null when Amount is null, and a missing currency formats with an empty code,
        /// so 12.5 gives "12.50 " with a trailing space.
        /// </summary>
        public string AmountText => Amount?.ToCurrencyString(Currency?.Code ?? String.Empty);

        public DateTime? CreatedOn { get => createdOn; set => SetProperty(ref createdOn, value); }
        public ObservableCollection<AddExpenseImageRequest> AttachmentDetails { get => attachmentDetails; set => SetProperty(ref attachmentDetails, value); }

        public bool IsRejected => Status == ExpenseStatus.Rejected;
        public bool IsCorrectionRequired => Status == ExpenseStatus.CorrectionRequired;

        public new bool IsNew { get => isNew; set => SetProperty(ref isNew, value); }
        public Currency Currency { get => currency; set 
            {
                SetProperty(ref currency, value);
                IsDirty = true;

            } }
        public double? Amount { get => amount; set 
            {
                SetProperty(ref amount, value);
                IsDirty = true;

            } }
        /// <summary>
        /// Amount1 holds the whole units and Amount2 holds the digits typed after the decimal
        /// point, and Validate combines them into Amount.
        /// </summary>
        public int? Amount1 { get => amount1; set 
            {
                SetProperty(ref amount1, value);
                IsDirty = true;

            } }
        public string Amount2 { get => strAmount2; set 
            {
                SetProperty(ref strAmount2, value);
                IsDirty = true;

            } }
        public string StatusCode { get => statusCode; set 
            {
                SetProperty(ref statusCode, value); 
            } }
        public bool HasAttachment { get => hasAttachment; set => SetProperty(ref hasAttachment, value); }
        public decimal ExchangeRate { get => exchangeRate; set => SetProperty(ref exchangeRate, value); }
        /// <summary>
        /// Both getters derive from ExchangeRate. The display is the rate with two decimals, so
        /// 1.2345 gives "1.23", and ShowExchangeRate is true only for a rate above zero.
        /// </summary>
        public string ExchangeRateDisplay { get => ExchangeRate.ToString("0.00"); set => SetProperty(ref exchangeRateDisplay, value); }
        public bool ShowExchangeRate { get => ExchangeRate > decimal.Zero; set => SetProperty(ref showExchangeRate, value); }

        /// <summary>
        /// IsEnable and CanEdit follow the same rule: an item can be changed only when it is Draft
        /// or CorrectionRequired.
        /// </summary>
        public bool IsEnable => Status == ExpenseStatus.Draft|| Status == ExpenseStatus.CorrectionRequired ;
        public bool IsApproved => Status == ExpenseStatus.Approved;
        public bool CanEdit => Status == ExpenseStatus.Draft || Status == ExpenseStatus.CorrectionRequired;
        /// <summary>
        /// The command is created once, on first access. When no navigation delegate is set, a
        /// completed task is awaited instead.
        /// </summary>
        public DelegateCommand<ExpenseItemViewModel> NavigateEditExpenseCommand => _navigateEditExpenseCommand ?? (_navigateEditExpenseCommand = new DelegateCommand<ExpenseItemViewModel>(async (obj) => await (NavigateEditExpense?.Invoke(Parent, obj) ?? Task.CompletedTask)));
        /// <summary>
        /// CategoryId and Entity are set only by GetExpenseItemViewModel, so for an item made by
        /// the constructor both stay null.
        /// </summary>
        public int? CategoryId { get; private set; }
        public ExpenseDetail Entity { get; private set; }

        public bool IsDirty { get; set; }

        private bool isRejected = false;
        private bool isCorrectionRequired = false;
        /// <summary>
        /// isNew starts true, so an item made by the constructor counts as new, and the factory
        /// sets it to false.
        /// </summary>
        private bool isNew = true;


        public ExpenseItemViewModel(ExpenseHeaderViewModel expenseHeader)
        {
            Parent = expenseHeader;
        }

        /// <summary>
        /// Maps a stored detail into a view model. item.StatusId must have a value for the cast,
        /// and item.ExpenseImages must not be null for the loop. Category comes from the fixed id
        /// table below, so an unknown id leaves Category null, which Validate rejects later.
        /// </summary>
        public static ExpenseItemViewModel GetExpenseItemViewModel(ExpenseDetail item, ExpenseHeaderViewModel expenseHeader)
        {
            var viewModel = new ExpenseItemViewModel(expenseHeader)
                {
                    Amount = item.Value,
                    Discription = item.Description,
                    Category = GetExpenseCategory(item.CategoryId),
                    CategoryId = item.CategoryId,
                    Status = (ExpenseStatus)item.StatusId.Value,
                    StatusCode = GetExpenseStatusCode((ExpenseStatus)item.StatusId.Value),
                    Currency = new Currency { Code = item.Currency },
                    IsNew = false,
                    CreatedOn = expenseHeader.CreatedOn,
                    Entity = item,
                    AttachmentDetails = new ObservableCollection<AddExpenseImageRequest>(),
                    ExchangeRate = item.ExchangeRate ?? decimal.Zero,
                    RejectedOn = item.RejectedOn,
                    RejectionDescription = item.RejectionDescription,
                    CorrectionDescription = item.CorrectionDescription,
                    CorrectionId = item.CorrectionId,
                    RejectionId = item.RejectionId,
                    OfficeNotes = item.OfficeNotes,
                    Notes = item.Notes
                };
            foreach (var image in item.ExpenseImages)
            {
                viewModel.AttachmentDetails.Add(AddExpenseImageRequest.GetAddExpenseImageRequest(image));
            }
            // The object initializer runs the dirty-marking setters, so the flag is cleared last
            // and a freshly loaded item starts clean.
            viewModel.IsDirty = false;
            return viewModel;
        }

        /// <summary>
        /// Only the ids 1, 2 and 4 are known, and any other id or null gives null. Each call builds
        /// a new instance.
        /// </summary>
        private static ExpenseCategory GetExpenseCategory(int? categoryId)
        {
            switch (categoryId)
            {
                case 1:
                    return new ExpenseCategory { Id = 1, Name = "General" };
                case 2:
                    return new ExpenseCategory { Id = 2, Name = "Training" };
                case 4:
                    return new ExpenseCategory { Id = 4, Name = "Travel" };
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Maps each listed status to a short code, for example CorrectionRequired to "CR", and any
        /// other value gives an empty string.
        /// </summary>
        private static string GetExpenseStatusCode(ExpenseStatus statusId)
        {
            switch (statusId)
            {
                case ExpenseStatus.Draft:
                    return "D";
                case ExpenseStatus.Submited:
                    return "S";
                case ExpenseStatus.CorrectionRequired:
                    return "CR";
                case ExpenseStatus.Approved:
                    return "A";
                case ExpenseStatus.Paid:
                    return "P";
                case ExpenseStatus.Rejected:
                    return "RJ";
                case ExpenseStatus.InProcess:
                    return "IP";
                case ExpenseStatus.InReview:
                    return "V";
                case ExpenseStatus.Forwarded:
                    return "SP";
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the request for a new detail. item must not be null, because Amount and the other
        /// members are read without a null check, and a null Amount is sent as 0. A null result
        /// leaves ExpenseHeaderId null.
        /// </summary>
        public static AddExpenseDetailRequest GetAddExpenseDetailRequest(ExpenseItemViewModel item, ExpenseHeader result)
        {
            return new AddExpenseDetailRequest
            {
                Description = item?.Discription,
                Value = item.Amount ?? 0,
                CategoryId = item.Category?.Id,
                ActivityId =item.Activity?.Id,
                StatusId = (int)item.Status,
                Currency = item.Currency?.Code,
                ExpenseHeaderId = result?.Id,
                ExpenseImages = item.AttachmentDetails?.ToList(),
                ExpenseDate = item.ExpenseDate
            };
        }

        /// <summary>
        /// Builds the update for an existing detail. Id, CategoryId and ExpenseHeaderId come from
        /// the stored entity rather than the edited item, the country code is fixed, and a missing
        /// header id is sent as 0. Both entity and item must not be null.
        /// </summary>
        public static UpdateExpenseDetailRequest GetUpdateExpenseDetailRequest(ExpenseItemViewModel item, ExpenseDetail entity)
        {
            return new UpdateExpenseDetailRequest()
            {
                Id = entity.Id,
                Description = item?.Discription,
                Value = item.Amount ?? 0,
                CountryCode = "IND",
                CategoryId = entity?.CategoryId,
                StatusId = (int)item.Status,
                Currency = item.Currency?.Code,
                ExpenseHeaderId = entity.ExpenseHeaderId ?? 0,
                ExpenseDate = item.ExpenseDate

            };
        }

        /// <summary>
        /// Returns one update entry per expense of the header, or null when there are none, so
        /// callers must handle null rather than an empty list.
        /// </summary>
        public static List<ExpenseDetailUpdateRequest> GetExpenseDetailUpdateRequest(ExpenseHeaderViewModel expenseHeaderItem)
        {
            List<ExpenseDetailUpdateRequest> updateRequestItem = new List<ExpenseDetailUpdateRequest>();
            if (expenseHeaderItem.Expenses != null && expenseHeaderItem.Expenses.Count > 0)
            {
                foreach (var item in expenseHeaderItem.Expenses)
                {
                    var expenseImages = new List<AddExpenseImageRequest>();
                    // For items with a stored id, that id is written onto each attachment object
                    // held by the view model itself. Every branch loops over AttachmentDetails, so
                    // it must not be null for any item.
                    if (item.Entity?.Id != null && item.AttachmentDetails != null && item.AttachmentDetails.Count > 0)
                    {
                        foreach (var image in item.AttachmentDetails)
                        {
                            image.ExpenseDetailId = item.Entity.Id;
                            expenseImages.Add(image);
                        }
                    }
                    else
                    {
                        foreach (var image in item.AttachmentDetails)
                        {
                            expenseImages.Add(image);
                        }
                    }
                    updateRequestItem.Add( new ExpenseDetailUpdateRequest()
                    {
                        Id = item.Entity?.Id,
                        Description = item?.Discription,
                        Value = item.Amount ?? 0,
                        CategoryId = item.Category?.Id,
                        ActivityId = item.Activity?.Id,
                        Currency = item.Currency?.Code,
                        ExpenseHeaderId = expenseHeaderItem.Entity?.Id,
                        ExpenseDate = item.Entity?.ExpenseDate is null ? item.ExpenseDate : item.Entity.ExpenseDate,
                        ExpenseImages = expenseImages?.Count > 0 ? expenseImages : null,
                        StatusId = (int)item.Status
                    });
                }
            }

            if (updateRequestItem.Count < 1)
                return null;
            return updateRequestItem;
        }

        /// <summary>
        /// Returns a key naming the first check that fails, or null when all checks pass. The
        /// checks run in this order: description, category, date, amount, currency.
        /// </summary>
        public string Validate()
        {
            if (!Discription.IsNotNullOrWhiteSpace())
                return "EnterDescription";

            if (Category is null)
                return "PleaseSelectCategory";

            // A date later than the current local time fails, including a later hour today, while
            // an unset ExpenseDate is DateTime.MinValue and passes.
            if (ExpenseDate > DateTime.Now)
            {
                return "ExpenseDateValidationMessage";
            }

            // Only the whole part is checked here, so a value of 0 with digits in Amount2, such as
            // 0.50, is rejected.
            if (!Amount1.HasValue || Amount1 <= 0)
                return "PleaseEnterAmount";

            // Joins the whole part and the fractional digits into Amount. For example, Amount1 =
            // 12 and Amount2 = "5" give "0.5", so Amount is 12.5. Amount2 = "05" gives 12.05.
            try
            {
                if (string.IsNullOrWhiteSpace(Amount2))
                    Amount2 = "0";
                string fractionText = "0." + Amount2;
                // If Amount2 cannot be parsed, for example when it holds letters, the exception is
                // caught, Amount keeps its earlier value and validation continues.
                double fraction = double.Parse(fractionText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                Amount = Amount1 + fraction;
                RaisePropertyChanged(nameof(Amount));
                // AmountText is computed from Amount, so it needs its own change notice to
                // refresh.
                RaisePropertyChanged(nameof(AmountText));
            }
            catch (Exception ex)
            {

            }

            // The currency check comes after the merge, so Amount is already updated even when
            // this check fails.
            if (Currency is null)
                return "PleaseSelectCurrency";

            return null;
        }
    }
}
