/*
 * Builds pubsub update messages that switch a channel's chat modes: slow mode, follower-only,
 * subscriber-only and emote-only. Each method fills a JObject with an event name, the channel id,
 * version "1.0" and a per-mode argument map, then hands it with both tokens to PubsubUpdate and
 * returns that result unchanged.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
	public async Task<bool> SetMaxChatDelay(string authToken, string pubsubToken, string user, int delay)
	{
		// Slow mode counts as on only for a positive delay, and the flag is sent as the string
		// from bool.ToString, so 5 gives "True" and 0 gives "False", while the raw delay is sent
		// as an integer either way.
		JObject data =  new JObject()
		{
			{"name", "slow_mode" },
			{"channel_id", user },
			{"version",  "1.0" },
			{"periodic_argument_map", new JObject()
				{
					{ "is_slow_mode_enabled", (delay > 0).ToString() },
					{ "message_timestamps_upper_limit", delay }
				}
			}
		};

		bool success = await PubsubUpdate(authToken, pubsubToken, data).ConfigureAwait(false);
		return success;
	}

	public async Task<bool> SetFollowerOnlyChat(string authToken, string pubsubToken, string user, int? delay, bool enabled)
	{
		JObject data = new JObject()
		{
			{"name", "follower_mode" },
			{"channel_id", user },
			{"version",  "1.0" },
			{"periodic_argument_map", new JObject()
				{
					{ "follower_oauth_required", enabled.ToString() }
				}
			}
		};

		// The follow age is added only when enabling with a delay given, so enabled true with
		// delay 10 adds minimum_follow_age_required = 10, and a null delay or enabled false sends
		// just the flag.
		if (enabled && delay.HasValue)
		{
			data["periodic_argument_map"]["minimum_follow_age_required"] = delay.Value;
		}

		bool success = await PubsubUpdate(authToken, pubsubToken, data).ConfigureAwait(false);
		return success;
	}

	public async Task<bool> SetSubOnlyChat(string authToken, string pubsubToken, string channelId, bool enabled)
	{
		JObject data = new JObject()
		{
			{"name", "subscribers_mode" },
			{"channel_id", channelId },
			{"version",  "1.0" },
			{"periodic_argument_map", new JObject()
				{
					{ "subscribers_oauth_required", enabled.ToString() }
				}
			}
		};

		bool success = await PubsubUpdate(authToken, pubsubToken, data).ConfigureAwait(false);
		return success;
	}

	public async Task<bool> SetEmoteOnlyChat(string authToken, string pubsubToken, string channelId, bool enabled)
	{
		JObject data = new JObject()
		{
			{"name", "emote_mode" },
			{"channel_id", channelId },
			{"version",  "1.0" },
			{"periodic_argument_map", new JObject()
				{
					{ "emote_only_mode", enabled.ToString() }
				}
			}
		};

		bool success = await PubsubUpdate(authToken, pubsubToken, data).ConfigureAwait(false);
		return success;
	}
}
