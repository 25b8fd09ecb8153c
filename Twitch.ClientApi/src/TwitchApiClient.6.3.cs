/*
 * Each method builds a request path by joining its arguments with Module-supplied pieces,
 * optionally fills a JObject payload, and awaits RequestAsync with ConfigureAwait(false). Three
 * methods return RequestAsync's bool result directly. GetSingleAssignmentAsync instead reads a
 * typed response and yields an assignment only when exactly one comes back. Two methods return
 * early, with no request, when their two key arguments are equal.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    public async Task<bool> SendForPairAsync(string leftValue, string rightValue)
    {
        // Equal values, including two nulls, give false with no request made.
        if (leftValue == rightValue)
        {
            return false;
        }

        var path = Module.p<string>(-1979731446) + leftValue + Module.q<string>(-1727690925) + rightValue;

        return await this.RequestAsync(path, null as JObject).ConfigureAwait(false);
    }

    public async Task<bool> SendWithOptionAsync(string option, string pathValue, string queryPath, string payloadValue)
    {
        var selected = option;

        if (string.IsNullOrEmpty(selected))
        {
            selected = Module.s<string>(1839200830);
        }

        // The empty-option default is itself checked here, so it is kept only if AllowedValues
        // lists it.
        if (!this.AllowedValues.Any(item => item == selected))
        {
            selected = Module.o<string>(145341501);
        }

        var path = Module.r<string>(-2132157164) + pathValue + Module.o<string>(-870934003) + queryPath;

        var payload = new JObject();
        payload[Module.p<string>(1365959788)] = payloadValue;
        payload[Module.r<string>(-1073877177)] = selected;

        return await this.RequestAsync(path, payload).ConfigureAwait(false);
    }

    public async Task<bool> SendFormattedAsync(string firstArg, string secondArg, string thirdArg, string fourthArg, int statusCode)
    {
        // The five arguments become format items 0 to 4, in this order.
        var path = string.Format(Module.r<string>(517628772), new object[] { firstArg, secondArg, thirdArg, fourthArg, statusCode });

        return await this.RequestAsync(path, null as JObject).ConfigureAwait(false);
    }

    public async Task<ModeratorAssignment> GetSingleAssignmentAsync(string targetId, string suffix, int retryCount, string identifier)
    {
        if (targetId == suffix)
        {
            return null;
        }

        // targetId appears twice in the path; suffix goes only into the payload.
        var path = Module.s<string>(1407748394) + targetId + Module.r<string>(-404140793) + targetId;

        var settings = new JObject();
        // A null suffix becomes an empty string, so this key is always sent, while the next two
        // keys are sent only for a positive retryCount and a non-empty identifier.
        settings[Module.p<string>(1705738596)] = suffix ?? "";

        if (retryCount > 0)
        {
            settings[Module.r<string>(-921022881)] = retryCount;
        }

        if (!string.IsNullOrEmpty(identifier))
        {
            settings[Module.s<string>(967823657)] = identifier;
        }

        var payload = new JObject();
        payload[Module.s<string>(-1697141668)] = settings;

        var response = await this.RequestAsync<ApiResponse<ModeratorAssignment>>(path, payload).ConfigureAwait(false);

        // Zero or several entries both give null, so only a single match is returned.
        if (response.Data.Count == 1)
        {
            return response.Data.First();
        }

        return null;
    }
}
