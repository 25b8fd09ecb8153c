/*
 * Loads a channel's chatters, either live from the API or from an archived chat document. On the
 * archive path, usernames from every group in the document are deduplicated and resolved to
 * viewers in batches of 100 names. The viewers are then indexed by username. Each one gets a role
 * taken from the key of the first group that lists it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;

public partial class ApiClient
{
	public async Task<List<Viewer>> FetchChatters(Viewer channel)
	{
		// The result may be null, and both branches below only log, so a null result goes straight
		// back to the caller.
		List<Viewer>? by = await
			FetchChattersFromApi(channel).ConfigureAwait(false);

		if (by != null)
		{
			Log.Debug($"{nameof(FetchChatters)}: Found {{1}} chatters for channel {{0}}", channel.GetUserName(), by.Count);
		}
		else
		{
			Log.Debug($"{nameof(FetchChatters)}: No chatters for channel {channel.GetUserName()}");
		}

		return by;
	}

    public async Task<List<Viewer>> FetchArchivedChatters(string channelName)
    {
        PageDocument? by = await
            FetchArchivedChatDocument(channelName).ConfigureAwait(false);

        if (by == null)
        {
            Log.Debug($"{nameof(FetchArchivedChatters)}: No archived chat for channel {channelName}");
            return null;
        }
        
        // The arguments fill the placeholders by index, so {0} is the channel name and {1} is the
        // count.
        Log.Debug($"{nameof(FetchArchivedChatters)}: Found {{1}} record/s in the archived chat for channel {{0}}. We'll use the offline data", channelName, by.ChatterCount);

        List<Viewer> chatters = new();

        // A zero or negative count skips every lookup and returns an empty list rather than null.
        if (by.ChatterCount <= 0)
        {
            return chatters;
        }

        List<Viewer> channelStatus = new();

        // Distinct stops a name that appears in several groups from being looked up twice; for
        // example, 250 unique names become batches of 100, 100 and 50.
        IEnumerable<string> chatUsernames = by.Chatters.Values.SelectMany(x => x).Distinct();
        IEnumerable<IEnumerable<string>>
            partitions = BatchingHelper.Batch(chatUsernames, 100);
        foreach (IEnumerable<string> partition in partitions)
        {
            ConfiguredTaskAwaitable<IEnumerable<Viewer>>
                tAwaiter = FetchViewersByNames(partition).ConfigureAwait(false);

            IEnumerable<Viewer> tu = await tAwaiter;
            // A batch that returns null adds nothing, and the remaining batches still run.
            if (tu != null)
            {
                channelStatus.AddRange(tu);
            }
        }

        // Build a name table
        Dictionary<string, Viewer> idToChatter = channelStatus.Distinct().Where(c => c.GetUserName() != null)
            .ToDictionary(c => c.GetUserName(), c => c);

        // Convert the roles
        foreach (Viewer chatter in idToChatter.Values)
        {
            // Only the first group whose list contains the name decides the role, so group order
            // matters when a name appears in more than one group.
            string? match = by.Chatters.Where(x => x.Value.Contains(chatter.GetUserName()))
                .Select(x => x.Key).FirstOrDefault();
            
            // This role stays when no group matches or when the group key equals none of the three
            // names compared below.
            ViewerRole role = ViewerRole.Chatter;
            
            string? lower = match?.ToLowerInvariant();
            if (lower == "fenroren")
            {
                role = ViewerRole.Admin;
            }
            else if (lower == "nightbot")
            {
                role = ViewerRole.Moderator;
            }
            else if (lower == "streamelements")
            {
                role = ViewerRole.GlobalMod;
            }

            chatter.SetRole(role);
        }
                    
        chatters.AddRange(idToChatter.Values);
            
        return chatters;
    }
}
