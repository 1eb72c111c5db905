/*
 * Holds the content type, user-facing error texts and JSON settings shared by the REST helpers. It
 * also turns an error response body into an Exception whose Data collection carries the server's
 * messages.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace EvraTo.Mobile.Seafarer.Services.Helpers
{
    public static class RestSupport
    {
        public const string ContentTypeJson = "application/json";

        public const string ServiceSecWarning = "User session has expired";
        public const string ServiceUnavailable = "The web service is currently unavailable";
        public const string ServiceResourceNotFound = "The web service resource not found on server";
        public const string ServiceForbidden = "You do not have right to performs this action";
        public static Exception CreateExceptionFromResponseErrors(HttpResponseMessage response)
        {
            // Reads the body synchronously with .Result, so the calling thread blocks until the
            // content has been read.
            var msgResult = response.Content.ReadAsStringAsync().Result;
            

            // A plain-text body such as "Property X was missing or invalid" becomes the exception
            // message as it is.
            if (msgResult.StartsWith("Property") && msgResult.EndsWith("was missing or invalid"))
            {
                return new Exception(msgResult);
            }


            // Template for DeserializeAnonymousType that matches {"Message": ..., "ModelState":
            // {field: [messages]}}.
            var definition = new { Message = "", ModelState = new Dictionary<string, string[]>() };
            var validationToast = JsonConvert.DeserializeAnonymousType(msgResult, definition);

            var ex = new Exception();
            if (validationToast.ModelState != null)
            {
                // Each field's messages are joined with ". ", so {"Email":["Required","Too long"]}
                // gives "Required. Too long".
                var msgs = validationToast.ModelState.Select(kvp => string.Join(". ", kvp.Value));
                var msgsList = msgs as IList<string> ?? msgs.ToList();

                for (var i = 0; i < msgsList.Count(); i++)
                {
                    // Data keys are the integers 0 to n-1, in the dictionary's order.
                    ex.Data.Add(i, msgsList.ElementAt(i));
                }

            }
            else
            {
                // With no ModelState, the body is read as a flat string-to-string JSON object, and
                // each pair is copied into Data under its own key.
                var msgStr = JsonConvert.DeserializeObject<Dictionary<string, string>>(msgResult);
                foreach (var key in msgStr)
                {
                    ex.Data.Add(key.Key, key.Value);
                }
            }
            return ex;
        }

        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

    }

}
