/*
 * Builds a channel URL from two caller strings, fetches the list, and returns its single entry.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Net.Http;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<Channel> GetChannelAsync(string channelName, string partTwo)
    {
        var url = Module.r<string>(-1814013051) + channelName + Module.s<string>(-646696669) + partTwo;

        var channels = await GetListAsync<Channel>(url, -1).ConfigureAwait(false);

        // Zero or several results both yield null.
        if(channels.Count == 1)
        {
            return channels[0];
        }

        return null;
    }
}
