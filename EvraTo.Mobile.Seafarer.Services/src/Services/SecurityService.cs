/*
 * Wraps the app's calls to its token, user, consent, compliance and safety-reporting web APIs
 * behind one service that also holds the current session token. Token is the shared state: the
 * constructor loads it from the stored "vsid" setting, CreateSession and RefreshSession replace
 * it, and EndSession and SessionExpired clear it. Nearly every authorized request copies Token
 * into the authorization header when the request is built, so a session must be created or
 * restored before those calls. Most requests go through the RestServiceCall helper, while login,
 * refresh and a few registration calls build their own HttpClient with a 30-second timeout. Almost
 * every public method lets SecurityException and WebException reach the caller and turns other
 * failures into false or null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
	/// <summary>
	/// Instances hold state: Token is read each time a request is built, so replacing it after a
	/// login or refresh affects every later call made through the same instance.
	/// </summary>
	public class SecurityService : ISecurityService
	{
		/// <summary>
		/// Settings store that backs the session: it is read during refresh for the stored tokens,
		/// written after a successful refresh, and purged by CleanSessionSettings.
		/// </summary>
		private readonly ISettingService _settingService;
		private readonly IEventAggregator _eventAggregator;

		public SecurityService(ISettingService settingService,
			IEventAggregator eventAggregator)
		{
			// Token starts null and stays null when no "vsid" setting exists, so it remains null
			// until a login or refresh sets it.
			Token = null;
			// The lookup is waited on synchronously through Result, so construction does not
			// finish until the stored token has been read.
			var key = settingService.GetSetting("vsid");
			if (!object.Equals(key.Result, null))
			{
				Token = key.Result.SettingValue;
			}
            _settingService = settingService;
			_eventAggregator = eventAggregator;
		}

		public List<UserRole> UserRoles { get; set; }
		/// <summary>
		/// Assigning Token directly does not write the "vsid" setting, so a value set this way is
		/// not what a newly constructed instance will load.
		/// </summary>
		public string Token { get; set; }

		/// <summary>
		/// Fetches the signed-in user's roles from the user/Roles endpoint with the current Token
		/// and passes the caller's cancellation token to the helper; the list is returned, not
		/// stored in UserRoles.
		/// </summary>
		public async Task<List<UserRole>> GetUserRoles(System.Threading.CancellationToken token)
		{
			var url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}user/Roles");
			var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
			return await RestServiceCall<UserRole>.GetList(url, token, null, headers);
		}

		/// <summary>
		/// Reads the signed-in user's profile; there is no try block here, so every exception from
		/// the helper reaches the caller, and the request uses CancellationToken.None.
		/// </summary>
		public async Task<UserProfile> GetUserSettings()
		{
			var url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}user");
			var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
			return await RestServiceCall<UserProfile>.GetObject(url, System.Threading.CancellationToken.None, null, headers);
		}

		/// <summary>
		/// Create a session
		/// </summary>
		/// <param name="uid">Username</param>
		/// <param name="pwd">Password</param>
		/// <returns>VResponse</returns>
		public async Task<VResponse> CreateSession(string uid, string pwd)
		{
			// Delegates to the private CreateSession with the "token" method and no app details,
			// so the login request carries only the form fields.
			return await CreateSession(uid, pwd, "token", null, null);
		}

		/// <summary>
		/// Create a Seafarer session using the usertokenjwt service.
		/// </summary>
		/// <param name="uid">Username</param>
		/// <param name="pwd">Password</param>
		/// <param name="appName">The name of the current executing app to be logged.</param>
		/// <param name="appVersion">The version of the current executing app to be logged.</param>
		/// <returns>VResponse</returns>
		public async Task<VResponse> CreateSeafarerSession(string uid, string pwd, string appName, string appVersion)
		{
			// Same flow as CreateSession but against the "usertokenjwt" method, with the app name
			// and version sent as request headers; on success Token holds the returned access
			// token for later calls.
			return await CreateSession(uid, pwd, "usertokenjwt", appName, appVersion);
		}

		/// <summary>
		/// Refresh a session
		/// </summary>
		/// <returns>True if Token Refreshed</returns>
		public async Task<bool> RefreshSession()
		{
			// Both refresh variants share the private RefreshSession and differ only in the
			// token-API method appended to the base URI: "token" here, "usertokenjwt" for the
			// Seafarer variant.
			return await RefreshSession("token");
		}

		/// <summary>
		/// Refresh a Seafarer session
		/// </summary>
		/// <returns>True if Token Refreshed</returns>
		public async Task<bool> RefreshSeafarerSession()
		{
			return await RefreshSession("usertokenjwt");
		}

		/// <summary>
		/// Clear session credentials
		/// </summary>
		/// <param name="message">Message to provide on why session ended</param>
		public void SessionExpired(string message)
		{
			// Clearing Token first means any request built after this point carries no token, even
			// while the stored settings are still being deleted.
			Token = null;
			// The task is not awaited, so this method returns before the settings are removed;
			// EndSession awaits the same cleanup.
			Task<bool> task = CleanSessionSettings();
		}

		/// <summary>
		/// End the current session
		/// </summary>
		/// <returns>True on Cleaned Credentials</returns>
		public async Task<bool> EndSession()
		{
			// Unlike SessionExpired, this awaits the cleanup, so the stored tokens and user
			// details are gone when the returned task completes; the result is true whenever
			// CleanSessionSettings finishes.
			Token = null;
			return await CleanSessionSettings();
		}

		/// <summary>
		/// Validate if user has right credentials to do the actions
		/// </summary>
		/// <param name="pwd"></param>
		/// <returns>true or false</returns>
		public async Task<bool> ValidatePassword(string pwd)
		{
			// Error handling shared by most methods below: SecurityException and WebException are
			// rethrown to the caller, while any other exception, for example GetBytes throwing on
			// a null pwd, becomes the method's failure value, false here.
			try
			{
				// Values go into the URL path as Base64 of their UTF-8 bytes; for example "a"
				// encodes to "YQ==", which Uri.EscapeDataString turns into "YQ%3D%3D" so padding
				// and any '+' or '/' characters cannot split or alter the path.
				string encodedPassword = System.Convert.ToBase64String(
					System.Text.Encoding.UTF8.GetBytes(pwd));

				// The client id is Base64-encoded the same way and sent as the last path segment.
				string encodedClientId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientId));

				string url = string.Format($"{ApiUriConstants.TokenApiBaseUri}api/user/ValidatePassword/" + Uri.EscapeDataString(encodedPassword) + "/" + encodedClientId);

				var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
				// An empty form body is posted because every value travels in the path; the helper
				// is called without headers, so no Token is sent.
				var resp = await RestServiceCall<string>.PostFetchString(url, postContent, System.Threading.CancellationToken.None, null, null, true);

				// An empty reply body means the password is valid; any other text, including an
				// error message, yields false.
				if (string.Equals(resp, string.Empty))
					return true;
				return false;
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
				return false;
			}
		}

		/// <summary>
		/// Looks up whether the email belongs to a crew record and returns the "ID" field of the
		/// JSON reply. A non-success status returns null, and so does a success body without an
		/// "ID" property, since GetValue then yields null.
		/// </summary>
		public async Task<string> IsCrewEmailAddressValid(string emailAddress)
		{
			try
			{
				// A fresh HttpClient with a 30-second timeout is used instead of RestServiceCall,
				// so no authorization header is sent; the using block disposes it once the reply
				// has been read.
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
				{
					string encodedEmailAddress = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(emailAddress));

					// Only the email is Base64-encoded and escaped; this route hangs off the web
					// framework base URI rather than the token API.
					string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/User/IsCrewEmailAddressValid/" + Uri.EscapeDataString(encodedEmailAddress));

					var resp = await client.GetAsync(url);
					if (resp.IsSuccessStatusCode)
					{
						// A success body that is not JSON makes JObject.Parse throw, which the
						// generic catch turns into null.
						var result = JObject.Parse(await resp.Content.ReadAsStringAsync());
						return (string)result.GetValue("ID");
					}

					return null;
				}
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
				return null;
			}
		}

		/// <summary>
		/// Asks the token API to start a password reset for uid; as with ValidatePassword, an empty
		/// reply body means success and any other body means false. No Token is sent, so it works
		/// before login.
		/// </summary>
		public async Task<bool> ForgottenPassword(string uid)
		{
			try
			{
				string encodedUid = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(uid));

				string encodedClientId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientId));

				// Path order is the escaped Base64 user name, then the Base64 client id.
				string url = string.Format($"{ApiUriConstants.TokenApiBaseUri}api/user/ForgottenPassword/" + Uri.EscapeDataString(encodedUid) + "/" + encodedClientId);

				var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
				var response = await RestServiceCall<string>.PostFetchString(url, postContent, System.Threading.CancellationToken.None, null, null, true);

				if (string.Equals(response, string.Empty))
					return true;
				return false;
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
				return false;
			}
		}

		/// <summary>
		/// Requests a password-change code for the signed-in user; the user is identified only by
		/// the Token header, so an active session is required. An empty reply means success.
		/// </summary>
		public async Task<bool> SendPasswordChangeCode()
		{
			try
			{
				string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/user/sendpasswordchangecode");

				var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
				// Token is read at this moment, so a refresh completed earlier on this instance is
				// reflected here.
				var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
				var response = await RestServiceCall<string>.PostFetchString(url, postContent, System.Threading.CancellationToken.None, null, headers, true);

				if (string.Equals(response, string.Empty))
					return true;
				return false;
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
				return false;
			}
		}

		/// <summary>
		/// Completes a password change with the emailed code through an unauthenticated POST; the
		/// result comes from the HTTP status, not from the reply body.
		/// </summary>
		public async Task<bool> ChangePassword(string emailAddress, string password, string code)
		{
			try
			{
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
				{
					string encodedEmailAddress = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(emailAddress));

					string encodedPassword = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(password));

					string encodedCode = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(code));

					string encodedClientId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientId));

					// Path order is email, new password, code and client id, followed by a
					// trailing slash.
					string url = string.Format($"{ApiUriConstants.TokenApiBaseUri}api/User/ChangePassword/" + Uri.EscapeDataString(encodedEmailAddress) + "/" + Uri.EscapeDataString(encodedPassword) + "/" + encodedCode + "/" + encodedClientId + "/");

					var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
					var resp = await client.PostAsync(url, postContent);

					// Any status outside 200 to 299 returns false without reading the reply;
					// timeouts and connection errors surface as exceptions that are not
					// WebException, so they end in the generic catch and also return false.
					return resp.IsSuccessStatusCode;
				}
			}
			catch (SecurityException secEx)
			{
				throw secEx;
			}
			catch (WebException webEx)
			{
				throw webEx;
			}
			catch (Exception ex)
			{
				var msg = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Changes the signed-in user's password, authorized by Token, sending old password, new
		/// password and code as Base64 path segments.
		/// </summary>
		public async Task<bool> UpdateExistingPassword(string oldPassword, string newPassword, string code)
		{
			try
			{
				string encodedOldPassword = System.Convert.ToBase64String(
					System.Text.Encoding.UTF8.GetBytes(oldPassword));

				string encodedNewPassword = System.Convert.ToBase64String(
					System.Text.Encoding.UTF8.GetBytes(newPassword));

				string encodedCode = System.Convert.ToBase64String(
					System.Text.Encoding.UTF8.GetBytes(code));

				string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/User/UpdateExistingPassword/" + Uri.EscapeDataString(encodedOldPassword) + "/" + Uri.EscapeDataString(encodedNewPassword) + "/" + encodedCode);

				var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
				var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
				var response = await RestServiceCall<string>.PostFetchString(url, postContent, System.Threading.CancellationToken.None, null, headers, true);
				// A true result means that PostFetchString returned without throwing; the text in
				// response does not change the outcome.
				return true;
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
				return false;
			}
		}

		/// <summary>
		/// Fetches the client's password rules from the token API; a blank or whitespace reply
		/// yields null, otherwise the JSON is deserialized into PasswordRegExResponse.
		/// </summary>
		public async Task<PasswordRegExResponse> GetPasswordRegEx()
		{
			try
			{
				string encodedClientId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientId));

				string url = string.Format($"{ApiUriConstants.TokenApiBaseUri}api/user/passwordRegEx/" + encodedClientId);

				var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
				var response = await RestServiceCall<string>.PostFetchString(url, postContent, System.Threading.CancellationToken.None, null, null, true);

				// Malformed JSON makes DeserializeObject throw and the generic catch then returns
				// null as well, so callers cannot tell an empty reply from a bad one.
				if (!String.IsNullOrWhiteSpace(response))
				{
					PasswordRegExResponse regEx = JsonConvert.DeserializeObject<PasswordRegExResponse>(response);
					return regEx;
				}
				return null;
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
				return null;
			}
		}

		/// <summary>
		/// Registers a new account against an existing crew record without a token; the result is
		/// whether the POST returned a success status.
		/// </summary>
		public async Task<bool> RegisterUser(string emailAddress, string password, string crewId)
		{
			try
			{
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
				{
					string encodedEmailAddress = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(emailAddress));

					string encodedPassword = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(password));

					string encodedCrewId = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(crewId));

					string encodedlinkIdType = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes("0"));

					string encodedClientId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientId));

					// Segment order is email, password, client id, a literal 0, then crew id.
					string url = string.Format($"{ApiUriConstants.TokenApiBaseUri}api/User/Register/" + Uri.EscapeDataString(encodedEmailAddress) + "/" + Uri.EscapeDataString(encodedPassword) + "/" + encodedClientId + "/0/" + encodedCrewId);

					var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
					var resp = await client.PostAsync(url, postContent);

					return resp.IsSuccessStatusCode;
				}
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
				return false;
			}

		}

		/// <summary>
		/// Validate the email address (against the record) and date of birth to unlock register process.
		/// </summary>
		/// <param name="emailAddress">The email address.</param>
		/// <param name="dateOfBirth">The date of birth.</param>
		/// <returns>The matching crew id if validation passed, otherwise null.</returns>
		public async Task<Result<string>> ValidateCrewMemberRecord(string emailAddress, DateTime dateOfBirth)
		{
			// Checks an email and date of birth against the crew record; the helper's
			// Result<string> is returned as is, and non-network failures return null.
			try
			{
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
				{
					// Only the date is kept, so 4 March 2001 at any time of day is sent as the
					// Base64 of "2001-03-04".
					var birthDate = dateOfBirth.ToString("yyyy-MM-dd");

					string encodedEmailAddress = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(emailAddress));

					string encodedDateOfBirth = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(birthDate));

					string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/user/validatecrewmemberrecord/" + Uri.EscapeDataString(encodedEmailAddress) + "/" + encodedDateOfBirth);

					var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
					// RestServiceCall performs this as a GET with no headers, so no session is
					// needed.
					var resp = await RestServiceCall<Result<string>>.GetObject(url, System.Threading.CancellationToken.None, null, null);
					return resp;
				}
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
				return null;
			}
		}

		/// <summary>
		/// Validate the email address (against the record) and authentication code (crew on user record) to unlock sign up process.
		/// </summary>
		/// <param name="emailAddress">The email address.</param>
		/// <param name="authCode">The authorisation code.</param>
		/// <returns></returns>
		public async Task<bool> ValidateRegistrationCode(string emailAddress, string authCode)
		{
			// Checks an email against a registration code through an unauthenticated POST to the
			// token API and returns whether the status was successful.
			try
			{
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
				{
					string encodedEmailAddress = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(emailAddress));

					string encodedauthCode = System.Convert.ToBase64String(
						System.Text.Encoding.UTF8.GetBytes(authCode));

					string encodedClientId = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientId));

					// Path order is escaped Base64 email, Base64 code, then Base64 client id.
					string url = string.Format($"{ApiUriConstants.TokenApiBaseUri}api/user/ValidateRegistrationCode/" + Uri.EscapeDataString(encodedEmailAddress) + "/" + encodedauthCode + "/" + encodedClientId);

					var postContent = new FormUrlEncodedContent(new Dictionary<string, string>() { });
					var resp = await client.PostAsync(url, postContent);
					return resp.IsSuccessStatusCode;
				}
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
				return false;
			}

		}

		/// <summary>
		/// Validate the user data consent policy.
		/// </summary>
		/// <param name="Params">Request parameters.</param>
		/// <returns>Methods returns record.</returns>
		public async Task<DataConsentResponse> ValidateDataConsentPolicy(Dictionary<string, object> Params, System.Threading.CancellationToken ct)
		{
			// Posts Params as the request object to the consent confirmation endpoint with the
			// current Token and returns the deserialized DataConsentResponse. Beyond the usual
			// rethrows, an exception whose InnerException is a WebException is also rethrown, so a
			// network failure wrapped in another exception still reaches the caller while other
			// failures return null.
			try
			{
				string url = string.Format($"{ApiUriConstants.UserConsentServiceApiBaseUri}api/userconsentrecords/confirmation");

				// The header is built per call from the current Token, so a refresh between calls
				// is picked up without any other step.
				var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };

				var response = await RestServiceCall<DataConsentResponse>.PostFetchObject(url, Params, ct, null, headers);

				return response;
			}
			catch (SecurityException secEx)
			{
				throw secEx;
			}
			catch (WebException webEx)
			{
				throw webEx;
			}
			catch (Exception ex)
			{
				if (ex.InnerException?.GetType() == typeof(WebException))
				{
					throw ex;
				}
				return null;
			}
		}

		/// <summary>
		/// Save user data consent policy
		/// </summary>
		/// <param name="Params">Request parameters.</param>
		/// <returns>Methods returns record.</returns>
		public async Task<bool> SaveDataConsentPolicy(Dictionary<string, object> Params, System.Threading.CancellationToken ct)
		{
			// Saves part of the consent record; the same wrapped-WebException rule applies, and
			// other failures return false instead of null.
			try
			{
				string url = string.Format($"{ApiUriConstants.UserConsentServiceApiBaseUri}api/userconsentrecords/savepart");

				var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };

				var response = await RestServiceCall<bool>.PostFetchObject(url, Params, ct, null, headers);

				return response;
			}
			catch (SecurityException secEx)
			{
				throw secEx;
			}
			catch (WebException webEx)
			{
				throw webEx;
			}
			catch (Exception ex)
			{
				if (ex.InnerException?.GetType() == typeof(WebException))
				{
					throw ex;
				}
				return false;
			}
		}

		/// <summary>
		/// Validate the user terms and conditions.
		/// </summary>
		/// <param name="Params">Request parameters.</param>
		/// <returns>Methods returns record.</returns>
		public async Task<TermsConditionsResponse> ValidateTermsConditions(Dictionary<string, object> Params, System.Threading.CancellationToken ct)
		{
			// Terms-and-conditions counterpart of ValidateDataConsentPolicy on the compliance API,
			// with the same error rules and null on other failures.
			try
			{
				string url = string.Format($"{ApiUriConstants.ComplianceApiBaseUri}api/termsconditionsrecords/confirmation");

				var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };

				var response = await RestServiceCall<TermsConditionsResponse>.PostFetchObject(url, Params, ct, null, headers);

				return response;
			}
			catch (SecurityException secEx)
			{
				throw secEx;
			}
			catch (WebException webEx)
			{
				throw webEx;
			}
			catch (Exception ex)
			{
				if (ex.InnerException?.GetType() == typeof(WebException))
				{
					throw ex;
				}
				return null;
			}
		}

		/// <summary>
		/// Save user terms and conditions.
		/// </summary>
		/// <param name="Params">Request parameters.</param>
		/// <returns>Methods returns record.</returns>
		public async Task<bool> SaveTermsConditions(Dictionary<string, object> Params, System.Threading.CancellationToken ct)
		{
			// Saves part of the terms-and-conditions record on the compliance API; returns the
			// helper's bool, or false on non-network failures.
			try
			{
				string url = string.Format($"{ApiUriConstants.ComplianceApiBaseUri}api/termsconditionsrecords/savepart");

				var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };

				var response = await RestServiceCall<bool>.PostFetchObject(url, Params, ct, null, headers);

				return response;
			}
			catch (SecurityException secEx)
			{
				throw secEx;
			}
			catch (WebException webEx)
			{
				throw webEx;
			}
			catch (Exception ex)
			{
				if (ex.InnerException?.GetType() == typeof(WebException))
				{
					throw ex;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the application summary
		/// </summary>
		/// <param name="Params">Request parameters.</param>
		/// <returns>Methods returns record.</returns>
		public async Task<AppSummaryResponse> GetApplicationSummary(Dictionary<string, object> Params, System.Threading.CancellationToken ct)
		{
			// Posts Params to the compliance API's application summary endpoint with the Token;
			// network errors, direct or wrapped, propagate and other failures return null.
			try
			{
				string url = string.Format($"{ApiUriConstants.ComplianceApiBaseUri}api/clientapplications/summary");

				var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };

				var response = await RestServiceCall<AppSummaryResponse>.PostFetchObject(url, Params, ct, null, headers);

				return response;
			}
			catch (SecurityException secEx)
			{
				throw secEx;
			}
			catch (WebException webEx)
			{
				throw webEx;
			}
			catch (Exception ex)
			{
				if (ex.InnerException?.GetType() == typeof(WebException))
				{
					throw ex;
				}
				return null;
			}
		}

        /// <summary>
        /// Fetches the user's status for an application from the compliance API's
        /// userconsentrecords route, with the same error rules as the consent and terms methods.
        /// </summary>
        public async Task<UserStatus> GetUserStatus(Dictionary<string, object> Params, System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.ComplianceApiBaseUri}api/userconsentrecords/userstatusbyapp");

                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };

                var response = await RestServiceCall<UserStatus>.PostFetchObject(url, Params, ct, null, headers);

                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception ex)
            {
                if (ex.InnerException?.GetType() == typeof(WebException))
                {
                    throw ex;
                }
                return null;
            }
        }

        /// <summary>
        /// Sends the feedback request as the body to the web framework API; an empty reply body
        /// counts as success and any other body as false.
        /// </summary>
        public async Task<bool> PostFeedback(PostFeedbackRequest postFeedbackRequest, System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/user/feedback");

                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var response = await RestServiceCall<String>.PostFetchString(url, postFeedbackRequest, System.Threading.CancellationToken.None, null, headers, true);
                if (string.Equals(response, string.Empty)) return true;
                return false;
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
                return false;
            }
        }

        /// <summary>
        /// Loads the location list with the Token; unlike the consent methods, a WebException
        /// wrapped inside another exception ends in the generic catch here and the method returns
        /// null.
        /// </summary>
        public async Task<List<Locations>> GetLocations(System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/hazocc/locationlist");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var locations = await RestServiceCall<List<Locations>>.GetObject(url, ct, null, headers);
                return locations;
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
                return null;
            }
        }

        /// <summary>
        /// Loads the potential-consequence reference list, with the same error rules as
        /// GetLocations.
        /// </summary>
        public async Task<List<PotentialConsequence>> GetPotentialConsequences(System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/reference/PotentialConsequences");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var consequences = await RestServiceCall<List<PotentialConsequence>>.GetObject(url, ct, null, headers);
                return consequences;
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
                return null;
            }
        }

        /// <summary>
        /// Loads incident classifications for office or vessel reports and tags each item's
        /// TypeDescription with "office" or "vessel", so every item records which of the two lists
        /// it came from.
        /// </summary>
        public async Task<List<ReportClassification>> GetTypeOfIncidents(bool isOffice, System.Threading.CancellationToken ct)
        {
            try
            {
                // Interpolation formats the bool as "True" or "False", so the query carries for
                // example isOffice=True.
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/reference/hazocc/incman/classification?filtered=true&isOffice={isOffice}");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var typeOfObservations = await RestServiceCall<List<ReportClassification>>.GetObject(url, ct, null, headers);
                // If the helper returns null, this loop throws NullReferenceException and the
                // generic catch returns null, so a null list and a failed request look the same to
                // the caller.
                foreach (var observation in typeOfObservations)
                {
                    observation.TypeDescription = isOffice ? "office" : "vessel";
                }
                return typeOfObservations;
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
                return null;
            }
        }
        
        /// <summary>
        /// Posts the incident object to the crew safety moment add endpoint with the Token and
        /// returns the helper's bool, or false on non-network failures.
        /// </summary>
        public async Task<bool> PostSafetyIncidentDetails(IncidentDetails SafetyIncidentDetails, bool isAnonymous, System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/hazocc/crewsafetymoment/add");

                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var response = await RestServiceCall<bool>.PostFetchObject(url, SafetyIncidentDetails, System.Threading.CancellationToken.None, null, headers);
                return response;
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
                return false;
            }
        }

        /// <summary>
        /// Fetches the user's safety incidents wrapped in Result; cached is written into the query
        /// string as "True" or "False".
        /// </summary>
        public async Task<Result<List<SafetyIncident>>> GetAllSafetyIncident(bool cached,System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/hazocc/crewsafetymoment?cached={cached}");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var safetyIncidents = await RestServiceCall<Result<List<SafetyIncident>>>.GetObject(url, ct, null, headers);
                return safetyIncidents;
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
                return null;
            }
        }

        /// <summary>
        /// Posts Params to the crew safety moment cancel endpoint and returns the helper's bool, or
        /// false on non-network failures.
        /// </summary>
        public async Task<bool> CancelSafetyIncident(Dictionary<string, object> Params, System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/hazocc/crewsafetymoment/cancel");

                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var response = await RestServiceCall<bool>.PostFetchObject(url, Params, System.Threading.CancellationToken.None, null, headers);
                return response;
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
                return false;
            }
        }

        /// <summary>
        /// Asks the web framework API to deregister the mobile account, passing app, device, IP and
        /// OS details as query parameters keyed by the ApiUriConstants names. The returned string
        /// is null after a successful call and after a non-network failure alike, so only an
        /// escaping SecurityException or WebException tells the caller something went wrong.
        /// </summary>
        public async Task<string> DeleteAccount(System.Threading.CancellationToken ct, string ApplicationName,
            string ApplicationVersion, string DeviceInfo, string Ip, string Os)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/user/deregistermobileaccount");
                var queryString = new Dictionary<string, string>
                {
                    {  ApiUriConstants.ApplicationName , ApplicationName },
                    {  ApiUriConstants.ApplicationVersion , ApplicationVersion },
                    {  ApiUriConstants.DeviceInfo , DeviceInfo },
                    {  ApiUriConstants.Ip , Ip },
                    {  ApiUriConstants.Os , Os }
                };
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                // The response object is discarded; reaching the next line only means GetObject
                // returned without throwing.
                var response = await RestServiceCall<object>.GetObject(url, ct, queryString, headers);
                return null;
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
                return null;
            }
        }

        /// <summary>
        /// Loads the crew safety rules as icon lookups with the Token; returns null on non-network
        /// failures.
        /// </summary>
        public async Task<List<IconLookUp>> GetSafetyRules(System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/reference/crewsafetyrules");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var safetyRules = await RestServiceCall<List<IconLookUp>>.GetObject(url, ct, null, headers);
                return safetyRules;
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
                return null;
            }
        }

        /// <summary>
        /// Create a Seafarer Session
        /// </summary>
        /// <param name="uid">Username</param>
        /// <param name="pwd">Password</param>
        /// <param name="methodName">The name of the API authenticate function to call.</param>
        /// <param name="AppName">The name of the current executing app to be logged.</param>
        /// <param name="AppVersion">The version of the current executing app to be logged.</param>
        /// <returns>VResponse</returns>
        private async Task<VResponse> CreateSession(string uid, string pwd, string methodName, string AppName = null, string AppVersion = null)
        {
            // Builds the password-grant login request for the named token-API method. A
            // non-success status does not throw: it returns a VResponse with Authenticated false
            // and leaves Token unchanged. Any exception, including a timeout after 30 seconds, is
            // rethrown to the caller.
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    // Optional headers are added only when a value is given, and the app name gets
                    // " Mobile" appended, so "App" is sent as "App Mobile".
                    if (!String.IsNullOrWhiteSpace(AppName))
                        client.DefaultRequestHeaders.Add("ApplicationName", AppName + " Mobile");

                    if (!String.IsNullOrWhiteSpace(AppVersion))
                        client.DefaultRequestHeaders.Add("ApplicationVersion", AppVersion);

                    string url = string.Format($"{ApiUriConstants.TokenApiBaseUri}" + methodName);

                    // Every credential field, client id and secret included, is Base64 of its
                    // UTF-8 bytes before form encoding, so a password of "a" becomes "YQ==" and is
                    // sent form-encoded as "YQ%3D%3D".
                    Dictionary<string, string> authorizeArgs = new Dictionary<string, string>
                    {
                        { "client_id", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientId)) },
                        { "client_secret" , Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientSecret))},
                        { "grant_type" , "password" },
                        { "username" , Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(uid))},
                        { "password" , Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(pwd))}
                    };

                    FormUrlEncodedContent content = new FormUrlEncodedContent(authorizeArgs);

                    HttpResponseMessage resp = await client.PostAsync(url, content);
                    // Non-success covers rejected credentials as well as server errors; both look
                    // the same to the caller.
                    if (!resp.IsSuccessStatusCode)
                        return new VResponse { Authenticated = false };

                    // Authenticated is set here rather than read from the reply; a body of "null"
                    // deserializes to null and the next line then throws.
                    var res = JsonConvert.DeserializeObject<VResponse>(await resp.Content.ReadAsStringAsync());
                    res.Authenticated = true;
                    // Only the in-memory Token changes; nothing here writes "vsid" or "rfid", so
                    // RefreshSession and a later constructor only see these tokens once they are
                    // saved under those keys.
                    Token = res.AccessToken;
                    return res;
                }
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

        /// <summary>
        /// Exchanges the stored refresh token for a new access token with the refresh_token grant;
        /// returns false on a non-success status and rethrows every exception.
        /// </summary>
        private async Task<bool> RefreshSession(string methodName)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    string url = string.Format($"{ApiUriConstants.TokenApiBaseUri}" + methodName);

                    // Both settings are read before the request because the reply updates these
                    // same objects in place before they are saved back.
                    var refreshToken = await _settingService.GetSetting("rfid");
                    var currentToken = await _settingService.GetSetting("vsid");

                    // Unlike login, the refresh token is sent as stored rather than
                    // Base64-encoded, and no client secret is included.
                    Dictionary<string, string> refreshArgs = new Dictionary<string, string>
                    {
                        { "client_id", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ApiUriConstants.ClientId)) },
                        { "grant_type" , "refresh_token" },
                        { "refresh_token" , refreshToken.SettingValue }
                    };

                    FormUrlEncodedContent postContent = new FormUrlEncodedContent(refreshArgs);

                    HttpResponseMessage resp = await client.PostAsync(url, postContent);

                    if (resp.IsSuccessStatusCode)
                    {
                        JObject json = JObject.Parse(await resp.Content.ReadAsStringAsync());
                        // A reply without access_token makes this line throw before anything is
                        // saved, so the stored tokens stay unchanged.
                        currentToken.SettingValue = json["access_token"].ToString();
                        // When the reply carries no refresh_token, the old value is kept and
                        // written back unchanged.
                        if (json["refresh_token"] != null)
                            refreshToken.SettingValue = json["refresh_token"].ToString();

                        // Both settings are saved before Token changes, so if a save throws, the
                        // in-memory Token still holds the old value.
                        await _settingService.UpdateSetting(refreshToken);
                        await _settingService.UpdateSetting(currentToken);

                        Token = currentToken.SettingValue;

                        return true;
                    }

                    // A rejected refresh returns false and leaves Token and the stored settings as
                    // they were.
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Posts a stat code to the marine client IncidentStatCodes endpoint with the Token and
        /// returns the reply as a SafetyOperation list, or null on non-network failures.
        /// </summary>
        public async Task<List<SafetyOperation>> GetSafetyOperation(System.Threading.CancellationToken ct, string code)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.MarineClientBaseUri}api/v1/HazOcc/IncidentStatCodes");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var consequences = await RestServiceCall<List<SafetyOperation>>.PostFetchObject(url, "NMOP", ct, null, headers);
                return consequences;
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
                return null;
            }
        }

        /// <summary>
        /// Posts the caller's code to the same IncidentStatCodes endpoint used by
        /// GetSafetyOperation and GetUnsafeCondition; here the reply is read as a list of unsafe
        /// acts.
        /// </summary>
        public async Task<List<SafetyUnsafeAct>> GetUnsafeAct(System.Threading.CancellationToken ct, string code)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.MarineClientBaseUri}api/v1/HazOcc/IncidentStatCodes");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var consequences = await RestServiceCall<List<SafetyUnsafeAct>>.PostFetchObject(url, code, ct, null, headers);
                return consequences;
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
                return null;
            }
        }

        /// <summary>
        /// Same request as GetUnsafeAct, with the reply read as SafetyUnsafeCondition items.
        /// </summary>
        public async Task<List<SafetyUnsafeCondition>> GetUnsafeCondition(System.Threading.CancellationToken ct, string code)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.MarineClientBaseUri}api/v1/HazOcc/IncidentStatCodes");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var consequences = await RestServiceCall<List<SafetyUnsafeCondition>>.PostFetchObject(url, code, ct, null, headers);
                return consequences;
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
                return null;
            }
        }

        /// <summary>
        /// Loads vessel report-type tooltips from the SSMarine API with the Token; returns null on
        /// non-network failures.
        /// </summary>
        public async Task<List<SafetyVesselTooltipLookUp>> GetVesselObservationTooltip(System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.SSMarineBaseUri}api/V1.0/HazOcc/GetHazoccReportTypes");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var consequences = await RestServiceCall<List<SafetyVesselTooltipLookUp>>.GetObject(url, ct, null, headers);
                return consequences;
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
                return null;
            }
        }

        /// <summary>
        /// Office counterpart of GetVesselObservationTooltip, using the office base URI and route.
        /// </summary>
        public async Task<List<SafetyOfficeTooltipLookUp>> GetOfficeObservationTooltip(System.Threading.CancellationToken ct)
        {
            try
            {
                string url = string.Format($"{ApiUriConstants.SSMarineOfficeBaseUri}api/V1.0/OfficeHazOcc/GetOfficeHazoccReportTypes");
                var headers = new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, Token } };
                var consequences = await RestServiceCall<List<SafetyOfficeTooltipLookUp>>.GetObject(url, ct, null, headers);
                return consequences;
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
                return null;
            }
        }

        /// <summary>
        /// Deletes the nine session keys in turn: both tokens plus the stored user and site
        /// details. Each delete is awaited before the next, and there is no try block, so if one
        /// throws, the later keys are not removed and the exception reaches the caller.
        /// </summary>
        private async Task<bool> CleanSessionSettings()
        {
            await _settingService.SafeSettingDelete("vsid");
            await _settingService.SafeSettingDelete("rfid");
            await _settingService.SafeSettingDelete("displayName");
            await _settingService.SafeSettingDelete("loginTime");
            await _settingService.SafeSettingDelete("userSiteType");
            await _settingService.SafeSettingDelete("userSiteId");
            await _settingService.SafeSettingDelete("userFleet");
            await _settingService.SafeSettingDelete("userId");
            await _settingService.SafeSettingDelete("userCompany");


            // The result is true whenever every delete completes; there is no path that returns
            // false.
            return true;
        }
    }
}
