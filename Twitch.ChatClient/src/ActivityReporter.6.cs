/*
 * Forwards flag, charity and shield-mode requests from the chat client to Transport, awaiting each
 * call and passing its result back unchanged. Calls that act for the client pass User.Id as the
 * acting account. GetCharityCampaignAsync checks IsConnected before calling out, while the other
 * methods call Transport directly.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Channels;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Common.IO;
using Serilog;
using WebSocketSharp;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
#pragma warning disable MA0047	// Declare types in namespaces
public partial class ActivityReporter : TwitchChatClientBase
{
    // ---------------------------------------------------------------------------- //

    #region API Utility

    public async Task SendFlagAsync( string userName )
    {
        await Transport.SendFlagAsync( userName, true ).ConfigureAwait( false );
    }

    public async Task ResetFlagAsync( string userName )
    {
        // Clears the flag by sending false through the retrying path with a retry count of zero.
        await Transport.SendFlagWithRetryAsync( userName, false, 0 );
    }

    public async Task SendFlagAsync( string userName, int retryCount )
    {
        // Unlike the one-argument overload, this goes through the retrying path with the caller's
        // retry count.
        await Transport.SendFlagWithRetryAsync( userName, true, retryCount );
    }

    /// <summary>
    /// Returns the active charity campaign information.
    /// Returns null if the client is not connected.
    /// </summary>
    public async Task<CharityData?> GetCharityCampaignAsync()
    {
        // Returns before touching Transport, so a null result may also mean the client is
        // disconnected.
        if ( !IsConnected )
            return null;
        return await Transport.GetCharityDataAsync( User.Id ).ConfigureAwait( false );
    }

    public async Task<ShieldModeStatus?> GetShieldModeAsync( string channelName )
    {
        return await Transport.GetShieldModeStatusAsync( channelName, User.Id );
    }

    public async Task<bool> SetChannelFlagAsync( string channelName )
    {
        return await Transport.SetFlagAsync( channelName, User.Id );
    }

    #endregion

    // ---------------------------------------------------------------------------- //
}
