using System;
using System.Threading.Tasks;

public partial class ShieldModeService : ChatConnectionBase
{
    /// <summary>
    /// async void handler: exceptions thrown by SendAsync are not observable by the caller that
    /// raised Reconnecting.
    /// </summary>
    private async void OnEventAsync(object sender, EventArgs e)
    {
        if (!IsConnected)
        {
            return;
        }

        Log.Debug("" + connectionName + "");

        await SendAsync("");

        if (!string.IsNullOrEmpty(currentChannel))
        {
            await SendAsync("" + currentChannel);
            await SendAsync("" + userName);
            await SendAsync("" + userName + "" + userName);
        }
        else
        {
            await SendAsync("" + userName);
            await SendAsync("" + userName + "" + userName);
        }

        // Unsubscribing after the first successful pass means later reconnects no longer replay
        // setup; a disconnected early return keeps the handler attached.
        Reconnecting -= OnEventAsync;
    }

    public async Task<bool> ExistsAsync(string name, string value)
    {
        return await store.CheckExistsAsync(name, value).ConfigureAwait(false);
    }

    public async Task<bool> PageExistsAsync(string source, string fileName, int pageNumber, string token)
    {
        var result = await store.FetchPageAsync(source, fileName, pageNumber, token).ConfigureAwait(false);
        // A null result counts as a missing page.
        return result != null;
    }
}
