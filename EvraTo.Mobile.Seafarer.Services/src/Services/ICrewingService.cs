/*
 * Declares the asynchronous contract for crew availability, pencilled assignments and a
 * nationality lookup. Pencilled assignments are listed through a PencilledInput filter, then
 * accepted, rejected or marked read by string id.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface ICrewingService
    {
        Task<AvailabilityResponse> GetAvailabilityDetails(CancellationToken ct);
        /// <summary>
        /// Returns the same AvailabilityResponse type as the read, so one model serves both calls.
        /// </summary>
        Task<AvailabilityResponse> UpdateAvailabilityDetails(AvailabilityInput availabilityInput, CancellationToken ct);
        Task<List<PencilledAssignments>> GetPencilledAssignments(PencilledInput status, CancellationToken ct);
        /// <summary>
        /// Accept, reject and mark-as-read all return AcceptRejectPencilledAssignmentResponse.
        /// </summary>
        Task<AcceptRejectPencilledAssignmentResponse> AcceptPencilledAssignments(string id, AcceptPencilledInput note, CancellationToken ct);
        Task<AcceptRejectPencilledAssignmentResponse> RejectPencilledAssignments(string id, RejectPencilledInput note, CancellationToken ct);
        Task<List<RejectReason>> GetPencilledAssignmentsRejectReasons(CancellationToken ct);
        Task<AcceptRejectPencilledAssignmentResponse> PencilledAssignmentsReadByseafarer(string id, CancellationToken ct);
        Task<List<Lookup>> GetNationalities(CancellationToken ct);
    }
}
