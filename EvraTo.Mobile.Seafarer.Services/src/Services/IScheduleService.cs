/*
 * Declares the asynchronous contract for calendar and schedule events: listing them, fetching one
 * by id, loading reject reasons, and posting read, accept and reject requests that each report a
 * bool. Every call takes a CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface IScheduleService
    {
        Task<List<ScheduleEvent>> GetScheduleEventList(CancellationToken ct);
        Task<List<CalenderEvent>> GetCalenderEvents(CancellationToken token);
        Task<CalenderEvent> GetCalenderEventId(string Id, CancellationToken token);
        Task<List<EventRejectReason>> GetRejectReason(CancellationToken token);
        Task<bool> MarkAsRead(EventReadReceiptRequest eventCalendarReadReceipt, CancellationToken token);
        Task<bool> SeafarerRequestAccepted(EventUserAcceptRequest eventUserAccept, CancellationToken token);
        Task<bool> SeafarerRequestRejected(EventUserRejectRequest eventUserReject, CancellationToken token);
    }

}
