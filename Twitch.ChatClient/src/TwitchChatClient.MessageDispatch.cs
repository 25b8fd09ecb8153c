using System;
using Twitch.ChatClient;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public partial class TwitchChatClient : TwitchChatClientBase
{
    /// <summary>
    /// This returns null when the key is absent instead of throwing.
    /// </summary>
    private string GetTagValue(Dictionary<string, string> tags, string key)
    {
        string result;
        tags.TryGetValue(key, out result);
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void HandleMessage(ChatViewer viewer)
    {
        // The command is compared against a fixed set of values, and only the first match is
        // handled. An unmatched command still goes on to the latency check below.
        string command = viewer.ChannelName;
        if (command == Module.s<string>(121457721))
        {
            this.ReportFault(viewer);
        }
        else if (command == Module.q<string>(927556025))
        {
            this.RaiseViewerStatus(viewer);
        }
        else if (command == Module.s<string>(-819233242))
        {
            this.RaiseRoomState(viewer);
        }
        else if (command == Module.o<string>(-190455932))
        {
            this.MergeHeaders(viewer);
        }
        else if (command == Module.r<string>(1956452676))
        {
            this.Disconnect();
        }
        else if (command == Module.o<string>(-228848889))
        {
            this.HandleUserState(viewer);
        }
        else if (command == Module.r<string>(501939428))
        {
            this.RegisterViewer(viewer);
        }
        else if (command == Module.p<string>(1383038375))
        {
            this.RaiseChatMessage(viewer);
        }
        else if (command == Module.r<string>(-554659284))
        {
            this.NotifyStateChanged(viewer);
        }
        else if (command == Module.r<string>(-125838562))
        {
            this.StartPollAsync(viewer);
        }
        else if (command == Module.r<string>(-753616552))
        {
            this.ProcessCommand(viewer);
        }
        else if (command == Module.r<string>(1378414003))
        {
            this.ConnectAsync(viewer);
        }
        else if (command == Module.o<string>(-497599588))
        {
            this.ParseHeaders(viewer);
        }
        else if (command == Module.q<string>(1058644255))
        {
            this.HandleEventMessage(viewer);
        }
        else if (command == Module.q<string>(1796320176))
        {
            this.Shutdown(viewer);
        }
        // Latency is logged only when IsVerbose is on and UpdatedAt is set, but the interval
        // itself is measured from CreatedAt.
        if (viewer.LastSeen != default(DateTime) && IsVerbose)
        {
            DateTime now = DateTime.Now;
            // DateTime.Now is local time, so CreatedAt must be local time too. For example, a
            // CreatedAt of 12:00:00.000 read at 12:00:00.250 gives 250 ms.
            TimeSpan timeSpan = now - viewer.CreatedAt;
            string arg = string.Format(Module.q<string>(-1468995260), timeSpan.TotalMilliseconds);
            string text;
            // A message whose metadata lacks this key is never logged, even when latency logging
            // is on.
            if (viewer.Metadata.TryGetValue(Module.q<string>(665379565), out text))
            {
                TwitchChatClientBase.Logger.Verbose(string.Concat(new string[]
                {
                    Module.r<string>(-1052052454),
                    Username,
                    Module.q<string>(6356582),
                    text,
                    arg,
                    Module.p<string>(636447922)
                }));
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseChatMessage(ChatViewer viewer)
    {
        // With no subscriber, the message is dropped before any tags are read.
        if (this._connected == null)
        {
            return;
        }
        string channelName;
        // If the tag is missing, MessageId stays null and the event is still raised.
        viewer.Metadata.TryGetValue(Module.s<string>(554688425), out channelName);
        MessageEventArgs2 e = new MessageEventArgs2(new ChatMessage3
        {
            IsInternal = viewer.IsSubscriber,
            MessageId = channelName,
            UserId = viewer.UserId,
            Username = viewer.Bio,
            Role = viewer.Role,
            IsSubscriber = (viewer.IsPartner || viewer.IsFounder),
            DisplayName = viewer.Locale,
            Color = viewer.UserColor,
            Channel = viewer.Description,
            MessageText = viewer.ColorHex,
            IsHighlighted = viewer.IsBanned,
            IsMe = viewer.IsLive,
            IsCustomReward = viewer.IsMuted,
            IsAnonymous = viewer.UserId == Username,
            IsReply = viewer.Metadata.ContainsKey("reply-parent-msg-id"),
            ReplyTo = GetTagValue(viewer.Metadata, "reply-parent-msg-id"),
            Bits = viewer.Bits,
            FirstMessage = viewer.IsHidden,
            Emotes = viewer.Emotes,
            CheerEmotes = viewer.CheerEmotes,
            Badges = viewer.Badges,
            MonthsSubscribed = viewer.Points,
            IsTest = viewer.IsPinned
        });
        this._connected(this, e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseRoomState(ChatViewer viewer)
    {
        if (this._disconnected == null)
        {
            return;
        }
        string channelName;
        viewer.Metadata.TryGetValue(Module.q<string>(-836189923), out channelName);
        DisconnectEventArgs e = new DisconnectEventArgs(new ChatMessage2
        {
            MessageId = channelName,
            UserId = viewer.UserId,
            UserName = viewer.Bio,
            DisplayName = viewer.Locale,
            Message = viewer.ColorHex,
            Emotes = viewer.Emotes,
            Badges = viewer.Badges
        });
        this._disconnected(this, e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseViewerStatus(ChatViewer viewer)
    {
        if (this._messageReceived2 == null)
        {
            return;
        }
        // GetTagValue returns null for a missing tag, and Convert.ToInt32(null) gives 0. A tag
        // that is present but not numeric throws FormatException.
        int msgId = Convert.ToInt32(this.GetTagValue(viewer.Metadata, Module.s<string>(1037405499)));
        // GetTagValue returns null when this tag is missing, like the TryGetValue
        // lookups used elsewhere.
        string displayName = this.GetTagValue(viewer.Metadata, Module.q<string>(1350620194));
        ViewerStatus e = new ViewerStatus
        {
            UserId = viewer.UserId,
            UserName = viewer.Bio,
            DisplayName = viewer.Locale,
            ViewerCount = msgId,
            ProfileImage = displayName,
            IsTest = viewer.IsPinned
        };
        this._messageReceived2(this, e);
    }

    private void RegisterViewer(ChatViewer viewer)
    {
        // Tags is filled before the handler check, so a channel is recorded even when nobody
        // listens for joins. This comparison ignores case.
        if (string.Equals(viewer.Bio, Domain, StringComparison.OrdinalIgnoreCase) && !this.IsInChannel(viewer.Description))
        {
            Tags.Add(viewer.Description);
        }
        if (this._entryListHandler == null)
        {
            return;
        }
        ViewerRole viewerRole = ViewerRole.Viewer;
        // This check is case-sensitive, unlike the Tags check above. A login that differs from
        // Domain only in case is recorded in Tags but queued with the Viewer role.
        if (Domain == viewer.Bio)
        {
            viewerRole = ViewerRole.Broadcaster;
        }
        ChatEntry item = new ChatEntry
        {
            User = new TwitchUser
            {
                Name = viewer.Bio,
                Role = viewerRole
            },
            Channel = viewer.Description
        };
        // The viewer is queued rather than the handler being called directly, so delivery happens
        // wherever Enqueue drains.
        this.Enqueue(item);
    }

    private DateTime StartedAt
    {
        get
        {
            return this.lastPingTime;
        }
        set
        {
            this.lastPingTime = value;
        }
    }
}
