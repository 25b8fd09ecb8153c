/*
 * Reads, creates and ends channel polls through persisted GraphQL requests. GetPolls sends channel
 * login and status as top-level variables, while CreatePoll and EndPoll nest their fields under
 * input and pass the integrity token as a Client-Integrity header. Enum statuses go as upper-case
 * names, and the read and create queries share one poll fragment, so both replies carry the same
 * poll fields.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.ClientApi.Extensions;
using Twitch.ClientApi.Models;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
	public async Task<Polling> GetPolls(string channel, PollStatus status, string id = null)
	{
		string query = "query ($channelOwnerLogin: String!, $status: PollStatus!, $moderationID: ID) {\n  polling(channelOwnerLogin: $channelOwnerLogin) {\n    polls(status: $status, id: $moderationID) {\n      ...modPollsFragment\n      __typename\n    }\n    __typename\n  }\n}\n\nfragment modPollsFragment on Poll {\n  id\n  status\n  title\n  duration\n  endsAt\n  active\n  votingConstraints {\n    costPerVote\n    maxPerUser\n    perUserLimit\n    usesBitsVoting\n    usesChannelPointsVoting\n    __typename\n  }\n  choices {\n    id\n    remainingVotes\n    remainingVotesWithEffects\n    repeatPurchasesRemainingPerUser\n    totalVotes\n    totalVotesWithEffects\n    title\n    bitsVotes\n    pointsVotes\n    primaryColorHex\n    __typename\n  }\n  channelPointsRedemptions {\n    reward {\n      id\n      prompt\n      cost\n      title\n      imageUrl\n      backgroundColor\n      isDynamicPricing\n      isEnabled\n      __typename\n    }\n    redemption {\n      id\n      status\n      cost\n      user {\n        id\n        displayName\n        login\n        profileImageURL(width: 50)\n        __typename\n      }\n      __typename\n    }\n    __typename\n  }\n  __typename\n}";

		// The status goes as its enum name in upper case, so a member named Active would be sent
		// as "ACTIVE" for the PollStatus! variable.
		JObject param = new JObject()
		{
			{ "channelOwnerLogin", channel },
			{ "status", status.ToString().ToUpper() }
		};

		// moderationID is declared optional in the query, so the variable is simply left out when
		// id is null.
		if (id != null)
		{
			param["moderationID"] = id;
		}

		Polling result = await PersistedQueryRequest<Polling>(query, param).ConfigureAwait(false);
		return result;
	}

	public async Task<TwitchPoll> CreatePoll(string mutationToken, string channel, string title, string duration, bool addChannelPoints, string cost, string[] choices)
	{
		string query = "mutation ($input: CreatePollInput!) {\n  createPoll(input: $input) {\n    error {\n      code\n      field\n      __typename\n    }\n    poll {\n      ...modPollsFragment\n      __typename\n    }\n    __typename\n  }\n}\n\nfragment modPollsFragment on Poll {\n  id\n  status\n  title\n  duration\n  endsAt\n  active\n  votingConstraints {\n    costPerVote\n    maxPerUser\n    perUserLimit\n    usesBitsVoting\n    usesChannelPointsVoting\n    __typename\n  }\n  choices {\n    id\n    remainingVotes\n    remainingVotesWithEffects\n    repeatPurchasesRemainingPerUser\n    totalVotes\n    totalVotesWithEffects\n    title\n    bitsVotes\n    pointsVotes\n    primaryColorHex\n    __typename\n  }\n  channelPointsRedemptions {\n    reward {\n      id\n      prompt\n      cost\n      title\n      imageUrl\n      backgroundColor\n      isDynamicPricing\n      isEnabled\n      __typename\n    }\n    redemption {\n      id\n      status\n      cost\n      user {\n        id\n        displayName\n        login\n        profileImageURL(width: 50)\n        __typename\n      }\n      __typename\n    }\n    __typename\n  }\n  __typename\n}";

		// Duration and cost arrive as strings and are sent as given; choices becomes a JSON array
		// of the titles in their given order.
		JObject param = new JObject()
		{
			{ "channelLogin", channel },
			{ "title", title },
			{ "choices", JToken.FromObject(choices) },
			{ "duration", duration },
			{ "voteType", "EMOTES" },

		};

		// Enabling channel points both adds pointsPerVote and replaces the EMOTES vote type with
		// CUSTOM_EMOTES; without it no cost field is sent.
		if (addChannelPoints)
		{
			param["pointsPerVote"] = cost;
			param["voteType"] = "CUSTOM_EMOTES";
		}

		JObject headers = new JObject()
		{
			{ "Client-Integrity", mutationToken }
		};

		// The mutation declares one $input variable, so the fields are nested under input instead
		// of being sent as top-level variables.
		JObject variables = new JObject()
		{
			{ "input", param }
		};

		TwitchPoll result = await PersistedQueryRequest<TwitchPoll>(query, variables, auth: true, headers: headers).ConfigureAwait(false);
		return result;
	}

	public async Task<TwitchPoll> EndPoll(string mutationToken, string channel, string pollId, PollStatus status)
	{
		// This mutation selects only error fields, so the reply holds no poll data for TwitchPoll
		// to be filled from.
		string query = @"mutation EndPoll($input: EndPollInput!) {
			endPoll(input: $input) {
			  error {
				code
				field
				__typename
			  }
			  __typename
			}
		}";

		// The input names the channel by channelID here, not channelLogin as in CreatePoll.
		JObject param = new JObject()
		{
			{ "channelID", channel },
			{ "pollID", pollId },
			{ "status", status.ToString().ToUpper() }
		};

		JObject headers = new JObject()
		{
			{ "Client-Integrity", mutationToken }
		};

		JObject variables = new JObject()
		{
			{ "input", param }
		};

		TwitchPoll result = await PersistedQueryRequest<TwitchPoll>(query, variables, auth:true, headers: headers).ConfigureAwait(false);
		return result;
	}
}
