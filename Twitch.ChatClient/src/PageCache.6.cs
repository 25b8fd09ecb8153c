/*
 * Replaces the contents of Channels with the chatters returned by Config, keyed by name, then logs
 * how many entries were stored.
 */
using System.Threading.Tasks;
using Serilog;

public partial class PageCache : IrcClientBase
{
    #region Fields

    public static readonly string LookupKey = @"wss://irc-ws.chat.twitch.tv:443";

    #endregion Fields

    async Task FetchChattersAsync()
    {
        var results = await Config.GetChattersAsync();

        // This runs only after the await completes, so a failed fetch leaves the earlier entries
        // in place.
        Channels.Clear();
        foreach (var item in results)
        {
            Channels.Add(item.GetName(), item);
        }

        Log.Debug(string.Format("{0}: Consumed {1} messages", Nickname, Channels.Count));
    }
}
