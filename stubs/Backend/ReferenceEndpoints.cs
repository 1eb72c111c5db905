// Part of the backend stand-in for the app's REST servers: reference lists and safety look-ups (wf/, marine/, ssmarine/, ssmarineoffice/).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The lists that are the same for every crew member, read from the `reference` part of the
    /// seed: countries, states, airports, look-ups, and the safety-observation look-ups.
    /// </summary>
    public static class ReferenceEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            var reference = store.Data["reference"];
            // Route -> seed list, for the plain lists.
            var lists = new (string Route, string Name)[]
            {
                ("wf/api/countries", "countries"),
                ("wf/api/hazocc/locationlist", "locations"),
                ("wf/api/reference/crewsafetyrules", "safetyRules"),
                ("wf/api/reference/PotentialConsequences", "potentialConsequences"),
                ("ssmarine/api/V1.0/HazOcc/GetHazoccReportTypes", "vesselReportTypes"),
                ("ssmarineoffice/api/V1.0/OfficeHazOcc/GetOfficeHazoccReportTypes", "officeReportTypes"),
                ("wf/api/reference/maritalstatus", "maritalStatus"),
                ("wf/api/reference/haircolour", "hairColour"),
                ("wf/api/reference/eyecolour", "eyeColour"),
                ("wf/api/reference/bloodgroup", "bloodGroup"),
                ("wf/api/reference/currency", "currency"),
                ("wf/api/reference/CovidVaccineProvider", "vaccineProviders"),
                ("wf/api/reference/CovidVaccineType", "vaccineTypes"),
                ("wf/api/crew/Gender", "genders"),
                ("wf/api/crew/RelationshipTypes", "relationshipTypes"),
                ("wf/api/notifications/categories", "notificationCategories")
            };
            foreach (var (route, name) in lists)
            {
                app.MapGet(route, () => Store.Json(name == "countries" ? store.Data["countries"] : reference[name]));
            }

            app.MapGet("wf/api/reference/statecodes/{countryId}", (string countryId) =>
                Store.Json(reference["states"][countryId] ?? new JsonArray()));
            app.MapGet("wf/api/reference/jotformForms/{id}", (string id) =>
            {
                var form = reference["jotForms"]?.AsArray().FirstOrDefault(f => (string)f["Id"] == id);
                return form == null ? Store.NotFound("The form") : Store.Json(form.DeepClone());
            });

            app.MapGet("wf/api/reference/airport/{country}", (string country) => Store.Json(new JsonArray(reference["airports"].AsArray()
                .Where(a => string.Equals((string)a["CountryId"], country, StringComparison.OrdinalIgnoreCase)).Select(a => a.DeepClone()).ToArray())));

            app.MapGet("wf/api/reference/AllotmentBankCodeType/{type}", (string type) =>
                Store.Json(reference["bankCodeTypes"][type] ?? new JsonArray()));

            app.MapGet("wf/api/reference/hazocc/incman/classification", (bool? isOffice) => Store.Json(new JsonArray(reference["classifications"].AsArray()
                .Where(c => isOffice == null || (bool)c["IsOffice"] == isOffice).Select(c => c.DeepClone()).ToArray())));

            // The body is the JSON string of a code group: NMOP (operations), DCSA (unsafe acts), DASC (unsafe conditions).
            app.MapPost("marine/api/v1/HazOcc/IncidentStatCodes", async (HttpContext ctx) =>
            {
                var code = (await Store.Body(ctx)) is JsonValue v && v.TryGetValue(out string text) ? text : null;
                var codes = code == null ? null : reference["incidentStatCodes"][code];
                return codes == null ? Store.Invalid("code", "Unknown incident statistic code group.") : Store.Json(codes);
            });
        }
    }
}
