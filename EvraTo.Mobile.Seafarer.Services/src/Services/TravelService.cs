using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Travel bookings of the crew member from the web framework API under api/travel.
    /// SecurityException and WebException reach the caller; any other failure gives null or
    /// false.
    /// </summary>
    public class TravelService : ITravelService
    {
        private readonly ISecurityService _securityService;

        public TravelService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        private Dictionary<string, string> Token => new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } };

        /// <summary>
        /// Bookings departing on or after fromDate.
        /// </summary>
        public async Task<List<TravelResponse>> GetTravelDetails(DateTime fromDate, CancellationToken ct)
        {
            return await Call(() => RestServiceCall<TravelResponse>.GetList($"{ApiUriConstants.WebFrameworkApiBaseUri}api/travel?fromDate={fromDate:yyyy-MM-dd}", ct, null, Token));
        }

        public async Task<TravelResponse> GetTravelDetailsById(string id, CancellationToken ct)
        {
            return await Call(() => RestServiceCall<TravelResponse>.GetObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/travel/{id}", ct, null, Token));
        }

        public async Task<bool> AcceptRejectTravelBooking(AcceptRejectTravelBooking acceptRejectTravelBooking, CancellationToken ct)
        {
            return await Call(() => RestServiceCall<bool>.PostFetchObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/travel/acceptreject", acceptRejectTravelBooking, ct, null, Token));
        }

        public async Task<bool> UpdateTravelReadDate(TravelReadDate travelReadDate, CancellationToken ct)
        {
            return await Call(() => RestServiceCall<bool>.PostFetchObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/travel/readdate", travelReadDate, ct, null, Token));
        }

        public async Task<List<Fly2cTravelResponse>> GetFly2CTravelDetails(string[] Tri_Ids, CancellationToken ct)
        {
            return await Call(() => RestServiceCall<Fly2cTravelResponse>.PostFetchList($"{ApiUriConstants.WebFrameworkApiBaseUri}api/travel/fly2c", Tri_Ids, ct, null, Token));
        }

        private static async Task<T> Call<T>(Func<Task<T>> request)
        {
            try
            {
                return await request();
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
