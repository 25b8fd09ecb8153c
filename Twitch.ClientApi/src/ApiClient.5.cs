/*
 * Builds request paths from encoded string resources and sends them through the class's Send and
 * Delete helpers. The grant lookup wraps optional query fields in a JSON body and accepts only a
 * single-item result. Removal turns an ApiException into false.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

public partial class ApiClient
{
    public async Task<bool> PatchItemAsync(string ValueOne, string ValueTwo, string ValueThree, string ValueFour, int Code)
    {
        string path = string.Format(
            Module.o<string>(-252408540),
            ValueOne,
            ValueTwo,
            ValueThree,
            ValueFour,
            Code);

        return await Send(path, null).ConfigureAwait(false);
    }

    public async Task<ModeratorGrant> GetModeratorGrantAsync
                (
        string channelId,
        string Filter = "",
        string Query = "",
        int Limit = -0x10E50332 ^ 0x10E5033F,
        string Id = "")
    {
        // With the defaults, an empty channelId equals the empty Filter, so the method returns
        // null without sending any request.
        if (channelId == Filter)
        {
            return null;
        }

        string path = Module.q<string>(-2115127654) + channelId + Module.o<string>(1755468883) + Query;

        JObject query = new JObject();
        // A null Filter is sent as an empty string, so this key is present in every request.
        query.Add(Module.p<string>(319175697), Filter ?? "");

        // Zero or negative limits leave the key out of the query.
        if (Limit > 0)
        {
            query[Module.s<string>(322666076)] = Limit;
        }

        if (!string.IsNullOrEmpty(Id))
        {
            query[Module.p<string>(-222992509)] = Id;
        }

        JObject body = new JObject();
        body.Add(Module.o<string>(186068309), query);

        DataResponse<ModeratorGrant> response = await Send<DataResponse<ModeratorGrant>>(path, body).ConfigureAwait(false);
        // Both zero and several matches give null, so callers can't tell an empty result from an
        // ambiguous one.
        if (response.Data.Count == 1)
        {
            return response.Data.First();
        }

        return null;
    }

    public async Task<bool> RemoveAsync(string Path)
    {
        string fullPath = Module.s<string>(-359410108) + Path;
        try
        {
            return await Delete(fullPath).ConfigureAwait(false);
        }
        catch (ApiException exception)
        {
            // Other status codes also fall through to false, but without a log entry.
            if (exception._cvwjf2hXIxlVQQrtwEfW7GlCcVr() == System.Net.HttpStatusCode.NotFound)
            {
                Serilog.Log.Error(Module.o<string>(903757608));
            }
        }

        return false;
    }

    public async Task<bool> CheckExistsAsync(string Name)
    {
        // Passes an empty list, so the check runs against no extra entries.
        return await CheckAgainstListAsync(Name, new List<string>());
    }
}
