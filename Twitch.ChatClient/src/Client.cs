/*
 * Turns a viewer profile's metadata into a reply notification for the dataChanged handler, and
 * refills the cheermote cache from the list that Options supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Twitch.ClientApi;
using WebSocketSharp;

public partial class Client : TwitchChatClientBase
{
    public static readonly string BotUserName = "badges/global?version=1&include_vips=1";


    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnMessageReceived(ViewerProfile e)
    {
        // With no handler attached, nothing is built or raised.
        if (dataChanged == null) return;

        string message;

        // A profile without a display-name entry is dropped, and no reply is raised.
        if (!e.Metadata.TryGetValue("display-name", out message))
            return;

        string userName = message;
        // The result of this lookup is ignored, so TargetMessageId gets whatever the call leaves
        // in message.
        e.Metadata.TryGetValue("target-msg-id", out message);
        ReplyMessage reply = new ReplyMessage { UserName = userName, TargetMessageId = message, AvatarUrl = e.AvatarUrl };
        dataChanged(this, reply);
    }

    private async Task LoadCheermotesAsync()
    {
        List<Cheermote> list = await Options.GetCheermoteListAsync();
        // Clearing first means the cache holds only the entries from the latest list.
        CheermoteCache.Clear();
        foreach (Cheermote item in list)
        {
            CheermoteCache.Add(item.Prefix, item);
        }
        Log.Debug(string.Format("Cheermote cache (re)built. {0} cheermotes in map", UserName, CheermoteCache.Count));
    }
}
