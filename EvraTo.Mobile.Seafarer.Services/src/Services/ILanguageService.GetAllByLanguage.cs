/*
 * Declares the asynchronous contract for localisation data. Each method takes the token first,
 * then a language and a variation; the two list methods also take an IsLanguageSelector flag.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface ILanguageService
    {
        Task<List<LanguageData>> GetLanguageData(CancellationToken ct, string language, string variation, bool IsLanguageSelector);
        Task<Token> GetLanguageToken(CancellationToken ct, string language, string variation);
        Task<List<LanguageData>> GetLanguageList(CancellationToken ct, string language, string variation, bool IsLanguageSelector);
    }
}
