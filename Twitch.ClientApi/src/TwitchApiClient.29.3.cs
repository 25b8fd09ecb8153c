/*
 * Sends only the channel settings that differ from the channel's current state, and checks whether
 * a channel can be fetched. UpdateChannelSettings loads the channel, builds a JObject from the
 * requested values that differ from the loaded ones, sends it to an endpoint that contains the
 * name twice, and returns the channel only when exactly one comes back. CheckChannelAsync passes
 * its key and force flag to FetchChannelsAsync, with every other argument null.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
    #region Channel Settings
    public async Task<ChannelModel> UpdateChannelSettings(string name, bool? firstFlag = null, int? limit = null, bool? secondFlag = null, bool? thirdFlag = null, bool? fourthFlag = null, bool? fifthFlag = null, int? offset = null, bool? sixthFlag = null, int? pageSize = null)
    {
        // Load the current channel so that only changed values are sent
        ChannelModel channel = await GetChannelByNameAsync(name).ConfigureAwait(false);
        // When the lookup yields null, no request is sent and the caller gets null.
        if (channel == null)
        {
            return null;
        }

        JObject jObject = new JObject();
        // When the flag is already on and stays on, the pair is written only if limit changed.
        // When the flag flips, the new flag is written along with limit if turning on, or null if
        // turning off. Example: FirstFlag false, Limit 5, call with true and 10, writes true and
        // 10.
        if (firstFlag.HasValue)
        {
            bool value = firstFlag.GetValueOrDefault();
            if (channel.FirstFlag && value)
            {
                if (channel.Limit != limit)
                {
                    jObject[Module.q<string>(1969145088)] = value;
                    jObject[Module.q<string>(2003098764)] = limit;
                }
            }
            else if (channel.FirstFlag != value)
            {
                jObject[Module.r<string>(-531363637)] = value;
                jObject[Module.q<string>(2003098764)] = value ? limit : null;
            }
        }
        // A null argument leaves its field out, and an unchanged value is not written.
        if (secondFlag.HasValue)
        {
            bool value = secondFlag.GetValueOrDefault();
            if (channel.SecondFlag != value)
            {
                jObject[Module.r<string>(1250328145)] = value;
            }
        }
        if (thirdFlag.HasValue)
        {
            bool value = thirdFlag.GetValueOrDefault();
            if (channel.ThirdFlag != value)
            {
                jObject[Module.p<string>(1519167838)] = value;
            }
        }
        if (fourthFlag.HasValue)
        {
            bool value = fourthFlag.GetValueOrDefault();
            if (channel.FourthFlag != value)
            {
                jObject[Module.s<string>(-1993672203)] = value;
            }
        }
        // This follows the same paired rule as firstFlag, using offset as the paired value.
        if (fifthFlag.HasValue)
        {
            bool value = fifthFlag.GetValueOrDefault();
            if (channel.FifthFlag && value)
            {
                if (channel.Offset != offset)
                {
                    jObject[Module.o<string>(1225168665)] = value;
                    jObject[Module.r<string>(-1788001394)] = offset;
                }
            }
            else if (channel.FifthFlag != value)
            {
                jObject[Module.r<string>(-1353954317)] = value;
                jObject[Module.p<string>(1695986216)] = value ? offset : null;
            }
        }
        // This follows the same paired rule, using pageSize as the paired value.
        if (sixthFlag.HasValue)
        {
            bool value = sixthFlag.GetValueOrDefault();
            if (channel.SixthFlag && value)
            {
                if (channel.PageSize != pageSize)
                {
                    jObject[Module.p<string>(2065919015)] = value;
                    jObject[Module.o<string>(1001094988)] = pageSize;
                }
            }
            else if (channel.SixthFlag != value)
            {
                jObject[Module.o<string>(1498392981)] = value;
                jObject[Module.s<string>(1128162461)] = value ? pageSize : null;
            }
        }

        string apiEndpoint = Module.q<string>(1972914323) + name + Module.q<string>(-832205900) + name;
        // The request is sent even when the object is empty because nothing differed.
        PagedResponse<ChannelModel> response = await SendJsonRequestAsync<PagedResponse<ChannelModel>>(apiEndpoint, jObject).ConfigureAwait(false);
        // Zero or several returned channels both give null.
        if (response.Data.Count == 1)
        {
            return response.Data.First();
        }
        return null;
    }
    #endregion

    #region Channel
    /// <summary>
    /// Returns true only when the fetch produces a non-null channel.
    /// </summary>
    public async Task<bool> CheckChannelAsync(string key, bool isForced)
    {
        ChannelModel result = await FetchChannelsAsync(key, null, null, null, null, null, null, isForced, null, null).ConfigureAwait(false);
        return result != null;
    }
    #endregion
}
