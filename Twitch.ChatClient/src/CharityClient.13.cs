using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Security.Cryptography;

using Newtonsoft.Json;
using Twitch;
using WebSocket = WebSocketSharp.WebSocket;

public partial class CharityClient : IrcClientBase
{
    /// <summary>
    /// Answers false without calling the API while a reconnect is pending or when the channel is
    /// the signed-in account's own.
    /// </summary>
    private async Task<Boolean> CheckChannelAsync(string channel, string scope)
    {
        if (this.ShouldReconnect)
            return false;

        // The && short-circuits, so the API is only queried for channels other than the account's
        // own.
        return channel != this.ConnectedUser.Id && await this.Api2._Tc9DK1AbCB1kpl73wZBfkfn8EdsA(this.ConnectedUser.Id, channel, scope).ConfigureAwait(false);
    }
}
