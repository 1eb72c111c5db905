/*
 * Envelopes for service replies. Result wraps one payload with a count, a success flag and an
 * optional Error. PagedList carries one page of items along with its paging figures.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models.Common
{
    public class Error
    {
        public string PropertyName { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class PagedList<T>
    {
        public List<T> Result { get; set; }
        public int Count { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public int TotalItems { get; set; }
        public int TotalPages { get; set; }
    }

    public class Result<T>
    {
        public T Results { get; set; }
        public int? Count { get; set; } = 0;
        /// <summary>
        /// A new Result counts as successful with a Count of zero until the caller changes either
        /// one.
        /// </summary>
        public bool Success { get; set; } = true;

        public Error Error { get; set; }
    }
}
