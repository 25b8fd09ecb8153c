/*
 * Retrieves emoticons by requesting the same chat-assets URL used for badges and deserializing the
 * body as an EmoticonSet. Looking up a single emote reuses the full list and filters it locally.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.ClientApi.Core;
using Twitch.Common.Enums;
using Twitch.Common.Utilities;

public partial class TwitchApi
{
    #region GetEmoticonById
    public async Task<Emoticon> GetEmoticonAsync(string clientId, string emoteId)
    {
        var emoticons = await GetEmoticonsAsync(clientId)
            .ConfigureAwait(false);

        // Each Id is converted to a string and compared to emoteId with case-sensitive equality;
        // the result is null when no emoticon matches.
        return emoticons.FirstOrDefault(x => x.Id.ToString() == emoteId);
    }

    public async Task<List<Emoticon>> GetEmoticonsAsync(string clientId)
    {
        List<Emoticon> emoticons;

        var url = $"{TwitchUrl.ChatAssets}={clientId}";
        var response = await SendApiRequestAsync(RequestMethod.Get, url)
            .ConfigureAwait(false);

        string responseData;
        using (var content = response.Content)
            responseData = await content.ReadAsStringAsync()
                .ConfigureAwait(false);

        // The list comes from the Emoticons property of the wrapping set object, not from the
        // top-level JSON.
        emoticons = JsonConvert.DeserializeObject<EmoticonSet>(responseData)
            .Emoticons;

        return emoticons;
    }
    #endregion GetEmoticonById

}
