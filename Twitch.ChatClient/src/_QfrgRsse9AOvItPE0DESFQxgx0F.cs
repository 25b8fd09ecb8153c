/*
 * Each method forwards its arguments to one call on the shared api field and returns that call's
 * boolean result. Two methods also pass the Id of _8o9fWMNnJCHtoSNKIC3ScZ5afjp, so that member
 * must be set first.
 */
using System.Threading.Tasks;

public partial class _QfrgRsse9AOvItPE0DESFQxgx0F : IrcClientBase
{
    public async Task<bool> ContainsAsync(string channelName, string channelId)
    {
        return await api._vsYB0AHzXnxLzxBtkZxZkT0KGlc(channelName, channelId).ConfigureAwait(false);
    }

    public async Task<bool> ExistsFallbackAsync(string viewerId, string channelId)
    {
        return await api._CslOxfaewXr9my8w1HT1MoJOZtA(viewerId, channelId).ConfigureAwait(false);
    }

    public async Task<bool> UpdateUserAsync(string target, string setting, string message)
    {
        // The Id goes in as the second argument, between target and setting.
        return await api._fmSa5DXrnghJ5PNBhh8D2keqhID(target, _8o9fWMNnJCHtoSNKIC3ScZ5afjp.Id, setting, message);
    }

    public async Task<bool> FetchPageAsync(string viewerId, string channelId, string pageCursor)
    {
        // The call gets 0 as its third argument; true means only that a non-null page came back,
        // and the page is then discarded.
        _f8liJNRasdTOdm3hR0f7aA2mXVl page = await api._F6z6j7Y0Myg2xKHZorx1IVoDe0H(viewerId, channelId, 0, pageCursor).ConfigureAwait(false);
        return page != null;
    }

    public async Task<bool> CheckFollowAsync(string viewerId)
    {
        return await api._EcDYGkpsK2hasZbYhPQa9XgZo4x(viewerId, _8o9fWMNnJCHtoSNKIC3ScZ5afjp.Id).ConfigureAwait(false);
    }
}
