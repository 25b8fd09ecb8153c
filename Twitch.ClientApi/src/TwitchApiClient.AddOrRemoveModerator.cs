using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
	/// <summary>
	/// Add sends POST and remove sends DELETE to the same URL. Both ids go in the query string, so
	/// the request has no body. A done change comes back as 204 with no body, a refusal as an error
	/// object.
	/// </summary>
	internal async Task<bool> Helix_AddOrRemoveModerator(string authToken, string channel, string target, bool add)
	{
		string apiUrl = $"{BaseUrl}moderation/moderators?broadcaster_id={channel}&user_id={target}";

		HttpMethod method = add ? HttpMethod.Post : HttpMethod.Delete;

		string reply = await HttpRequest(method, apiUrl, authToken).ConfigureAwait(false);
		return reply.Length == 0;
	}

	/// <summary>
	/// True when the reply holds the mutation's result with no error in it.
	/// </summary>
	internal async Task<bool> Mutation_AddOrRemoveModerator(string authToken, string channel, string target, bool add)
	{
		string query = @"mutation ($input: UpdateChannelModeratorStatusInput!) {
			updateChannelModeratorStatus(input: $input) {
				error {
					messages
					code
					field
					__typename
				}
				__typename
			}
		}";

		JObject param = new JObject()
		{
			{
				"input", new JObject()
				{
					{ "channelUserID", channel },
					{ "userID", target },
					{ "moderatorStatusValue", (add ? "MODERATOR" : "UNMODERATED") }
				}
			}
		};

		JObject response = await PersistedQueryRequest<JObject>(query, param).ConfigureAwait(false);
		return response?["updateChannelModeratorStatus"] is JObject result && result["error"] is null or { Type: JTokenType.Null };
	}

	/// <summary>
	/// The pubsub event name selects add or remove. The target user goes in the argument map under
	/// "target_to_mod".
	/// </summary>
	internal async Task<bool> Pubsub_AddOrRemoveModerator(string authToken, string pubsubToken, string channel, string target, bool add)
	{
		string eventName = add ? "add_channel_mod" : "remove_channel_mod";

		JObject pubsubData = new JObject()
		{
			{ "name", eventName },
			{ "channel_id", channel },
			{ "version", "1.0"},
			{ "periodic_argument_map", new JObject()
				{
					{ "target_to_mod", target }
				}
			}
		};

		bool success = await PubsubUpdate(authToken, pubsubToken, pubsubData).ConfigureAwait(false);
		return success;
	}
}
