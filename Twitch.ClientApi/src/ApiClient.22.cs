/*
 * Wraps channel, chatter and viewer lookups and a generic JSON request as async methods, each
 * delegating to a helper (GetChannelInfo, FetchChatters, GetList, SendRequest) and awaiting with
 * ConfigureAwait(false). Only the viewer lookup reshapes its data, turning user summaries into
 * Viewer records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Twitch.Common.Enums;

public partial class ApiClient
{
  public async Task<bool> IsChannelLiveAsync(string channelName, string username)
  {
    var channel = await GetChannelInfo(channelName, username).ConfigureAwait(false);
    // A null channel yields false rather than throwing.
    return channel?.IsLive == true;
  }

  public async Task<List<Viewer>> GetChattersAsync(Viewer channel)
  {
    var viewers = await FetchChatters(channel).ConfigureAwait(false);
    // A null result is returned as null, not as an empty list, so callers must check for null.
    if (viewers == null)
    {
      Log.Debug(Module.p<string>(-2131561641) + channel.Name + Module.s<string>(1314090404));
      return null;
    }
    Log.Debug(Module.r<string>(-318975912), channel.Name, viewers.Count);
    return viewers;
  }

  public async Task<IEnumerable<Viewer>> GetChannelViewersAsync(string channelName)
  {
    var query = Module.o<string>(-1631944648) + channelName + Module.p<string>(73655955);
    var users = await GetList<UserSummary>(query, -1).ConfigureAwait(false);
    var viewers = new List<Viewer>();
    foreach (var user in users)
    {
      // Every user gets the plain Viewer role, whatever else the summary holds.
      viewers.Add(new Viewer
      {
        Id = user.Id,
        Name = user.Login,
        DisplayName = user.Display,
        Role = ViewerRole.Viewer
      });
    }
    return viewers;
  }

  public async Task<T> FetchJsonAsync<T>(string url, JObject payload)
  {
    // There is no error handling here, so any failure from SendRequest reaches the caller.
    return await SendRequest<T>(url, Module.p<string>(1268313432), payload, Module.o<string>(876062968)).ConfigureAwait(false);
  }
}
