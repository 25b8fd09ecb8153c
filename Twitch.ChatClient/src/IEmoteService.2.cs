/// <summary>
/// Contract for setting up a channel, looking up emotes by text, and running.
/// </summary>
public interface IEmoteService
{
    void Initialize(string channelId, string channelName);

    bool TryGetEmote(string text, out ContactCard emote);

    System.Threading.Tasks.Task RunAsync();
}
