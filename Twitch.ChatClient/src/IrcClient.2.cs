/*
 * Hands a message, the account's resolved name and a target to the parser, returning false when
 * disconnected or targeting itself.
 */
using System.Threading.Tasks;

public partial class IrcClient : IrcClientBase2
{
    public async Task<bool> WhisperAsync(string title, string message)
    {
        if (!IsSocketConnected)
        {
            return false;
        }

        // String == is ordinal and case-sensitive, so a target differing only in case still goes
        // through.
        if (title == account.ResolveName())
        {
            return false;
        }

        return await parser.SaveAsync(account.ResolveName(), title, message).ConfigureAwait(false);
    }
}
