/*
 * Builds Twitch API request URLs and passes them to the class's shared request helpers.
 * SubscribeToWebhook turns rate-limit and API errors into a logged false result. CheckUser
 * resolves a user by the first query value before acting on that user's Id.
 */
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Constants;
using Twitch.Common.Exceptions;

public partial class TwitchApiClient
{
    public async Task<bool> SendRequest(string urlPart1, string urlPart2, string urlPart3, string urlPart4)
    {
        // The empty-string arguments add nothing, so the URL is the four parts joined in order
        // with no separators, and callers must supply any slashes or query marks.
        var url = string.Concat("", urlPart1, "", urlPart2, "", urlPart3, "", urlPart4);

        return await MakePost(url, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Create a new webhook subscription
    /// https://dev.twitch.tv/docs/api/webhooks-reference/#subscribe-tounsubscribe-from-events
    /// </summary>
    public async Task<bool> SubscribeToWebhook(string urlPart1, string urlPart2, string urlPart3)
    {
        try
        {
            // urlPart1 fills the callback, urlPart2 the lease seconds and urlPart3 the topic, each
            // inserted exactly as given.
            var url = string.Concat(TwitchUrl.HELIX_WEBHOOKS + "?hub.callback=", urlPart1, "&hub.mode=subscribe&hub.lease_seconds=", urlPart2, "&hub.topic=", urlPart3);
            return await MakeRequest<bool>(url).ConfigureAwait(false);
        }
        catch (RateLimitExceededException)
        {
            Log.Error("[ClientApi] Attempted to subscribe when rate limit was exceeded. Topic: " + urlPart3);
        }
        catch (TwitchApiError e)
        {
            Log.Error($"[ClientApi] Failed to subscribed to webhook topic: {urlPart3}, Error: {e.ErrorCode}, {e.Message}");
        }
        // Reached only after one of the two caught exceptions; any other exception propagates to
        // the caller.
        return false;
    }

    public async Task<bool> CheckUser(string queryPart1, string queryPart2, string queryPart3)
    {
        var user = await GetUser(queryPart1).ConfigureAwait(false);

        // If no user with that name
        if (user == null)
        {
            return false;
        }

        // queryPart2 and queryPart3 pass through unchanged, with the found user's Id as the third
        // argument.
        return await SendUserAction(queryPart2, queryPart3, user.Id).ConfigureAwait(false);
    }
}
