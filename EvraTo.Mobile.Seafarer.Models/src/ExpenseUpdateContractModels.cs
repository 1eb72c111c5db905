/*
 * Defines the request shapes for updating an expense: an ExpenseUpdateRequest header holds a list
 * of ExpenseDetailUpdateRequest lines, and each line holds its own list of images.
 * ExpenseImageUpdateRequest carries one image's file content as a Base64 string with its sequence,
 * size and type.
 */
using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class ExpenseUpdateRequest
    {
        public int Id { get; set; }

        public List<ExpenseDetailUpdateRequest> ExpenseDetails { get; set; }

        public string Fullname { get; set; }

        public string RecordOrigin { get; set; }

        public string CrewId { get; set; }

        public string PCN { get; set; }

        public string AccountingId { get; set; }

        public string ServiceRecordId { get; set; }

        public string AssignmentDescription { get; set; }

        public string VesselId { get; set; }

        public string VesselName { get; set; }

        public int StatusId { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// TotalValue is an int, whereas each line's Value is a double.
        /// </summary>
        public int TotalValue { get; set; }

        public string Currency { get; set; }

        public DateTime? SubmittedDate { get; set; }

        public int? PaymentType { get; set; }

        public string PaymentMethodId { get; set; }

        public bool IsCancelled { get; set; }

        public int? ActivityId { get; set; }

        public string RankId { get; set; }

        public string RankShortCode { get; set; }

        public string CompanyAccountingId { get; set; }

        public DateTime? CreatedOn { get; set; }
    }

    public class ExpenseDetailUpdateRequest
    {
        /// <summary>
        /// Id, CategoryId, ActivityId, StatusId and ExpenseHeaderId are nullable on a line, so a
        /// line can be sent without them, while ExpenseDate is a plain DateTime and always has a
        /// value.
        /// </summary>
        public int? Id { get; set; }

        public int? CategoryId { get; set; }

        public int? ActivityId { get; set; }

        public string AccountId { get; set; }

        public string AccountDescription { get; set; }

        public DateTime ExpenseDate { get; set; }

        public DateTime? RejectedOn { get; set; }

        public string Description { get; set; }

        public double Value { get; set; }

        public string Currency { get; set; }

        public string UserNotes { get; set; }

        public int? StatusId { get; set; }

        public bool IsCancelled { get; set; }

        /// <summary>
        /// The images of a line are typed as AddExpenseImageRequest, not as the
        /// ExpenseImageUpdateRequest declared below.
        /// </summary>
        public List<AddExpenseImageRequest> ExpenseImages { get; set; }

        public int? ExpenseHeaderId { get; set; }

        public string CompanyAccountingId { get; set; }

        public string CompanyAccountingDescription { get; set; }

        public int? CompanyAccountingType { get; set; }

        public string ChartHeaderId { get; set; }
    }

    public class ExpenseImageUpdateRequest
    {
        public int Id { get; set; }

        /// <summary>
        /// Base64File holds the whole file encoded as Base64 text, so the request body grows by
        /// about a third over the raw file size.
        /// </summary>
        public string Base64File { get; set; }

        public int ImageSequence { get; set; }

        /// <summary>
        /// FileSize is an int here, whereas ExpenseImage stores it as a nullable long.
        /// </summary>
        public int FileSize { get; set; }

        public string Filename { get; set; }

        public string FileType { get; set; }

        public int ExpenseDetailId { get; set; }

        public string Notes { get; set; }

        public bool IsCancelled { get; set; }
    }
}
