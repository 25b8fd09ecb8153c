/*
 * Validates a chat message, sends it to the first Tags entry, then parses the sent text and hands
 * any result to HandleMessage.
 */
using System.Linq;
using System.Threading.Tasks;
using Serilog;

public partial class TwitchChatClient : TwitchChatClientBase
{
    public async Task SendMessageAsync(
        string message)
    {
        // No Tags entries means no target, so it returns without logging.
        if (Tags.Count == 0)
        {
            return;
        }

        // The null check lets a null message fall through to the empty-message error below.
        if (message != null && message.Length > 500)
        {
            Log.Error(string.Format(Module.p<string>(-2109523949), Username, (object)message.Length, message));
            return;
        }

        if (string.IsNullOrEmpty(message))
        {
            Log.Error(Module.o<string>(-1495816470) + Username + Module.s<string>(-959744579));
            return;
        }

        string channel = Tags.First();

        await SendLoggedAsync(Module.o<string>(-1470597030) + channel + Module.q<string>(-1327161531) + message);

        var parsed = ParseMessage(message);

        // A null parse result skips handling, but the message has already been sent.
        if (parsed == null)
        {
            return;
        }

        HandleMessage(parsed);
    }


}
