using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Request to e-mail one payslip to the crew member.
    /// </summary>
    public class EmailPayslipDetail
    {
        public string ETTId { get; set; }

        public DateTime? EndDate { get; set; }

        public string Email { get; set; }

        public string Filename { get; set; }
    }
}
