/*
 * Extends the client with a viewer listing built from paged user records, a shield-mode check that
 * reduces a status lookup to a bool, and three thin helpers that send a JSON body through
 * SendRequestAsync. Each helper takes its data key and fourth argument from Module lookups.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class TwitchApiClient
{
	/// <summary>
	/// Get the usernames of all users current viewing a channel
	/// </summary>
	public async Task<IEnumerable<TwitchUser>> GetViewersAsync( string channelName )
	{
		string url = Module.o<string>(-870074779) + channelName + Module.s<string>(-316196177);

		// The URL is the channel name placed between two Module strings.
		var chatters = await GetAllPagesAsync<UserRecord>( url, -1 ).ConfigureAwait( continueOnCapturedContext: false );

		var result = new List<TwitchUser>();

		foreach( var user in chatters )
		{
			var twitchUser = new TwitchUser();
			twitchUser.Id = user.Id;
			twitchUser.Name = user.Login;
			twitchUser.Display = user.Display;
			// Every entry gets the Viewer role, because the records carry no role to copy.
			twitchUser.Role = ViewerRole.Viewer;

			result.Add( twitchUser );
		}

		return result;
	}

	/// <summary>
	/// Is shield mode active 
	/// </summary>
	/// <param name="channelName">The channel to check</param>
	public async Task<bool> IsShieldModeActiveAsync( string channelName, string scope )
	{
		var result = await GetShieldModeStatusAsync( channelName, scope ).ConfigureAwait( continueOnCapturedContext: false );

		// A missing status counts as inactive instead of raising an error.
		if( result == null )
		{
			return false;
		}
		
		return result.IsActive;
	}

	protected internal async Task<T> SendJsonValueAsync<T>( string endpoint, JObject payload )
	{
		var dataKey = Module.s<string>(1655771843);

		return await SendRequestAsync<T>( endpoint, dataKey, payload, Module.p<string>(1782662485) ).ConfigureAwait( continueOnCapturedContext: false );
	}

	/// <summary>
	/// Passes the same fourth argument as SendJsonAsync, unlike SendJsonValueAsync, and differs
	/// from SendJsonAsync only in its data key and its bool result.
	/// </summary>
	internal async Task<bool> SendJsonBoolAsync( string endpoint, JObject body )
	{
		var dataKey = Module.q<string>(-994088461);

		return await SendRequestAsync<bool>( endpoint, dataKey, body, Module.r<string>(1281878730) ).ConfigureAwait( continueOnCapturedContext: false );
	}

	internal async Task<T> SendJsonAsync<T>( string endpoint, JObject body )
	{
		var dataKey = Module.s<string>(-655453186);

		return await SendRequestAsync<T>( endpoint, dataKey, body, Module.r<string>(1281878730) ).ConfigureAwait( continueOnCapturedContext: false );
	}
}
