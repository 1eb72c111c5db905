/*
 * Describes one payslip document by its ETTId, description, file name, end date and vessel name;
 * it is not a SQLite table.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// One payslip document.
    /// </summary>
    public class PayslipDetail
    {
        public string ETTId { get; set; }

        public string ETTDesc { get; set; }

        public string ETT_FileName { get; set; }

        public DateTime? EndDate { get; set; }

        public string VesselName { get; set; }
    }
}
