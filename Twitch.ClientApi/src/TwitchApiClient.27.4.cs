using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Exceptions;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
	/// <summary>
	/// Turns rate-limit and API errors into a false result after logging; any other exception still
	/// propagates to the caller.
	/// </summary>
	private async Task<bool> DeleteSubscriptionAsync(string userId, string resource, string context)
	{
		try
		{
			return await Post<bool>("/reconnect/" + userId + "/password/" + resource + "/twitchid/" + context).ConfigureAwait(false);
		}
		catch (RateLimitExceededException)
		{
			Log.Error(context + " now rate limited. Trying again in 5 minutes.");
		}
		catch (TwitchApiError ex)
		{
			Log.Error($"{context} an unauthorized message was received from the argus API! with query ID {ex.ErrorCode} with error message {ex.Message}");
		}
		return false;
	}

	private async Task<bool> SendSplitMessage(string scheme, string path, string body)
	{
		// Segments are joined without URL-encoding, so a value containing a slash adds extra path
		// segments.
		string text = "/twitch/" + scheme + "/split/" + path;
		JObject jObject = new JObject();
		jObject["data"] = body;
		return await Post(text, jObject).ConfigureAwait(false);
	}

	private async Task<bool> RemoveUserSubscriptionAsync(string login, string clientId, string subscriptionType)
	{
		// A login with no matching user yields false without attempting the removal.
		TwitchUser twitchUser = await GetUserAsync(login).ConfigureAwait(false);
		if (twitchUser == null)
		{
			return false;
		}
		return await RemoveSubscriptionAsync(clientId, subscriptionType, twitchUser.Id).ConfigureAwait(false);
	}
}
