/*
 * Builds command text from string parts and passes it to SendAsync, returning the bool that
 * SendAsync reports. EndPoll instead sends a JSON body to "polls" through SendJsonAsync and
 * unwraps the first poll of the reply.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    public async Task<bool> SendChannelCommand(string channelName, string message)
    {
        var command = "" + channelName + "" + message;
        return await SendAsync(command).ConfigureAwait(false);
    }

    public async Task<bool> SendTripleCommand(string firstPart, string secondPart, string thirdPart)
    {
        // string.Concat treats a null part as empty, so a null argument still yields a command
        // string.
        var command = string.Concat("", firstPart, "", secondPart, "", thirdPart);
        return await SendAsync(command).ConfigureAwait(false);
    }

    public async Task<bool> SendCommand(string tail)
    {
        var command = "" + tail;
        return await SendAsync(command).ConfigureAwait(false);
    }

    public async Task<Poll> EndPoll(
        ArchiveStatus status,
        string broadcasterId,
        string pollId)
    {
        var statusText = status == ArchiveStatus.terminate ? "" : "";
        // The body carries three fields: broadcaster_id, id and status.
        var properties = new JObject();
        properties.Add("broadcaster_id", broadcasterId);
        properties.Add("id", pollId);
        properties.Add("status", statusText);
        ApiResponse<Poll>
            polls = await SendJsonAsync<ApiResponse<Poll>>("polls", properties).ConfigureAwait(false);
        // An empty Data list yields null, so callers must check for null; otherwise only the first
        // poll is returned.
        return polls.Data.Count <= 0 ? null : polls.Data[0];
    }
}
