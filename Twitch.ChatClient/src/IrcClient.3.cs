/*
 * Wraps calls on the parser field as tasks that yield a bool, passing each method's arguments
 * straight through and awaiting the answer.
 */
using System.Threading.Tasks;

public partial class IrcClient : IrcClientBase2
{
    async Task<bool> ExistsAsync(string key,
        string name)
    {
        // ConfigureAwait(false) lets the rest of the method run without returning to the captured
        // context.
        return await parser._10FXtOFfds0IT3NhWBSmoasu9uD(
            key,
            name).ConfigureAwait(false);
    }

    async Task<bool> ContainsAsync(string key,
        string name)
    {
        return await parser._dm4ZvQcmEm8GxBlaVP0a0nCzWKF(
            key,
            name).ConfigureAwait(false);
    }

    async Task<bool> AddPageAsync(
        string key, string name, string category)
    {
        // Inserts a value taken from Target between key and name, as RemoveAsync does after key.
        return await
        parser._QsYajZCwzj8QmRMT23Fd3X0QJcB(
            key, Target._DxIBzyiJbaia4DKTJwCfHKzAm3K(),
            name, category);
    }

    async Task<bool> QueryAsync(string key,
        string name, string category, string filter)
    {
        LoadedItem item = await parser._2y4yd5Cfk8TMCsuFivNmUxkBXag(
            key, name, category, 0, filter).ConfigureAwait(false);
        // A null item gives false and any loaded item gives true, so the item itself is discarded.
        return !(item is null);
    }

    async Task<bool> RemoveAsync(
        string key)
    {
        return await parser._riTYVRtj68gsabmgGCp0Oh83osh(key,
            Target._DxIBzyiJbaia4DKTJwCfHKzAm3K()).ConfigureAwait(false);
    }
}
