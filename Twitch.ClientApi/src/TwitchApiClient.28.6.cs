/*
 * Both methods build a JSON payload from their arguments and hand it, with a URL, to another class
 * member, returning either a yes/no check or that member's response.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class TwitchApiClient
{
	public async Task<bool> HasSingleResultAsync(string name, int itemId)
	{
		// Listed item IDs return false without building any payload.
		if (_waVMeuFEUp01in5tB412MTav6Gi.Contains(itemId))
		{
			return false;
		}

		var url = _k22SupRHD4eSf43P0m5OQyizKhJ.p<string>(2139088722);
		var payload = new JObject();
		payload[_k22SupRHD4eSf43P0m5OQyizKhJ.r<string>(-1528304124)] = name;
		payload[_k22SupRHD4eSf43P0m5OQyizKhJ.o<string>(-1349579085)] = itemId;
		var response = await _va1JHrkGC9hCbwXoFsBHujYQwES<ApiResponse<object>>(url, payload).ConfigureAwait(false);
		// Exactly one element gives true; zero or several give false.
		return response._oel5s1R0cggB0fmhNHTzPYdOTHf.Count == 1;
	}

	public async Task<ApiResponse3> UpdateFlagsAsync(string url, string body, bool? firstFlag, bool? secondFlag, bool? thirdFlag)
	{
		// With all three flags null, nothing is sent and null is returned.
		if (!firstFlag.HasValue && !secondFlag.HasValue && !thirdFlag.HasValue)
		{
			return null;
		}

		var payload = new JObject();
		// Only flags with a value are added, so unset ones are left out rather than sent as false.
		if (firstFlag.HasValue)
		{
			payload[_k22SupRHD4eSf43P0m5OQyizKhJ.r<string>(1439865065)] = firstFlag == true;
		}
		if (secondFlag.HasValue)
		{
			payload[_k22SupRHD4eSf43P0m5OQyizKhJ.q<string>(-470294554)] = secondFlag == true;
		}
		if (thirdFlag.HasValue)
		{
			payload[_k22SupRHD4eSf43P0m5OQyizKhJ.s<string>(44275176)] = thirdFlag == true;
		}
		var response = await _qBmCyQCJKRHwiWXFzbKrZCt8fgk(url, body, payload);
		return response;
	}
}
