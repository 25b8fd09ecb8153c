/*
 * Three request helpers on the partial PageLoader. FetchTokenAsync and FetchEntryAsync build a
 * JObject payload and send it with a path through a shared generic helper, then pick one element
 * from the typed response or return null. GetResultAsync forwards a GET with no body and a JSON
 * content type to a second helper.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Twitch.Common;

public partial class PageLoader
{
    public async System.Threading.Tasks.Task<_YOnbbHPfQIDwr298abBan3DMvP1A> FetchTokenAsync(string Id, string Query)
    {
        var url = "json_web_token";
        // A null Id becomes an empty string, so the "username" key is always present.
        var payload = new JObject
        {
            ["username"] = Id ?? ""
        };

        // For a null or empty Query the "password" key is left out entirely rather than sent
        // empty.
        if (!string.IsNullOrEmpty(Query))
        {
            payload["password"] = Query;
        }

        // Only ApiException is swallowed, giving null; any other exception propagates to the
        // caller.
        try
        {
            var response = await this._M3pQsVU7zMfMZAgTxdofqZqhotd<ApiResponse3<_YOnbbHPfQIDwr298abBan3DMvP1A>>(
                url,
                payload).ConfigureAwait(false);

            // Any non-empty list yields its first element; later elements are ignored.
            if (response._1wW7HhmavuxzLVYAoCjFwkIhNeK.Count > 0)
            {
                return response._1wW7HhmavuxzLVYAoCjFwkIhNeK[0];
            }
        }
        catch (ApiException)
        {
        }

        return null;
    }

    public async System.Threading.Tasks.Task<_Pg59O4CkbemLklX7n0peStGibqp> FetchEntryAsync(_Pg59O4CkbemLklX7n0peStGibqp Entry, string userId)
    {
        // A null Entry returns before any request is sent.
        if (Entry == null)
        {
            return null;
        }

        var url = "/v5/user/" + userId;
        var payload = new JObject
        {
            ["limit"] = Entry._9KYNBETkXlcHxa69aPkDsHn4pxm,
        };

        payload["on_site_notifications"] = Entry._Q7DRwnIDN0ZalIWYxPvWzmiqjVr;
        payload["all_notifications"] = Entry._YQhBpDlGwR7Z0UhWUu9BdYSuVdT;
        payload["filter"] = Entry._seXbUYjFqFUFZrU3KBUIN3HOf50;
        payload["live"] = Entry._WY6hkxLxqnHlR0W7MupYZux5ffh;

        payload["granularity"] = Entry._AcMIqpIxGiecTkQBxR3sH2HvvzM;
        payload["period"] = Entry._kKmaZDcxfg1itJIHB62GVqGZcRs;

        // Each optional cursor is written only when its object is non-null and its flag is true,
        // together with a "has_" marker. For example, a set offset of 40 adds has_offset true and
        // offset 40.
        if (Entry._0uBetL8NWN7V8h9COiDHnWeXmU6 != null)
        {
            if (Entry._0uBetL8NWN7V8h9COiDHnWeXmU6._DqwSR5Ga6Zia2adwOz778VnEgXD)
            {
                payload["has_after"] = true;
                payload["after"] = Entry._0uBetL8NWN7V8h9COiDHnWeXmU6._P5azeQl90nnTXyZpZ16BHCSSI0C;
            }
        }

        if (Entry._XoKrl4aB2eSPkBo0KqYAmq2qZ5u != null)
        {
            if (Entry._XoKrl4aB2eSPkBo0KqYAmq2qZ5u._DqwSR5Ga6Zia2adwOz778VnEgXD)
            {
                payload["has_offset"] = true;
                payload["offset"] = Entry._XoKrl4aB2eSPkBo0KqYAmq2qZ5u._3efdTu1KW8ozeGD7WruTIguA1WT;
            }
        }

        if (Entry._t2ecqxiYRE9DKYqMW6DuKMIkmVK != null)
        {
            if (Entry._t2ecqxiYRE9DKYqMW6DuKMIkmVK._DqwSR5Ga6Zia2adwOz778VnEgXD)
            {
                payload["has_before"] = true;
                payload["before"] = Entry._t2ecqxiYRE9DKYqMW6DuKMIkmVK._PfwOFrkocRksuatVxqRRoahal5C;
            }
        }

        // When this flag is false the "api_limit" key is left out, not sent as false.
        if (Entry._OiPNnpOeGwNijedcCTYBZR2YokP)
        {
            payload["api_limit"] = true;
        }

        var response = await this._M3pQsVU7zMfMZAgTxdofqZqhotd<ApiResponse2<System.Collections.Generic.List<_Pg59O4CkbemLklX7n0peStGibqp>>>(
            url,
            payload).ConfigureAwait(false);

        // Exactly one element is required; an empty list or two or more elements both give null.
        if (response._AamKjA4qFIB9RlQAP5tEp14MiIw.Count == 1)
        {
            return response._AamKjA4qFIB9RlQAP5tEp14MiIw[0];
        }

        return null;
    }

    public async Task<T> GetResultAsync<T>(string Endpoint)
    {
        // Exceptions from the helper are not caught here.
        return await this._BPXgDmfHrfvly6505nKJ51wFGGp<T>(
            Endpoint,
            "GET",
            null,
            "application/json").ConfigureAwait(false);
    }
}
