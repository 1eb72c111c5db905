/*
 * Describes one image attached to an expense line, sent as a Base64 string. CreatedOn, Key,
 * FilePath and IsNew carry JsonIgnore and are never written to JSON. Two static helpers build
 * requests from an ExpenseImage.
 */
using Newtonsoft.Json;
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AddExpenseImageRequest
    {
        public int? ImageSequence { get; set; }
        public long? FileSize { get; set; }
        public string Filename { get; set; }
        public string FileType { get; set; }
        public string Notes { get; set; }
        public int ExpenseDetailId { get; set; }
        public string Base64File{ get; set; }
        [JsonIgnore]
        public DateTime? CreatedOn { get; set; }
        /// <summary>
        /// Private setter: only code in this class, such as the factory below, can fill Key.
        /// </summary>
        [JsonIgnore]
        public string Key { get; private set; }
        /// <summary>
        /// Also a private setter, but unlike Key it is written to JSON.
        /// </summary>
        public int? Id { get; private set; }
        [JsonIgnore]
        public string FilePath { get; set; }
        [JsonIgnore]
        public bool IsNew { get; set; }
        /// <summary>
        /// Copies metadata from an ExpenseImage but not the file content, so Base64File stays null
        /// and ImageSequence unset. A null expenseImage throws NullReferenceException.
        /// </summary>
        public static AddExpenseImageRequest GetAddExpenseImageRequest(ExpenseImage expenseImage)
        {
            return new AddExpenseImageRequest() { CreatedOn = expenseImage.CreatedOn,
                Filename = expenseImage.DisplayFilename,
                Key = expenseImage.FileKey,
                Notes = expenseImage.Notes,
                FileSize = expenseImage.FileSize,
                FileType = expenseImage.FileType,
                ExpenseDetailId = expenseImage.ExpenseDetailId, Id = expenseImage.Id };
        }
        /// <summary>
        /// Builds an update that always marks the image cancelled, carrying only Notes,
        /// ExpenseDetailId and Id.
        /// </summary>
        public static UpdateExpenseImageRequest GetUpdateExpenseImageRequest(ExpenseImage expenseImage)
        {
            return new UpdateExpenseImageRequest() { Notes = expenseImage.Notes , IsCancelled = true, ExpenseDetailId = expenseImage.ExpenseDetailId , Id = expenseImage.Id };
        }
        public bool IsCancelled { get; set; } = false;
    }
}
