/*
 * Pages through a JSON API by requesting a URL, reading an "id" token from each response's map,
 * and requesting BasePath plus that token until there is no token, a page comes back empty, or
 * enough items have been collected. The two public methods build URLs and collect every page. An
 * InternalServerError ends paging early and returns the items gathered so far.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Module = Common.Module;

public partial class _iAnyruWATj3d1o9xZ1YwuVADS2w
{
     private async Task<List<T>> _HDz0J5AU3ydX6Vul9BYZfP2AGmR<T>(string BasePath, int MinCount)
	{
		List<T> items = new List<T>();
		string continuationToken = String.Empty;
		string currentUrl = BasePath ?? "";
		try
		{
		    bool more;
		    do
			{
				ApiResponse3<List<T>> response = 
                await _hiLAilVZmhaRGSeDw4zlBNJPNrK<ApiResponse3<List<T>>>(currentUrl);
				 
				if (response._LQ2vyN60z0gW36wZUEb9HMk8J4g != null && response._LQ2vyN60z0gW36wZUEb9HMk8J4g.TryGetValue("id", out continuationToken))
				{
					// The token is appended to BasePath, not currentUrl, so only the latest token
					// is sent each time.
					currentUrl = BasePath + "&id=" + continuationToken;
					more = response._IpMdBCXjt6RLshu7ZLXWVnBHxki.Count != 0;
				}
				else
					more = false;
				if (response._IpMdBCXjt6RLshu7ZLXWVnBHxki != null)
					items.AddRange(response._IpMdBCXjt6RLshu7ZLXWVnBHxki);
				else
					Log.Debug(Module.s<string>(980554375) + currentUrl);
			}
		    while (!string.IsNullOrEmpty(continuationToken) & more && (items.Count < MinCount || MinCount < 1));
		}
		catch(ApiException ex)
		{
			if(ex._noRl86DdSjXmjduu2RB3UWQdmnE() == HttpStatusCode.InternalServerError)
			{
				// For some reason sometime twitch gives a server error 500 in this case we just ignore that error and 
				// return what we have
				return items;
			}
			throw;
		}
		return items;
	}

    public async Task<CachedPage?> FetchFirstAsync(string Host, string Resource)
	{
		string url = Module.o<string>(-799506115) + Host + Module.r<string>(593031893) + Resource;
		// -1 fetches every page even though only the first item is returned.
		List<CachedPage>? pages = await _HDz0J5AU3ydX6Vul9BYZfP2AGmR<CachedPage>(url, -1).ConfigureAwait(false);

		if (pages.Count > 0)
			return pages[0];

		return null;
	}

	public async Task<List<CachedPage>> FetchItemsAsync(string Id)
	{
		string url = Module.r<string>(-1898592589) + Id + Module.s<string>(-279827314);
        return await _HDz0J5AU3ydX6Vul9BYZfP2AGmR<CachedPage>(url, -1).ConfigureAwait(false);
	}
}
