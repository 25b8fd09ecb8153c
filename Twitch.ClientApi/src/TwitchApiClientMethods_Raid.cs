/*
 * Starts and cancels raids through persisted GraphQL mutations. The public methods look up the
 * source channel with GetUser and return null or false when it is not found; starting then calls
 * the internal RaidTo with the user's id as source, and cancelling builds its mutation inline.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Twitch.ClientApi.Models;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
	public async Task<RaidResponse> RaidTo(string sessionToken, string fromChannelName, string toChannel)
	{
		TwitchUser user = await GetUser(fromChannelName).ConfigureAwait(false);

		if (user == null)
		{
			return null;
		}

		// Argument order flips here: the internal overload takes the target first and the source
		// id second.
		return await RaidTo(toChannel, user.Id.ToString()).ConfigureAwait(false);
	}

	public async Task<bool> CancelRaid(string sessionToken, string fromChannelName)
	{
		TwitchUser user = await GetUser(fromChannelName).ConfigureAwait(false);

		if (user == null)
		{
			return false;
		}

		// The source id goes in through JsonConvert.ToString, which quotes and escapes it as a
		// JSON string literal, keeping the inline mutation valid without variables.
		string query = @"mutation {
		  raidCancel(input: {sourceID: " + JsonConvert.ToString(user.Id.ToString()) + "}){\r\n" +
		  @"     clientMutationID
			 }
		}";

		JObject response = await PersistedQueryRequest<JObject>(query, null).ConfigureAwait(false);
		// Success only means a raidCancel object came back; its contents are not checked.
		return response?["raidCancel"] is JObject;
	}

	internal async Task<RaidResponse> RaidTo(string targetUsername, string channel)
	{
		string query = @"mutation ($input: RaidInput!) {
		  raid(input: $input)
		    {
			   details {
				source {
					displayName
					id
				}
				target {
					displayName
					id
				}
			}
		  }
		}";


		JObject param = new JObject()
		{
			{ "input", new JObject()
				{
					{ "source", channel.ToString() },
					{ "target", targetUsername }
				}
			}
		};

		RaidResponse response = await PersistedQueryRequest<RaidResponse>(query, param).ConfigureAwait(false);
		return response;
	}
}
