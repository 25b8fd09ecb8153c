/*
 * Reads a channel's current settings, builds a JSON patch that holds only the options differing
 * from them, sends it, and returns the single settings object in the reply. Null arguments leave
 * an option as it is. SetReadOnlyAsync goes through SendRequestAsync with only the read-only flag
 * given.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
    public async Task<ChannelSettings> SendRequestAsync(string key, bool? enabled = null, int? limit = null, bool? cached = null, int? offset = null, bool? active = null, int? timeout = null, bool? readOnly = null, bool? tracking = null, bool? secure = null)
    {
        var current = await ReadHeaderAsync(key).ConfigureAwait(false);

        // If the current settings can't be read, nothing is sent and null is returned.
        if (current == null)
            return null;

        var json = new JObject();

        if (enabled != null)
        {
            var enabledValue = enabled.Value;

            // A changed flag is written together with its paired value. Turning it off sends null
            // for that value, so the flag going from true to false sends a null limit even when a
            // limit was passed.
            if (current.Enabled != enabledValue)
            {
                json[Module.p<string>(738191717)] = enabledValue;
                json[Module.o<string>(-489177587)] = enabledValue ? limit : null;
            }
            else if (current.Enabled && enabledValue && current.Limit != limit)
            {
                // The flag is unchanged and on, so only a different limit causes a write, and the
                // flag is sent again with it. A flag that stays off ignores limit.
                json[Module.q<string>(-1185527753)] = enabledValue;
                json[Module.r<string>(1097493660)] = limit;
            }
        }

        if (cached != null)
        {
            var cachedValue = cached.Value;

            if (current.Cached != cachedValue)
            {
                json[Module.o<string>(-5755879)] = cachedValue;
                json[Module.s<string>(-852730699)] = cachedValue ? offset : null;
            }
            else if (current.Cached && cachedValue && current.Offset != offset)
            {
                json[Module.o<string>(-5755879)] = cachedValue;
                json[Module.q<string>(1625112240)] = offset;
            }
        }

        if (active != null)
        {
            var activeValue = active.Value;

            if (current.Active != activeValue)
            {
                json[Module.p<string>(-1079723679)] = activeValue;
                json[Module.p<string>(-1763951038)] = activeValue ? timeout : null;
            }
            else if (current.Active && activeValue && current.Timeout != timeout)
            {
                json[Module.p<string>(-1079723679)] = activeValue;
                json[Module.p<string>(-1763951038)] = timeout;
            }
        }

        // Plain flags with no paired value are written only when they differ from the current
        // settings.
        if (readOnly != null && current.ReadOnly != readOnly.Value)
            json[Module.r<string>(1909791854)] = readOnly.Value;

        if (tracking != null && current.Tracking != tracking.Value)
            json[Module.o<string>(1035330006)] = tracking.Value;

        if (secure != null && current.Secure != secure.Value)
            json[Module.s<string>(597434979)] = secure.Value;

        var url = Module.s<string>(-1837143046) + key + Module.p<string>(-329172741) + key;

        // The patch is sent even when nothing differed and json is empty.
        var response = await SendJsonAsync<ApiResponse<ChannelSettings>>(url, json).ConfigureAwait(false);

        // A reply with zero items, or with more than one, yields null.
        if (response.Data.Count != 1)
            return null;

        return response.Data.First();
    }

    public async Task<bool> SetReadOnlyAsync(string name, bool enabled)
    {
        // The given value fills the readOnly slot, and every other option stays null so it is left
        // unchanged.
        var result = await SendRequestAsync(name, null, null, null, null, null, null, enabled, null, null).ConfigureAwait(false);

        return result != null;
    }
}
