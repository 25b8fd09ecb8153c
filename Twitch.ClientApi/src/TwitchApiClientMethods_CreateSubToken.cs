/*
 * Requests OAuth tokens with one fixed scope each, channel_subscriptions for the subscriber-only
 * case and user_subscriptions for the follower-only case, by passing a scopes array to
 * CreateOAuthToken and returning its token unchanged.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.ClientApi.Extensions;
using Twitch.ClientApi.Models;

public partial class TwitchApiClient
{
	public async Task<OAuthToken> CreateSubscriberOnlyChatOAuthToken()
	{
		JObject data = new JObject()
		{
			{"scopes", JToken.FromObject(new [] { "channel_subscriptions" }) }
		};

		OAuthToken tokenResponse = await CreateOAuthToken(data).ConfigureAwait(false);
		return tokenResponse;
	}

	public async Task<OAuthToken> CreateFollowerOnlyChatOAuthToken()
	{
		JObject data = new JObject()
		{
			{"scopes", JToken.FromObject(new [] { "user_subscriptions" }) }
		};

		OAuthToken tokenResponse = await CreateOAuthToken(data).ConfigureAwait(false);
		return tokenResponse;
	}
}
