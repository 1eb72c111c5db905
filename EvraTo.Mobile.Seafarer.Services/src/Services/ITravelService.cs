/*
 * Declares asynchronous travel booking calls: listing from a start date, fetching one by id,
 * sending accept or reject and read-date updates, and fetching Fly2c details for an array of ids.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface ITravelService
    {
        Task<List<TravelResponse>> GetTravelDetails(DateTime fromDate, CancellationToken ct);
        Task<TravelResponse> GetTravelDetailsById(string id, CancellationToken ct);
        Task<bool> AcceptRejectTravelBooking(AcceptRejectTravelBooking acceptRejectTravelBooking, CancellationToken ct);
        Task<bool> UpdateTravelReadDate(TravelReadDate travelReadDate, CancellationToken ct);
        Task<List<Fly2cTravelResponse>> GetFly2CTravelDetails(string[] Tri_Ids, CancellationToken ct);

    }
}
