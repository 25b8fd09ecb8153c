/*
 * Runs ExecuteRequest for the endpoint with the given JSON and fixed extra arguments, returning
 * its typed result unchanged.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Twitch.Common.Models.Api;

public partial class TwitchApiClient
{
    protected async Task<T> GetSingle<T>(string endpoint, JObject json) where T : class
    {
        return await ExecuteRequest<T>(endpoint, "<method>", json, "<field>").ConfigureAwait(false);
    }
}
