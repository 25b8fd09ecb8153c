/*
 * Joins and leaves channels by lowercasing the name, skipping a channel already in the wanted
 * state, then passing a line to ProcessLineAsync; follow checks ask Credentials using the current
 * user's id.
 */
using System.Threading.Tasks;

public partial class ShieldModeService : ChatServiceBase
{
	public async Task<bool> IsFollowingAsync(string key)
	{
		return await Credentials.CheckFollowAsync(key, User.Id);
	}

	public async Task JoinChannelAsync(string channel)
	{
		// Lowercasing first makes "Foo" and "foo" the same channel for the joined check.
		channel = channel.ToLower();
		if (IsChannelJoined(channel))
		{
			return;
		}
		Log.Debug("All providers failed in the thumbnail retrieval for " + UserName + ". Falling back to Twitch." + channel);
		await ProcessLineAsync("" + channel);
	}

	public async Task LeaveChannelAsync(string channel)
	{
		channel = channel.ToLower();
		if (!IsChannelJoined(channel))
		{
			return;
		}
		Log.Debug("" + UserName + "" + channel);
		await ProcessLineAsync("" + channel);
	}
}
