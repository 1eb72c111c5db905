/*
 * Checks the auto-complete filters by calling Filter directly with an item and search text. Each
 * case pairs a match found anywhere in the item's text, in any case, with a miss. Every call
 * passes CompletionMode.StartsWith, yet mid-text searches such as "HEATH" and "room" still match,
 * so the filters do not apply that mode.
 */
using EvraTo.Mobile.Seafarer.Filter;
using EvraTo.Mobile.Seafarer.Models;
using Telerik.XamarinForms.Input.AutoComplete;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.SharedApp
{
    /// <summary>
    /// The search rules of the auto-complete pickers: a case-insensitive match anywhere in the
    /// shown text of items of the picker's own type.
    /// </summary>
    public class FilterTests
    {
        [Fact]
        public void AirportsMatchOnCodeOrName()
        {
            var airport = new AirportDetails { Id = "LHR", AirportName = "London Heathrow" };
            // A lower-case search matches the upper-case code, and the next line matches part of
            // the name, so both fields are searched.
            Assert.True(new AirportFilter().Filter(airport, "lhr", CompletionMode.StartsWith));
            Assert.True(new AirportFilter().Filter(airport, "HEATH", CompletionMode.StartsWith));
            Assert.False(new AirportFilter().Filter(airport, "paris", CompletionMode.StartsWith));
        }

        [Fact]
        public void CountriesMatchOnDescription()
        {
            var country = new CountriesResponse { Description = "United Kingdom" };
            Assert.True(new CountryFilter().Filter(country, "kingdom", CompletionMode.StartsWith));
            // An item with no description does not match, even for an empty search.
            Assert.False(new CountryFilter().Filter(new CountriesResponse(), "", CompletionMode.StartsWith));
        }

        [Fact]
        public void DocumentTypesMatchOnName()
        {
            var documentType = new DocumentTypeResponses { Name = "Passport" };
            Assert.True(new DocumentTypeFilter().Filter(documentType, "PASS", CompletionMode.StartsWith));
            // The text would match, but a CountriesResponse is not a document type, so the filter
            // rejects items of other types.
            Assert.False(new DocumentTypeFilter().Filter(new CountriesResponse { Description = "Passport" }, "pass", CompletionMode.StartsWith));
        }

        [Fact]
        public void SitesMatchOnDescription()
        {
            var site = new Locations { Description = "Engine room" };
            Assert.True(new SiteFilter().Filter(site, "room", CompletionMode.StartsWith));
            Assert.False(new SiteFilter().Filter(site, "deck", CompletionMode.StartsWith));
        }
    }
}
