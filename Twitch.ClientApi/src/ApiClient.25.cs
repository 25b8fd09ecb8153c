using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Twitch.Common.Enums;

public partial class ApiClient
{
    public async Task<List<Viewer>> Subscribers(string channelName)
    {
        // A null or empty channel name returns an empty list without making any request.
        if (string.IsNullOrEmpty(channelName))
        {
            return new List<Viewer>();
        }

        // The request address is a string from Module.r followed by the channel name as given,
        // without URL encoding.
        var data = await GetList<ChatterEntry>(Module.r<string>(-1508153532) + channelName, 100);
        var temp = new List<Viewer>();

        foreach (var item in data)
        {
            // Every entry is given the Subscriber role, whatever its own data holds.
            temp.Add(new Viewer { Name = item.Name, Id = item.Id, Login = item.Login, Role = ViewerRole.Subscriber });
        }

        return temp;
    }

    public async Task<List<Chatter>> Users(string userName)
    {
        // The user name is URL-encoded before it is appended to the string from Module.o.
        var uri = Module.o<string>(113699677) + WebUtility.UrlEncode(userName);

        return await GetList<Chatter>(uri, -1).ConfigureAwait(false);
    }
}
