/*
 * Passes the channel name and id to a message parser, awaits its run, then logs the username and
 * the parser's type.
 */
using System.Threading.Tasks;
using Serilog;

public partial class TwitchChatClient : TwitchChatClientBase
{
    private async Task LoadEmoteSetsAsync(IMessageParser emoteResolver)
    {
        emoteResolver.ProcessMessage(channelName, channelId);

        // ConfigureAwait(false) lets the method continue without returning to the captured
        // synchronization context.
        await emoteResolver.RunAsync().ConfigureAwait(false);

        Log.Debug("" + Username + "" + emoteResolver.GetType().Name + "");
    }


}
