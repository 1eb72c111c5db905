using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Business rule failure reported by the server beside a reply.
    /// </summary>
    public class BusinessException
    {
        public string Code { get; set; }

        public string Message { get; set; }
    }
}
