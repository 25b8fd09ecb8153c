/*
 * Fetches a client integrity token through a GraphQL query and returns only the token string, or
 * null when the parsed reply or its integrity part is null.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Twitch.ClientApi.Extensions;
using Twitch.ClientApi.Models;

public partial class TwitchApiClient
{
	public async Task<string> GetClientIntegrityToken(string authToken)
	{
		string query = @"query ClientIntegrity {
			integrity {
				token,
				expiration
			}
		}";

		IntegrityResponse integrityResponse = await PersistedQueryRequest<IntegrityResponse>(query, null, auth:true).ConfigureAwait(false);

		string token = integrityResponse?.Integrity?.Token;
		return token;
	}
}
