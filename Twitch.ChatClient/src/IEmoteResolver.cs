/*
 * Contract for turning chat text into emote items and loading emote sets.
 */
using System.Threading.Tasks;

public interface IEmoteResolver
{
    void SetContext(string nonce, string data);

    bool TryGetSet(string json, out EmoteItem message);

    Task LoadEmoteSetsAsync();
}
