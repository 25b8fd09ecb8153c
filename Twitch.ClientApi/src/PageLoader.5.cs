/*
 * Joins caller-supplied parts into one command string, in argument order, and hands it to
 * SendAsync, passing back its boolean result; GetBoolResultAsync instead fetches a boolean from
 * RequestAsync by key.
 */
using System.Threading.Tasks;

public partial class PageLoader
{
    public async Task<bool> GetBoolResultAsync(string key)
    {
        // ConfigureAwait(false) lets the continuation resume without the caller's synchronization
        // context.
        return await RequestAsync<bool>(key, "", null, "").ConfigureAwait(false);
    }

    public async Task<bool> SendTwoPartCommandAsync(string firstPart, string secondPart)
    {
        var command = "" + firstPart + "" + secondPart;
        return await SendAsync(command).ConfigureAwait(false);
    }

    public async Task<bool> SendThreePartCommandAsync(string partOne, string partTwo, string partThree)
    {
        // string.Concat treats null parts as empty, so a null argument adds nothing to the
        // command.
        var command = string.Concat(new[] { "", partOne, "", partTwo, "", partThree });
        return await SendAsync(command).ConfigureAwait(false);
    }

    public async Task<bool> SendNamedCommandAsync(string name)
    {
        var command = "" + name;
        return await SendAsync(command).ConfigureAwait(false);
    }

    public async Task<bool> SendFourPartCommandAsync(string partOne, string partTwo, string partThree, string partFour)
    {
        var command = string.Concat(new[] { "", partOne, "", partTwo, "", partThree, "", partFour });
        return await SendAsync(command).ConfigureAwait(false);
    }
}
