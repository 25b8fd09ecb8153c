using System.Threading.Tasks;
using Serilog;

public partial class TwitchChatClient : TwitchChatClientBase
{
    private async Task LoadEmoteSetsAsync(IEmoteResolver emoteResolver)
    {
        // The context is set before loading, so the resolver loads the emote sets for this
        // channel's name and id.
        emoteResolver.SetContext(Channel.Name, Channel.Id);

        await emoteResolver.LoadEmoteSetsAsync().ConfigureAwait(false);

        Log.Debug("" + UserName + "" + emoteResolver.Name + "");
    }

    private async Task<bool> IsUserAllowedAsync(string userName, string channelName)
    {
        return await Options.IsUserAllowedAsync(userName, channelName).ConfigureAwait(false);
    }

    private async Task<bool> IsChannelAllowedAsync(string channelName, string userName)
    {
        return await Options.IsChannelAllowedAsync(channelName, userName).ConfigureAwait(false);
    }

    private async Task<bool> CheckUserAsync(string userId, string login, string text)
    {
        // Unlike the other checks, this await keeps the captured context, and it passes the
        // channel id along with the user.
        return await Options.CheckUserAsync(userId, Channel.Id, login, text);
    }
}
