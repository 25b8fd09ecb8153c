/*
 * Reads a channel's current settings, compares each requested value with them, and sends only the
 * values that differ as one JSON object. A null argument leaves that setting alone. The reply is
 * accepted only when it holds exactly one result. SetFirstFlagAsync goes through the same path
 * with one value set and reports success as a non-null result.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;

public partial class Api
{
    /// <summary>
    /// Compares the requested settings with the current ones and sends the changed values
    /// </summary>
    /// <param name="Endpoint">Channel the settings belong to</param>
    /// <returns>Updated settings, or null if they could not be obtained</returns>
    public async Task<QueryResult> QueryAsync(string Endpoint, bool? EnabledFlag, int? FirstLimit, bool? FifthFlag, int? FifthLimit, bool? FifthFlag2, int? Rank, bool? FirstFlag, bool? SecondFlag, bool? FourthFlag)
    {
        // When the current settings cannot be fetched, nothing is sent and null is returned.
        var current = await FetchAsync(Endpoint).ConfigureAwait(false);
        if (current == null)
        {
            return null;
        }

        // Only differing values are written here, so if nothing differs an empty object is still
        // sent.
        var json = new JObject();
        if (EnabledFlag.HasValue)
        {
            var enabled = EnabledFlag.GetValueOrDefault();
            // If the flag is on both now and in the request, only a changed limit is sent, with
            // the flag. For example, current on with 10 and request on with 10 adds nothing, while
            // a request of on with 20 adds the flag and 20.
            if (current.EnabledFlag && enabled)
            {
                if (current.FirstLimit != FirstLimit)
                {
                    json[Module.r<string>(-1105403846)] = enabled;
                    json[Module.q<string>(2036085966)] = FirstLimit;
                }
            }
            else if (current.EnabledFlag != enabled)
            {
                // Turning the flag on sends the requested limit, and turning it off sends null for
                // the limit.
                json[Module.s<string>(179493188)] = enabled;
                json[Module.p<string>(260476626)] = enabled ? FirstLimit : null;
            }
        }
        // Plain boolean settings are added only when they differ from the current value.
        if (FirstFlag.HasValue)
        {
            var first = FirstFlag.GetValueOrDefault();
            if (current.FirstFlag != first)
            {
                json[Module.o<string>(830991198)] = first;
            }
        }
        if (SecondFlag.HasValue)
        {
            var second = SecondFlag.GetValueOrDefault();
            if (current.SecondFlag != second)
            {
                json[Module.o<string>(1320480289)] = second;
            }
        }
        if (FourthFlag.HasValue)
        {
            var fourth = FourthFlag.GetValueOrDefault();
            if (current.FourthFlag != fourth)
            {
                json[Module.p<string>(467497055)] = fourth;
            }
        }
        // This follows the same pairing as the enabled flag, with FifthLimit as the dependent
        // value.
        if (FifthFlag.HasValue)
        {
            var fifth = FifthFlag.GetValueOrDefault();
            if (current.FifthFlag && fifth)
            {
                if (current.FifthLimit != FifthLimit)
                {
                    json[Module.q<string>(-1817238097)] = fifth;
                    json[Module.o<string>(293751108)] = FifthLimit;
                }
            }
            else if (current.FifthFlag != fifth)
            {
                json[Module.q<string>(-1817238097)] = fifth;
                json[Module.p<string>(-1216586218)] = fifth ? FifthLimit : null;
            }
        }
        // This uses the same pairing again, with Rank depending on FifthFlag2.
        if (FifthFlag2.HasValue)
        {
            var fifth2 = FifthFlag2.GetValueOrDefault();
            if (current.FifthFlag2 && fifth2)
            {
                if (current.Rank != Rank)
                {
                    json[Module.r<string>(-1644853975)] = fifth2;
                    json[Module.p<string>(1786140669)] = Rank;
                }
            }
            else if (current.FifthFlag2 != fifth2)
            {
                json[Module.r<string>(-1644853975)] = fifth2;
                json[Module.p<string>(1786140669)] = fifth2 ? Rank : null;
            }
        }

        // Endpoint is placed twice in the URL, between two fixed parts.
        var url = Module.o<string>(940980174) + Endpoint + Module.s<string>(1947030316) + Endpoint;
        var response = await SendJsonAsync<Envelope<QueryResult>>(url, json).ConfigureAwait(false);
        // Any item count other than exactly one, zero included, yields null.
        if (response.Items.Count != 1)
        {
            return null;
        }
        return response.Items.First();
    }

    /// <summary>
    /// Switches a single setting of a channel
    /// </summary>
    /// <param name="Key">Channel the setting belongs to</param>
    /// <param name="Force">New value of the setting</param>
    /// <returns>True if succesful</returns>
    public async Task<bool> SetFirstFlagAsync(string Key, bool Force)
    {
        // Only FirstFlag is passed, so every other setting is left unchanged.
        var result = await QueryAsync(Key, null, null, null, null, null, null, Force, null, null).ConfigureAwait(false);
        return result != null;
    }
}
