/*
 * Wraps channel pairing, coloured messages, bans and deletion as async HTTP calls through the
 * shared PostAsync and DeleteAsync helpers, building each URL by concatenating the given ids.
 * Guard checks reject some requests before any network call, and results come back as a success
 * flag or a single moderator record.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{

	public async Task<bool> SendChannelPairRequestAsync(string sourceChannelId, string targetChannelId)
	{
		// A channel cannot target itself
		if (sourceChannelId == targetChannelId)
			return false;

		var url = "" + sourceChannelId + "" + targetChannelId;

		return await PostAsync(url, null).ConfigureAwait(false);
	}

	public async Task<bool> SendColoredMessageAsync(string broadcasterId, string moderatorId, string message, string color)
	{
		// Null or empty colours, and any colour not listed in MessageColors, are replaced with the
		// fallback value.
		if (string.IsNullOrEmpty(color))
			color = "";

		// Fall back to the default colour when the requested one is not allowed
		if (!MessageColors.Any(c => c == color))
			color = "";

		var url = "" + broadcasterId + "" + moderatorId;

		var body = new JObject();
		body[""] = message;
		body[""] = color;

		return await PostAsync(url, body).ConfigureAwait(false);
	}

	public async Task<ModeratorRecord?> BanUserAsync(string broadcasterId, string userId, int duration, string reason)
	{
		// A broadcaster cannot ban themselves
		if (broadcasterId == userId)
			return null;

		var url = "" + broadcasterId + "" + broadcasterId;

		var data = new JObject();
		data.Add("", userId ?? "");

		// A zero or negative duration and an empty reason are left out of the request.
		if (duration > 0)
			data[""] = duration;

		if (!string.IsNullOrEmpty(reason))
			data[""] = reason;

		var body = new JObject();
		body.Add("", data);

		var response = await PostAsync<ApiResponse<ModeratorRecord>>(url, body).ConfigureAwait(false);
		// Zero or several returned records both give null.
		if (response.Data.Count == 1)
			return response.Data.First();

		return null;
	}

	public async Task<bool> DeleteByIdAsync(string id)
	{
		var url = "" + id;

		// Any TwitchApiError gives false, but only a NotFound one is logged.
		try
		{
			return await DeleteAsync(url).ConfigureAwait(false);
		}
		catch (TwitchApiError ex)
		{
			if (ex.ErrorCode == HttpStatusCode.NotFound)
				Log.Error("");

			return false;
		}
	}

}
