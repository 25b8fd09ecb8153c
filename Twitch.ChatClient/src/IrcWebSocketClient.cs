/*
 * Sends a chat message to the first pending channel and turns the message's parsed tags into a
 * join notice. SendChannelMessageAsync drops the message when nothing is pending, or logs and
 * drops it when it is empty or longer than 500 characters; otherwise it feeds a built line to
 * HandleServerLineAsync and passes any parsed profile to HandleViewerProfile. The remaining
 * methods forward directly to api.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Models;

public partial class IrcWebSocketClient : IrcClientBase
{
    /// <summary>
    /// Callers do not await this method, so the catch is where its failures are logged.
    /// </summary>
    private async void HandleViewerProfile(ViewerProfile profile)
    {
        try
        {
        // For a Language of "a b", the channel is "a", while the queued event keeps the whole of
        // "a b".
        var channel = profile.Language.Split(' ')[0];

        if (string.Equals(profile.Bio, userName, StringComparison.OrdinalIgnoreCase))
        {
            await SendMessageAsync2(channel);
            return;
        }

        // With no UserJoined subscribers, nothing is queued.
        if (UserJoined == null)
            return;

        ThrottleQueue(new UserChannelEventArgs
        {
            User = new TwitchUser { Name = profile.Bio },
            Channel = profile.Language
        });
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to handle viewer profile");
        }
    }

    public async Task<bool> UserExistsAsync(string channel, string userLogin)
    {
        return await api.CheckUserExistsAsync(channel, userLogin).ConfigureAwait(false);
    }

    public async Task<bool> IsUserVerifiedAsync(string targetChannel, string targetUser)
    {
        return await api.VerifyUserAsync(targetChannel, targetUser).ConfigureAwait(false);
    }

    public async Task SendChannelMessageAsync(string message)
    {
        if (pendingOperations.Count == 0)
            return;

        // A null message passes this length test and is caught by the empty check below.
        if (message != null && message.Length > 500)
        {
            Log.Error(string.Format(Module.ResolveOffset<string>(-1487519779), requestRoot, message.Length, message));
            return;
        }

        if (string.IsNullOrEmpty(message))
        {
            Log.Error(Module.Resolve<string>(1993181605) + requestRoot + Module.ResolveOffset<string>(-956108204));
            return;
        }

        var channel = pendingOperations.First();

        await HandleServerLineAsync(Module.ResolveIndex<string>(-17883851) + channel + Module.ResolveEntry<string>(-1026095383) + message);

        var profile = ParseTags(message);
        if (profile == null)
            return;

        HandleViewerProfile(profile);
    }

    public async Task QueryChannelAsync(string channel)
    {
        await api.QueryChannelAsync(channel, false, 0);
    }
}
