/*
 * Contract that ChatSession implements: name/value notification, resolving text to an ImageInfo,
 * and asynchronous connection.
 */
using System.Threading.Tasks;

public interface IChatClient
{
    void Notify(string name,
        string value);

    bool TryResolveChannel(string text,
        out ImageInfo image);

    Task ConnectAsync();
}
