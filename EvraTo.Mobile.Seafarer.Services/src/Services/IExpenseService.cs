/*
 * Declares the asynchronous contract for crew expense claims, which are made up of headers, detail
 * lines and images. A claim can be saved whole through SaveExpenseAsync, or as a header and its
 * details saved separately. Headers are read by crew id or by header id, and can be updated, sent
 * through UpdateExpenseHeaderOffice or archived.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface IExpenseService
    {
        Task<List<ExpenseCategory>> GetExpenseActivityAsync(CancellationToken token);
        Task<List<ExpenseCategory>> GetExpenseCategoriesAsync(CancellationToken token);
        /// <summary>
        /// The token has a default, so callers may leave it out.
        /// </summary>
        Task<List<ExpenseHeader>> GetExpenseByCrwIdAsync(string crewID, CancellationToken token = default);
        Task<ExpenseHeader> SaveExpenseAsync(AddExpenseRequest request, CancellationToken token);
        Task<ExpenseHeader> SaveExpenseHeaderAsync(AddExpenseHeaderRequest addExpenseHeaderRequest, CancellationToken cancellationToken);
        Task<ExpenseDetail> SaveExpenseDetailsAsync(AddExpenseDetailRequest addExpenseRequestDetailList, CancellationToken cancellationToken);
        /// <summary>
        /// The image id is an int.
        /// </summary>
        Task<Stream> GetExpenseImageByIdAsync(int Id, CancellationToken cancellationToken);
        Task<ExpenseHeader> UpdateExpenseHeaderAsync(UpdateExpenseHeaderRequest updatecontract, CancellationToken cancellationToken = default);
        /// <summary>
        /// Archives by an int header id and returns Result&lt;bool&gt; rather than a bare bool.
        /// </summary>
        Task<Result<bool>> MarkArchiveExpenseHeaderAsync(int headerId, CancellationToken cancellationToken = default);
        Task<ExpenseUpdateRequest> UpdateExpenseHeaderOffice(ExpenseUpdateRequest updatecontract, CancellationToken cancellationToken);
        /// <summary>
        /// Updates take a list of detail requests, but the delete below takes a single one; both
        /// return one ExpenseDetail.
        /// </summary>
        Task<ExpenseDetail> UpdateExpenseDetailAsync(List<UpdateExpenseDetailRequest> addExpenseRequestDetailList, CancellationToken cancellationToken);
        Task<ExpenseDetail> DeleteExpenseDetailItemAsync(UpdateExpenseDetailRequest addExpenseRequestDetail, CancellationToken cancellationToken);
        Task<ExpenseImage> UpdateExpenseImageAsync(UpdateExpenseImageRequest UpdateExpenseImageRequest, CancellationToken cancellationToken);
        /// <summary>
        /// Takes the header id as a string, while MarkArchiveExpenseHeaderAsync takes it as an int.
        /// </summary>
        Task<ExpenseHeader> GetExpenseByHeaderIdAsync(string headerId, CancellationToken token);
    }
}
