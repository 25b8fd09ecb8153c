/*
 * Calls the passport service with the cookie token sent as a Bearer header. One method posts a
 * JSON body of null fields to sessions/current and parses the reply as a bool; the other PATCHes a
 * session's refresh URL with a generated nonce and device id.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.ClientApi.Extensions;
using Twitch.ClientApi.Models;

public partial class TwitchApiClient
{
	/// <summary>
	/// Overridable through TWITCH_PASSPORT_URL; the value must end in a slash because paths are
	/// appended directly.
	/// </summary>
	static string PassportUrl => System.Environment.GetEnvironmentVariable("TWITCH_PASSPORT_URL") ?? "https://passport.twitch.tv/";

	public async Task<bool> VerifyFrontpageAuthCookie(string cookieToken)
	{
		string apiUrl = PassportUrl + "sessions/current";
		JObject header = new JObject()
		{
			{ "minutes_remaining", null },
			{ "authentication_method", null },
			{ "user", null },
			{ "flags", null },
			{ "persistence_token", null }
		};

		JObject header2 = header.ToJObject();

		bool success = await HttpRequest<bool>(HttpMethod.Post, apiUrl, cookieToken, content: header2.ToString()).ConfigureAwait(false);
		return success;
	}

	internal async Task<bool> RefreshSession(string cookieToken, string sessionToken)
	{
		string apiUrl = $"{PassportUrl}sessions/{sessionToken}/refresh";
		JObject header = new JObject()
		{
			{ "nonce", RequestId.GenerateFromMilliseconds() },
			{ "device_id", RequestId.GenerateFromTicks() }
		};

		var json = header.ToJObject();

		var sessionResponse = await HttpRequest<ClientSessionResponse>(new HttpMethod("PATCH"), apiUrl, cookieToken, content: json.ToString()).ConfigureAwait(false);

		// A null parse result or any status other than exactly "SUCCESS" counts as failure.
		bool success = sessionResponse != null && sessionResponse.Status == "SUCCESS";
		return success;
	}
}
