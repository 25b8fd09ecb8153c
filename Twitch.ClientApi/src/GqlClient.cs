/*
 * Fetches one page of data for a title, optionally from a cursor, and returns the first result or
 * null; the other methods build request strings from fixed parts and caller arguments and return
 * the sent request's bool result.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class GqlClient
{
	public async Task<PageData> FetchPageAsync(string title, string cursor)
	{
		// Craft the request arguments
		var args = new JObject();
		args.Add("", title ?? "");
		// The cursor is added only when non-empty, so a null or empty cursor requests without one.
		if (!string.IsNullOrEmpty(cursor))
		{
			args[""] = cursor;
		}

		var graphQLQueryFile = "";

		try
		{
			var response = await GqlRequestAs<ApiResponse<PageData>>(graphQLQueryFile, args).ConfigureAwait(false);
			// No returned items gives null, the same result as a failed request.
			if (response.Data.Count > 0)
			{
				return response.Data[0];
			}

			return null;
		}
		catch (GqlRequestException)
		{
			// Only GqlRequestException is turned into null; any other exception still propagates.
			return null;
		}
	}

	public async Task<bool> RequestByKeyAsync(string key)
	{
		return await SendKeyedRequestAsync<bool>(key, "", null, "").ConfigureAwait(false);
	}

	public async Task<bool> ConcatRequestAsync(string prefix, string suffix)
	{
		var request = string.Concat("", prefix, "", suffix);
		return await SendRequestAsync(request).ConfigureAwait(false);
	}

	public async Task<bool> ConcatPartsRequestAsync(string first, string second, string third)
	{
		var request = string.Concat(new string[] { "", first, "", second, "", third });
		return await SendRequestAsync(request).ConfigureAwait(false);
	}
}
