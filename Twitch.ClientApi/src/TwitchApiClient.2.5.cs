/*
 * Wraps HTTP calls to the Twitch API. Each method fills a URL template from TwitchApiConstants and
 * sends it through TwitchApiHelper with either the caller's bearer token or
 * AppCredentials.AppToken. It then parses the body with JObject and converts its "data" member
 * into model objects. The methods keep no state of their own and can be called in any order. Only
 * ParsePollAsync catches errors; the others let HTTP, parsing and missing-data failures reach the
 * caller.
 */
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public partial class TwitchApiClient {

	/// <summary>
	/// Takes an edit-page URL rather than a clip id and derives the id from it, then makes the same
	/// request as GetStreamsPagedAsync.
	/// </summary>
	public async Task<List<ApiItem>> GetStreamsAsync( string bearer, string broadcaster_id, string edit_url )
	{
		// Drops the last five characters, e.g. x/y/abc/edit becomes x/y/abc; a string shorter than
		// five characters throws ArgumentOutOfRangeException.
		var url = edit_url.Remove( edit_url.Length - 5, 5 );
		// Keeps what follows the last slash, so x/y/abc gives abc; with no slash LastIndexOf
		// returns -1, nothing is removed and the whole string stays.
		url = url.Remove( 0, url.LastIndexOf( '/' ) + 1 );

		var response = await TwitchApiHelper.SendGetAsync( string.Format( TwitchApiConstants.GetClipInfo, broadcaster_id, url ), bearer );

		var json = JObject.Parse( response.Content.ReadAsStringAsync().Result );

		// If the body has no data member, json["data"] is null and this call throws
		// NullReferenceException.
		return json[ "data" ].ToObject<List<ApiItem>>();
	}

	public async Task<List<ApiItem>> GetStreamsPagedAsync(string bearer, string broadcaster_id, string clip_id ) {
		var response = await TwitchApiHelper.SendGetAsync( string.Format(TwitchApiConstants.GetClipInfo, broadcaster_id, clip_id), bearer);

		var json = JObject.Parse(response.Content.ReadAsStringAsync().Result);

		return json["data"].ToObject<List<ApiItem>>();
	}

	public async Task<List<Twitch.Common.Models.GameInfo>> GetTopGamesAsync()
	{
		var response = await TwitchApiHelper.SendGetAsync( TwitchApiConstants.GetTopGames, AppCredentials.AppToken );

		var json = JObject.Parse( response.Content.ReadAsStringAsync().Result );

		return json[ "data" ].ToObject<List<Twitch.Common.Models.GameInfo>>();
	}

	public async Task<List<Twitch.Common.Models.GameInfo>> SearchGamesAsync( string game_id )
	{
		// Uses the same template as GetGameAsync, but here the value is passed as game_id and
		// every match is returned.
		var response = await TwitchApiHelper.SendGetAsync( string.Format( TwitchApiConstants.GetGameInfo, Program.ClientId, game_id ),
			AppCredentials.AppToken );

		var json = JObject.Parse( response.Content.ReadAsStringAsync().Result );

		return json[ "data" ].ToObject<List<Twitch.Common.Models.GameInfo>>();
	}

	public async Task<Twitch.Common.Models.GameInfo> GetGameAsync( string name )
	{
		var response = await TwitchApiHelper.SendGetAsync( string.Format( TwitchApiConstants.GetGameInfo, Program.ClientId, name ),
			AppCredentials.AppToken );

		var json = JObject.Parse( response.Content.ReadAsStringAsync().Result );

		// Takes only the first match; an empty data array throws instead of returning null.
		return json[ "data" ][ 0 ].ToObject<Twitch.Common.Models.GameInfo>();
	}

	public async Task<List<Twitch.Common.Models.GameInfo>> GetGamesByNamesAsync( List<string> names )
	{
		// Builds repeated name parameters: [A, B] gives name=A&name=B, and an empty list leaves
		// the query empty. Names are appended unchanged, without URL escaping.
		var query = string.Empty;

		foreach ( var name in names ) {
			if ( string.IsNullOrEmpty( query ) ) {
				query = "name=" + name;
				continue;
			}

			query += "&name=" + name;
		}

		var response = await TwitchApiHelper.SendGetAsync( string.Format( TwitchApiConstants.GetGamesIds, Program.ClientId, query ),
			AppCredentials.AppToken );


		var json = JObject.Parse( response.Content.ReadAsStringAsync().Result );

		return json[ "data" ].ToObject<List<Twitch.Common.Models.GameInfo>>();
	}

	public async Task<ApiResponse> LoadUserAsync( int broadcaster_id )
	{
		var response = await TwitchApiHelper.SendGetAsync( string.Format( TwitchApiConstants.GetChannelBadges, Program.ClientId, broadcaster_id ),
			AppCredentials.AppToken );


		var json = JObject.Parse( response.Content.ReadAsStringAsync().Result );

		return json[ "data" ].ToObject<ApiResponse>();
	}

	public async Task<ApiResponse> LoadUserSettingsAsync( int broadcaster_id )
	{
		var response = await TwitchApiHelper.SendGetAsync( string.Format( TwitchApiConstants.GetGlobalBadges, Program.ClientId, broadcaster_id ),
			AppCredentials.AppToken );


		var json = JObject.Parse( response.Content.ReadAsStringAsync().Result );

		return json[ "data" ].ToObject<ApiResponse>();
	}

	public async Task<List<Twitch.Common.Models.Api.Poll>> GetPollsAsync( string broadcast_id )
	{
		var response = await TwitchApiHelper.SendGetAsync( string.Format( TwitchApiConstants.GetPolls, broadcast_id ), AppCredentials.AppToken );

		// Logs the full URI and raw body before parsing, so a response that later fails to parse
		// is still recorded.
		Log.Information( $"Twitch Request -> {response.RequestMessage.RequestUri}\n{response.Content.ReadAsStringAsync().Result}" );

		var json = JObject.Parse(
			response.Content.ReadAsStringAsync().Result );

		return json[ "data" ].ToObject<List<Twitch.Common.Models.Api.Poll>>();
	}

	public async Task<Twitch.Common.Models.Api.Poll> GetPollAsync( string broadcaster_id, string poll_id ) 
	{
		var response = await TwitchApiHelper.SendGetAsync( string.Format( TwitchApiConstants.GetPoll, Program.ClientId, broadcaster_id, poll_id ), AppCredentials.AppToken );

		Log.Information( $"Twitch Request -> {response.RequestMessage.RequestUri}\n{response.Content.ReadAsStringAsync().Result}" );

		var json = JObject.Parse(
			response.Content.ReadAsStringAsync().Result );

		// Only the first poll in data is returned; an empty array throws.
		return json[ "data" ][ 0 ].ToObject<Twitch.Common.Models.Api.Poll>();
	}

	/// <summary>
	/// Creates a poll by POSTing poll_obj to the CreatePoll template and returns the first poll
	/// from the reply.
	/// </summary>
	public async Task<Twitch.Common.Models.Api.Poll> ParsePollAsync( string broadcast_id, JObject poll_obj )
	{
		try
		{
			var response = await TwitchApiHelper.SendPostAsync( string.Format( TwitchApiConstants.CreatePoll, Program.ClientId, broadcast_id ),
				AppCredentials.AppToken, poll_obj );
			

			Log.Information( $"Twitch Request -> {response.RequestMessage.RequestUri}\n{response.Content.ReadAsStringAsync().Result}" );

			var json = JObject.Parse(
				response.Content.ReadAsStringAsync().Result );

			return json[ "data" ][ 0 ].ToObject<Twitch.Common.Models.Api.Poll>();
		} catch( Exception e )
		{
			// Any failure, whether from the request, the parsing or an empty data array, is logged
			// by stack trace only and becomes a null result, so callers must check for null.
			Log.Error( e.StackTrace );
		}

		return null;
	}
}
