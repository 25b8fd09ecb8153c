/*
 * Rebuilds a keyed channel table from fetched sections, then overlays entries from sections
 * fetched for the current envelope's label. Two helper classes wait for a cancellable delay, pass
 * a copy of a pending queue to an event, and then clear that queue.
 */
using Serilog;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class PageCache : IrcClientBase
{
    private async Task MergeChannelStatesAsync()
    {
        List<ChannelInfo2> channels = await Options.FetchSectionsAsync();

        // Clearing first leaves only the latest fetch in the table. Add throws if two fetched
        // channels share a key.
        ChannelStates.Clear();
        foreach (ChannelInfo2 channel in channels)
        {
            ChannelStates.Add(channel.GetKey(), channel);
        }

        List<ChannelInfo2> namedChannels = await Options.FetchSectionsNamedAsync(CurrentEnvelope.GetLabel());
        foreach (ChannelInfo2 namedChannel in namedChannels)
        {
            // Named sections whose key is not already in the table are skipped rather than added.
            if (!ChannelStates.TryGetValue(namedChannel.GetKey(), out ChannelInfo2 stored))
            {
                continue;
            }

            foreach (NamedItem entry in namedChannel.GetEntries())
            {
                EntryMatcher matcher = new EntryMatcher();
                matcher.Item = entry;

                // A matched entry is replaced in its current position. An unmatched entry is
                // appended.
                int index = stored.GetEntries().FindIndex(matcher.Matches);
                if (index == -1)
                {
                    stored.GetEntries().Add(matcher.Item);
                }
                else
                {
                    stored.GetEntries()[index] = matcher.Item;
                }
            }
        }

        Log.Debug(string.Format("{0}: {1}", Username, ChannelStates.Count));
    }

    private sealed class NameMatcher
    {
        public string Name;

        internal bool Matches(string value)
        {
            // Only the value is lowercased, so a Name containing uppercase letters never matches.
            return value.ToLower() == Name;
        }
    }

    private sealed class DelayedRunner
    {
        public int DelayMs;
        public PageCache Host;

        internal async Task ExecuteDelayedAsync()
        {
            // On cancellation, Task.Delay throws, so the queue is neither published nor cleared.
            await Task.Delay(DelayMs, Host.cancellationSource.Token);

            // Subscribers receive a copy, so the Clear below does not empty the list they were
            // given.
            List<UserChannelEventArgs> viewers = new List<UserChannelEventArgs>(Host.outgoingQueue);
            Host.ViewerListChanged?.Invoke(Host, viewers);

            Host.outgoingQueue.Clear();
        }
    }

    private sealed class DelayState
    {
        public int IntervalMs;
        public PageCache Host;

        internal async Task RefreshAsync()
        {
            // This uses its own token, so it can be cancelled independently of the outgoing flush.
            await Task.Delay(IntervalMs, Host.cancellationSource2.Token);

            List<UserChannelEventArgs> viewers = new List<UserChannelEventArgs>(Host.incomingQueue);
            Host.IncomingViewerListChanged?.Invoke(Host, viewers);

            Host.incomingQueue.Clear();
        }
    }
}
