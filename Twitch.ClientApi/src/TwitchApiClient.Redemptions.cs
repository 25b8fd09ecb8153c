/*
 * Builds JSON request bodies for redemption, reward and user-action updates and hands them to the
 * class's shared request helpers. MarkRedemption fills a fixed body and delegates to
 * UpdateRedemption, which builds the URL from the three ids and returns one redemption or null.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class TwitchApiClient
{
  public async Task<ChannelPointsRedemption> MarkRedemption(string broadcasterId, string rewardId, string redemptionId)
  {
    var body = new JObject();
    body["status_key"] = "status_value";

    var result = await UpdateRedemption(broadcasterId, rewardId, redemptionId, body).ConfigureAwait(false);
    return result;
  }

  public async Task<ChannelPointsRedemption> UpdateRedemption(string broadcasterId, string rewardId, string redemptionId, JObject body)
  {
    // Path segments alternate with the ids in this order, and a null id is concatenated as empty
    // text.
    var url = string.Concat(new[] { "redemption_path_1", broadcasterId, "redemption_path_2", rewardId, "redemption_path_3", redemptionId });

    var response = await Patch<PagedResponse<List<ChannelPointsRedemption>>>(url, body).ConfigureAwait(false);

    // Any count other than exactly one, including zero, yields null rather than the first item.
    if (response.Data.Count == 1)
      return response.Data[0];

    return null;
  }

  public async Task<PageItem> UpdateRewardFlags(bool? enabled, bool? visible, bool? locked, string route, string name)
  {
    var body = new JObject();

    // Flags passed as null are left out of the body, so three nulls send an empty object.
    if (enabled.HasValue)
      body["enabled_key"] = enabled == true;

    if (visible.HasValue)
      body["visible_key"] = visible == true;

    if (locked.HasValue)
      body["locked_key"] = locked == true;

    return await UpdateReward(route, name, body);
  }

  public async Task<bool> SendUserAction(int userId, string name)
  {
    // An id not in userIds returns false without sending a request.
    if (!userIds.Contains(userId))
      return false;

    var body = new JObject();
    body["name_key"] = name;
    body["id_key"] = userId;

    var url = "user_action_path";

    var result = await Send<DataResponse<object>>(url, body).ConfigureAwait(false);

    // True only when exactly one item comes back.
    return result.Data.Count == 1;
  }
}
