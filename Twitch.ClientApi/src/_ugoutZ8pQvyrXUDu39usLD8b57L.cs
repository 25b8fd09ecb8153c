/*
 * Builds request payloads from string arguments and hands each one to the shared
 * _SiEyrqPujgChr0RgO6uO3pxBYzL sender. The GraphQL checks pass a single JSON string with a null
 * body, while the other two methods pass a string plus a JObject body. The boolean checks return
 * false without sending anything when their two inputs are equal, and TimeoutAsync returns null in
 * that case. Only TimeoutAsync uses the generic sender, and it unwraps a single Timeout from the
 * response list.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public partial class _ugoutZ8pQvyrXUDu39usLD8b57L
{
	private async Task<bool> CheckKeyPairAsync(string firstValue, string secondValue)
	{
		// Equal arguments short-circuit to false, so identical channel and user logins never reach
		// the sender.
		if (firstValue == secondValue)
			return false;

		// The GraphQL request goes in the first argument; the second is null.
		var url = "{" + "\"operationName\":\"Chat_CheckUserBan\"," + "\"query\":\"query Chat_CheckUserBan($channelLogin:String!,$userLogin:String!){user(login:$channelLogin){id roles{isAffiliate isPartner}}targetUser:user(login:$userLogin){id bannedStatus(channelID:$channelLogin){reason bannedAt}}}\"," + "\"variables\":{\"channelLogin\":\"" + firstValue + "\",\"userLogin\":\"" + secondValue + "\"}}";

		return await _SiEyrqPujgChr0RgO6uO3pxBYzL(url, null).ConfigureAwait(false);
	}

	private async Task<bool> CheckNamePairAsync(string firstValue, string secondValue)
	{
		if (firstValue == secondValue)
			return false;

		var url = "UNREADABLE_NAME_PREFIX" + firstValue + "\",\"userLogin\":\"" + secondValue + "\"}}";

		return await _SiEyrqPujgChr0RgO6uO3pxBYzL(url, null).ConfigureAwait(false);
	}

	private async Task<bool> SendValueAsync(string value, string prefix, string suffix, string label)
	{
		if (string.IsNullOrEmpty(value))
			value = "f8f1f385d857f4e3c90b301d52c34de762e00d7f28329ac0d7c4283424f4138d";

		// A null or empty value first becomes the first constant, which must also appear in
		// _vZRrl99lcxSa6qP9tmgG2aMjjff to survive this check. Otherwise the second constant is
		// sent.
		if (!_vZRrl99lcxSa6qP9tmgG2aMjjff.Any(item => item == value))
			value = "ae5e4fda2b67ba3385d044e23a9c79c0f18a2afa7b5095fb9c23aaca365422c1";

		var url = "UNREADABLE_VALUE_PREFIX" + prefix + "UNREADABLE_VALUE_SEPARATOR" + suffix;

		var obj2 = new JObject
		{
			{
				"UNREADABLE_LABEL_KEY",
				label
			},
			{
				"UNREADABLE_VALUE_KEY",
				value
			}
		};

		return await _SiEyrqPujgChr0RgO6uO3pxBYzL(url, obj2).ConfigureAwait(false);
	}

	private async Task<Timeout> TimeoutAsync(string code, string message, int status = 0, string reason = null)
	{
		if (code == message)
			return null;

		var url = "UNREADABLE_TIMEOUT_PREFIX" + code + "UNREADABLE_TIMEOUT_SEPARATOR" + code;

		var obj = new JObject
		{
			{
				"remainingMessage",
				 message ?? ""
			}
		};

		// A status of zero or below leaves messageLength out of the body entirely.
		if (status > 0)
			obj.Add("messageLength", status);

		if (!string.IsNullOrEmpty(reason))
			obj["UNREADABLE_REASON_KEY"] = reason;

		var request = new JObject
		{
			{ "UNREADABLE_DATA_KEY", obj }
		};

		var response = await _SiEyrqPujgChr0RgO6uO3pxBYzL<ApiResponse<Timeout>>(url, request).ConfigureAwait(false);

		// An empty response list and one with several entries both yield null. Only a list of
		// exactly one entry is returned.
		if (response._JtzivEa1D7HUq4tU2Kn33XBainG.Count != 1)
			return null;

		return response._JtzivEa1D7HUq4tU2Kn33XBainG.First();
	}
}
