using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using WebSocketSharp;

/// <summary>
/// Looks up emoji cards for chat messages
/// </summary>
public interface IEmoteService
{
    /// <summary>
    /// Picks the channel whose emotes later lookups use.
    /// </summary>
    void SetChannel(System.String channelId, System.String channelName);

    bool TryGetEmote(System.String message, out CardInfo parsedMessage);

    /// <summary>
    /// Loads emotes for the channel set through SetChannel.
    /// </summary>
    System.Threading.Tasks.Task LoadEmotesAsync();
}
