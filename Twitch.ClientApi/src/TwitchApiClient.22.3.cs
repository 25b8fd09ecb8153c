/*
 * Each method builds a request path from its arguments, fetches every entry through GetPagedList,
 * then reduces that list to the shape the caller needs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
  public virtual async Task<ShieldModeStatus> GetShieldModeStatus(string firstValue, string secondValue)
  {
    var url = "" + firstValue + "" + secondValue;
    var apiAnswer = await GetPagedList<ShieldModeStatus>(url, -1).ConfigureAwait(false);

    // Any count other than exactly one, including zero, yields null rather than picking an entry.
    if (apiAnswer.Count != 1)
      return null;

    return apiAnswer[0];
  }

  public virtual async Task<List<ChannelListEntry>> GetChannelEntries(string channelId)
  {
    var url = "" + channelId;
    return await GetPagedList<ChannelListEntry>(url, -1).ConfigureAwait(false);
  }

  public virtual async Task<List<string>> GetVirtualVips(string channel)
  {
    var url = "" + channel + "";
    List<ChannelRecord> apiAnswer = await GetPagedList<ChannelRecord>(url, -1).ConfigureAwait(false);
    // Keeps records with a fourth parameter, converts it to a string and drops duplicate names.
    return apiAnswer.Where(x => x.Params != null && x.Params[3] != null).Select(x => x.Params[3].As<string>()).Distinct().ToList();
  }

  public virtual async Task<List<TwitchUser>> GetVirtualChannelEditors(string channel)
  {
    var url = "" + channel + "";
    List<ChannelRecord> apiAnswer = await GetPagedList<ChannelRecord>(url, -1).ConfigureAwait(false);

    return apiAnswer
      .Where(x => x.Params != null)
      .Select(x => x.Params[3] != null ? new TwitchUser(x.Params[3].As<string>(), x.Params[1]) : new TwitchUser(x.Params[1]))
      .Distinct()
      .ToList();
  }
}
