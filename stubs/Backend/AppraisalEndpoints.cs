// Part of the backend stand-in for the app's REST servers: the crew member's appraisals (wf/api/crew/appraisal).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Appraisals, newest first, and the crew member's answer to one: accepting records the
    /// agreement (its comment and device details) and sends it on to office review; rejecting
    /// marks it rejected. Only an appraisal still awaiting the answer ("With Master" or "Status
    /// Check") takes one.
    /// </summary>
    public static class AppraisalEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/crew/appraisal", (HttpContext ctx) => Store.Json(new JsonArray(CrewEndpoints.List(Store.User(ctx), "appraisals")
                .OrderByDescending(a => Store.Date(a["ReportDate"])).Select(a => a.DeepClone()).ToArray())));
            app.MapGet("wf/api/crew/appraisal/legacy", (HttpContext ctx) => Store.Json(ProfileEndpoints.Part(Store.User(ctx), "legacyAppraisals", true)));
            app.MapPost("wf/api/crew/appraisal/{answer:regex(^(accept|reject)$)}", async Task<IResult> (HttpContext ctx, string answer) =>
            {
                var body = await Store.Body(ctx);
                var appraisal = CrewEndpoints.List(Store.User(ctx), "appraisals").FirstOrDefault(a => (string)a["AppraisalId"] == Store.Str(body, "Id"));
                if (appraisal == null)
                {
                    return Store.NotFound("The appraisal");
                }
                if ((bool?)appraisal["IsAgreedBySeaferer"] == true || !new[] { "With Master", "Status Check" }.Contains((string)appraisal["AppraisalStatus"]))
                {
                    return Store.Invalid("Id", "The appraisal was already answered.");
                }
                if (string.IsNullOrWhiteSpace(Store.Str(body, "Comment")))
                {
                    return Store.Invalid("Comment", "A comment is required.");
                }
                appraisal["AppraiseeComment"] = Store.Str(body, "Comment");
                if (answer == "accept")
                {
                    appraisal["IsAgreedBySeaferer"] = true;
                    appraisal["SeafererAgreedOnDate"] = DateTime.UtcNow;
                    appraisal["SeafarerAgreedOnMetaData"] = body.DeepClone();
                    appraisal["AppraisalStatus"] = "Awaiting Office Review";
                    appraisal["AppraisalStatusShortCode"] = "AOR";
                }
                else
                {
                    appraisal["AppraisalStatus"] = "Rejected";
                    appraisal["AppraisalStatusShortCode"] = "REJ";
                }
                return Store.Json(appraisal);
            });
        }
    }
}
