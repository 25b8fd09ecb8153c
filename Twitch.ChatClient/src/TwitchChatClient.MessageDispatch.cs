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
    private string GetTagValue(Dictionary<string, string> b, string key)
    {
        string result;
        b.TryGetValue(key, out result);
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void HandleMessage(ChatViewer b)
    {
        // The command is compared against a fixed set of values, and only the first match is
        // handled. An unmatched command still goes on to the latency check below.
        string command = b.ChannelName;
        if (command == Module.s<string>(121457721))
        {
            this.ReportFault(b);
        }
        else if (command == Module.q<string>(927556025))
        {
            this.RaiseViewerStatus(b);
        }
        else if (command == Module.s<string>(-819233242))
        {
            this.RaiseRoomState(b);
        }
        else if (command == Module.o<string>(-190455932))
        {
            this.MergeHeaders(b);
        }
        else if (command == Module.r<string>(1956452676))
        {
            this.Disconnect();
        }
        else if (command == Module.o<string>(-228848889))
        {
            this.HandleUserState(b);
        }
        else if (command == Module.r<string>(501939428))
        {
            this.RegisterViewer(b);
        }
        else if (command == Module.p<string>(1383038375))
        {
            this.RaiseChatMessage(b);
        }
        else if (command == Module.r<string>(-554659284))
        {
            this.NotifyStateChanged(b);
        }
        else if (command == Module.r<string>(-125838562))
        {
            this.StartPollAsync(b);
        }
        else if (command == Module.r<string>(-753616552))
        {
            this.ProcessCommand(b);
        }
        else if (command == Module.r<string>(1378414003))
        {
            this.ConnectAsync(b);
        }
        else if (command == Module.o<string>(-497599588))
        {
            this.ParseHeaders(b);
        }
        else if (command == Module.q<string>(1058644255))
        {
            this.HandleEventMessage(b);
        }
        else if (command == Module.q<string>(1796320176))
        {
            this.Shutdown(b);
        }
        // Latency is logged only when IsVerbose is on and UpdatedAt is set, but the interval
        // itself is measured from CreatedAt.
        if (b.LastSeen != default(DateTime) && IsVerbose)
        {
            DateTime now = DateTime.Now;
            // DateTime.Now is local time, so CreatedAt must be local time too. For example, a
            // CreatedAt of 12:00:00.000 read at 12:00:00.250 gives 250 ms.
            TimeSpan timeSpan = now - b.CreatedAt;
            string arg = string.Format(Module.q<string>(-1468995260), timeSpan.TotalMilliseconds);
            string text;
            // A message whose metadata lacks this key is never logged, even when latency logging
            // is on.
            if (b.Metadata.TryGetValue(Module.q<string>(665379565), out text))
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
    private void RaiseChatMessage(ChatViewer b)
    {
        // With no subscriber, the message is dropped before any tags are read.
        if (this._connected == null)
        {
            return;
        }
        string channelName;
        // If the tag is missing, MessageId stays null and the event is still raised.
        b.Metadata.TryGetValue(Module.s<string>(554688425), out channelName);
        MessageEventArgs2 e = new MessageEventArgs2(new ChatMessage3
        {
            IsInternal = b.IsSubscriber,
            MessageId = channelName,
            UserId = b.UserId,
            Username = b.Bio,
            Role = b.Role,
            IsSubscriber = (b.IsPartner || b.IsFounder),
            DisplayName = b.Locale,
            Color = b.UserColor,
            Channel = b.Description,
            MessageText = b.ColorHex,
            IsHighlighted = b.IsBanned,
            IsMe = b.IsLive,
            IsCustomReward = b.IsMuted,
            IsAnonymous = b.UserId == Username,
            IsReply = b.Metadata.ContainsKey("reply-parent-msg-id"),
            ReplyTo = GetTagValue(b.Metadata, "reply-parent-msg-id"),
            Bits = b.Bits,
            FirstMessage = b.IsHidden,
            Emotes = b.Emotes,
            CheerEmotes = b.CheerEmotes,
            Badges = b.Badges,
            MonthsSubscribed = b.Points,
            IsTest = b.IsPinned
        });
        this._connected(this, e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseRoomState(ChatViewer b)
    {
        if (this._disconnected == null)
        {
            return;
        }
        string channelName;
        b.Metadata.TryGetValue(Module.q<string>(-836189923), out channelName);
        DisconnectEventArgs e = new DisconnectEventArgs(new ChatMessage2
        {
            MessageId = channelName,
            UserId = b.UserId,
            UserName = b.Bio,
            DisplayName = b.Locale,
            Message = b.ColorHex,
            Emotes = b.Emotes,
            Badges = b.Badges
        });
        this._disconnected(this, e);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RaiseViewerStatus(ChatViewer b)
    {
        if (this._messageReceived2 == null)
        {
            return;
        }
        // GetTagValue returns null for a missing tag, and Convert.ToInt32(null) gives 0. A tag
        // that is present but not numeric throws FormatException.
        int msgId = Convert.ToInt32(this.GetTagValue(b.Metadata, Module.s<string>(1037405499)));
        // GetTagValue returns null when this tag is missing, like the TryGetValue
        // lookups used elsewhere.
        string displayName = this.GetTagValue(b.Metadata, Module.q<string>(1350620194));
        ViewerStatus e = new ViewerStatus
        {
            UserId = b.UserId,
            UserName = b.Bio,
            DisplayName = b.Locale,
            ViewerCount = msgId,
            ProfileImage = displayName,
            IsTest = b.IsPinned
        };
        this._messageReceived2(this, e);
    }

    private void RegisterViewer(ChatViewer b)
    {
        // Tags is filled before the handler check, so a channel is recorded even when nobody
        // listens for joins. This comparison ignores case.
        if (string.Equals(b.Bio, Domain, StringComparison.OrdinalIgnoreCase) && !this.IsInChannel(b.Description))
        {
            Tags.Add(b.Description);
        }
        if (this._entryListHandler == null)
        {
            return;
        }
        ViewerRole viewerRole = ViewerRole.Viewer;
        // This check is case-sensitive, unlike the Tags check above. A login that differs from
        // Domain only in case is recorded in Tags but queued with the Viewer role.
        if (Domain == b.Bio)
        {
            viewerRole = ViewerRole.Broadcaster;
        }
        ChatEntry item = new ChatEntry
        {
            User = new TwitchUser
            {
                Name = b.Bio,
                Role = viewerRole
            },
            Channel = b.Description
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
