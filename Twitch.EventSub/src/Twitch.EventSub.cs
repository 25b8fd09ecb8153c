/*
 * Handles one received EventSub message: it parses the raw JSON, updates session and keepalive
 * state for protocol messages, and turns each notification's event into a typed handler call.
 * Control goes from parsing to a branch on payload type (welcome, keepalive, reconnect,
 * revocation, notification, anything else), and notifications then go through a lookup in
 * _eventTypes and a switch on the runtime type of the deserialized event. The shared _session
 * field is set only by a welcome, and the notification session check reads it. Queueing delay and
 * processing time are written to the debug log.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Serilog;

public partial class JobRunner
{
    /// <summary>
    /// NoInlining keeps this method as its own stack frame, so it shows up as a distinct entry in
    /// stack traces and profiles.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcessMessage(ChannelMessage channelMessage)
    {
        // The stopwatch measures only the work done here, while delay measures how long the
        // message waited after ReceivedAt; for example, a message received 40 ms before now gives
        // a delay of 40.
        Stopwatch stopwatch = Stopwatch.StartNew();
        DateTime now = DateTime.Now;
        TimeSpan delay = now - channelMessage.ReceivedAt;
        EventSubMessage message;
        // A message that fails to parse is logged with its compact JSON and dropped. This early
        // return also skips the timing log at the end of the method.
        if (!EventSubMessage.TryParse(channelMessage.Json, out message))
        {
            _logger.Debug(Module.o<string>(-375262018));
            _logger.Debug(string.Format(Module.o<string>(375932775), delay.TotalMilliseconds, channelMessage.Json.ToString(Newtonsoft.Json.Formatting.None)));
            return;
        }
        // Keepalive messages are left out of this per-message debug line, so the log holds only
        // messages that carry content.
        if (!(message.Payload is KeepalivePayload))
        {
            _logger.Debug(string.Format(Module.s<string>(1042015064), delay.TotalMilliseconds, channelMessage.Json.ToString(Newtonsoft.Json.Formatting.None)));
        }
        MessagePayload payload = message.Payload;
        WelcomePayload welcome = payload as WelcomePayload;
        if (welcome != null)
        {
            // The session is stored before OnWelcome runs, so anything OnWelcome reads already
            // sees the new session.
            _session = welcome.Session;
            OnWelcome();
            int? keepaliveTimeout = welcome.Session.KeepaliveTimeoutSeconds;
            // The server's keepalive timeout is padded by 5 seconds before use, so a value of 10
            // gives a 15-second timer. When the welcome carries no timeout, the earlier
            // _keepaliveTimeout stays in force.
            if (keepaliveTimeout.HasValue)
            {
                _keepaliveTimeout = TimeSpan.FromSeconds(keepaliveTimeout.Value + 5);
            }
            ResetKeepaliveTimer();
        }
        else if (payload is KeepalivePayload)
        {
            // Any keepalive only pushes the timer back; it changes no other state.
            ResetKeepaliveTimer();
        }
        else if (payload is ReconnectPayload)
        {
            // Reconnect runs synchronously here, and the timing log below is still written after
            // it returns.
            Reconnect();
        }
        else
        {
            RevocationPayload revocation = payload as RevocationPayload;
            NotificationPayload notification = payload as NotificationPayload;
            if (revocation != null)
            {
                // A revocation is only logged, with the subscription type and status placed
                // between fixed text pieces. It does not touch the keepalive timer or any handler.
                Log.Warning(string.Concat(new string[5]
                {
                    Module.s<string>(1263161658),
                    revocation.Subscription.Type,
                    Module.o<string>(-914255349),
                    revocation.Subscription.Status,
                    Module.o<string>(1249981046)
                }));
            }
            else if (notification != null)
            {
                // A notification also counts as proof that the connection is alive, so the timer
                // is reset before the session check. This means even a notification that is
                // rejected below still postpones the timeout.
                ResetKeepaliveTimer();
                // The notification is accepted only if its transport session id matches the
                // current session, compared without regard to case. A mismatch is logged with the
                // subscription type, and the event is dropped.
                if (!string.Equals(_session.Id, notification.Subscription.Transport.SessionId, StringComparison.OrdinalIgnoreCase))
                {
                    _logger.Warning(string.Concat(Module.q<string>(1835804040), notification.Subscription.Type));
                }
                else
                {
                    Type eventType;
                    // _eventTypes maps a subscription type string to the CLR type the event JSON
                    // is deserialized into. An unmapped subscription type is logged and ignored.
                    if (!_eventTypes.TryGetValue(notification.Subscription.Type, out eventType))
                    {
                        _logger.Warning(string.Concat(Module.p<string>(1047671302), notification.Subscription.Type));
                    }
                    else
                    {
                        // The event JSON becomes an instance of the mapped type, and the switch
                        // below matches on that instance's runtime type. The first matching case
                        // wins. A type with no case falls through silently, and so does a case
                        // whose handler is null, because ?. skips the call.
                        object notificationEvent = notification.Event.ToObject(eventType);
                        switch (notificationEvent)
                        {
                            case _szUqkKVUDHMVd1rG1ICrnwPw6AL e:
                                df?.Invoke(this, new _VfXBaVdhZSLXZfZD6FUfxCdzN8dA(e));
                                break;
                            case _rOvjuiu1jZqgPq7euoA07BB4dCi e:
                                dg?.Invoke(this, new _kAX0oK3cwZyPItKRGH4jpCxtx1K(e));
                                break;
                            case _IcdJFPFC0F4BBq2Qt0GyJH6V3gD e:
                                dh?.Invoke(this, new _EeIOsTi6nG1HDxiOKLcKWvTINOA(e));
                                break;
                            case _jz5X0hdJSlkEnu8oHDwo7OwNJG e:
                                di?.Invoke(this, new _aAzDBh1VtrgDmfrgTvaKiwYPzJ6A(e));
                                break;
                            case _6KHWNIZwgtokAIgHddjnSe9YjkG e:
                                dj?.Invoke(this, new _9OFYFI0fOI2Ek4TOGD4GiVNejiF(e));
                                break;
                            case _hXh2CBZXBaeoAm8RQH64YeRmGWF e:
                                dk?.Invoke(this, new _10Wrh2CbDefJ0fOgMN4EVtzfiqo(e));
                                break;
                            case _lyKmIzJit4ecOq7LbbaAkEDWmmL e:
                                dl?.Invoke(this, new _VIRRBwXBgGgkUsXtSmi97nQNBYd(e));
                                break;
                            case _JGFvbcOvDHZFi44RDFDszhXfI9d e:
                                dm?.Invoke(this, new _uUYt6xvhqJGNSMGCn9wU6ZsLdqG(e));
                                break;
                            case _iCn5YcD3n4dcQBxADfoPOqRaoQR e:
                                dn?.Invoke(this, new _F8lcAq5F94eRG1pQFTBmx1ehIER(e));
                                break;
                            case _uB4LMDYDNrLdtgM0WYJTAOrnHC9 e:
                                dp?.Invoke(this, new _cjFcLKPaUOL46ZoEsDiWPK9FLis(e));
                                break;
                            case _mEwrqUsgNhxs22Kh8cquwe1nBCj e:
                                dq?.Invoke(this, new _A61s9ZET4nwrppfgWOLLZAWAgTm(e));
                                break;
                            case _TvpMPbdprR6jSEe4TrHqPTyfWhh e:
                                dr?.Invoke(this, new _TPYolEmJnHqtP7KagLUbhpP3ODJ(e));
                                break;
                            case _16RN2P9mZ1s8AtacTT5wSX1g8MC e:
                                ds?.Invoke(this, new _RAJqC4PcF5l5fasEDnZbDGaLxwd(e));
                                break;
                            case _YZ4UnBvySL8G8ndJCDcHlZHzerj e:
                                dt?.Invoke(this, new _pvEUDmJIGhOPkKbvKe11AtOUHjh(e));
                                break;
                            case _HzRoP6x7mibBpOXMbnykOWs7Sle e:
                                // This event type is split by its Status string. Each of the three
                                // ordinal, case-sensitive comparisons raises a different handler,
                                // and a status matching none of them raises nothing.
                                string status = e.Status;
                                if (status == Module.s<string>(912805365))
                                {
                                    du?.Invoke(this, new _gdLjQJO9tWMJFloCNCUteDVUuub(e));
                                }
                                else if (status == Module.s<string>(-1575716375))
                                {
                                    dv?.Invoke(this, new _cQh6UMROZ6Zbmh62HjgGwssCmnS(e));
                                }
                                else if (status == Module.r<string>(1432334006))
                                {
                                    dw?.Invoke(this, new _g0BBa8EUxLZMicW7S7KDEd93HUv(e));
                                }
                                break;
                            case _L8JCNWUbll0YdXqNwQeHnokCRZm e:
                                dx?.Invoke(this, new _1HDED0POpXr2EWtSnB6atPTd8XM(e));
                                break;
                            case _tzzRaesBRuTPyl1dIfUCFKTa5dE e:
                                dy?.Invoke(this, new _k7YWvYjuT61p6KvqYdxGofrL3b(e));
                                break;
                            case _FxZA4yKTfmJK56Nj2Gxwzi4QDlX e:
                                dz?.Invoke(this, new _CpED1ZKiLFkcuUZe3kv1m1dK8re(e));
                                break;
                            case _i7tOQMGXBSmgiI1Yqwl0HlxPNpC e:
                                ea?.Invoke(this, new _0dJbU08ZDeu8a36Z0EsFI39AKCs(e));
                                break;
                            case _t8VGsJH58BUCFyrj34hgIIqJ3zo e:
                                eb?.Invoke(this, new _0G21VBThjBbKxqh4N8FlbGihrwn(e));
                                break;
                            case _YGZ0DTQPBptVtEa6dS6bScSBuKo e:
                                ec?.Invoke(this, new _1pkbh95Msv4ROHqGR0NAPsoFd26(e));
                                break;
                            case _Ot3MhRMevLkFwkNUj9BaloxNCjo e:
                                ed?.Invoke(this, new _quIWqYP8toUkb2cfKOxzKhNfK3l(e));
                                break;
                            case _3WSKCcqkqW1E3Wq4GlGWEq54CdJ e:
                                ee?.Invoke(this, new _2rGQPlCIWydOCcSHyFyfcK2lcxZ(e));
                                break;
                            case _rY0iTpHa0IYx1IN8zvZY5fKcIyP e:
                                ef?.Invoke(this, new _yHJnWQSMwJBVrgcBNfcnK1tcauB(e));
                                break;
                            case _6XfUVfGHzpjtcofGLIELhTZubmE e:
                                eg?.Invoke(this, new _PFSbxTruMO7mWskgyQyQrXOBIAL(e));
                                // Every event of this type raises its own handler, and it also
                                // raises the handler used by the next case once Current reaches
                                // Target. For example, Current 100 with Target 100 raises both,
                                // while Current 99 raises only the first.
                                if (e.Current >= e.Target)
                                {
                                    eh?.Invoke(this, new _AqVSejSH7H3ffN1EfnZriLatZ2B(e));
                                }
                                break;
                            case _diEp1z3gAkNwI18ER2jjtqsbE5E e:
                                // This handler is shared: it is raised here directly and also from
                                // the case above when that case's threshold is met.
                                eh?.Invoke(this, new _AqVSejSH7H3ffN1EfnZriLatZ2B(e));
                                break;
                            case _KFczno25e9cxQPmRhyIup79JpIf e:
                                ei?.Invoke(this, new _Zwi9vjL4fHiIWZYnzQmUyG4qqMh(e));
                                break;
                            case _29qJidAYALIODHpeA0lWlq0VUZe e:
                                ej?.Invoke(this, new _FOlHNZgh3QjCkst8KeqDOr4i4oq(e));
                                break;
                            case _k6PuxMgtY4Q5EaKh2kmmzTvyHw e:
                                ek?.Invoke(this, new _41fDaPQk665tEeDB3X0UAYjeMSe(e));
                                break;
                            case _FXgdQeVf8WPRGMnOKOWSEU9cvE8 e:
                                el?.Invoke(this, new _AG0bRIQVr5WgYcGPa9Mze2RnSbM(e));
                                break;
                            case _iyDjWoSFwOGYd4KjfOCeklUfBcb e:
                                em?.Invoke(this, new _zsHbWOp1gbvFa3EKMN15AGZKKIG(e));
                                break;
                            case _bhuCOFydeu5ShDN4xWsQJ2ci1nM e:
                                en?.Invoke(this, new _WAIEqWTJEkCvQA5Qegnkjt7aASV(e));
                                break;
                            case _cYTFgR7VoGUcd98bQNmClzan7CrA e:
                                eo?.Invoke(this, new _D9I1CsmIKpuK1szAA5VxkuAAK6H(e));
                                break;
                            case _r3abPaCceozxDAA6lXfSUFlnKnx e:
                                ep?.Invoke(this, new _5Ow19KfyCJlAKD8rrE7sqAFxaJC(e));
                                break;
                            case _OQMSLNiAWWyLx0pMW0te18IcpnH e:
                                eq?.Invoke(this, new _2jwiXNgxpGXgFulnxChoeZEMaRJ(e));
                                break;
                            case _C8rGcAlWJHTSiLTnB6meRzBSK9k e:
                                er?.Invoke(this, new _1N5aEgOdgPULlmu3vszXfmVJ0aI(e));
                                break;
                            case _JlEXxbsaefYIB1OPzxPwrzNTy4x e:
                                es?.Invoke(this, new _RnR4IKn0lpco3DiCsNBnAaQSwCg(e));
                                break;
                            case _rnJMnIcRAfHILsagJ5zj23cAsAx e:
                                et?.Invoke(this, new _YdGmQl5WwvHdyp0cZ3wbAE3Qq6T(e));
                                break;
                            case _3WqvumLCTca4rdFc5VveGGqvTwaA e:
                                eu?.Invoke(this, new _SiWpvP3YzZvKe71LctgzjXWGgVf(e));
                                break;
                            case _zPy82AmFidtYJsbPkpbcdM7qa1F e:
                                ev?.Invoke(this, new _oGYrhZK5I8TNhrrWsTigxPkDcch(e));
                                break;
                        }
                    }
                }
            }
            else
            {
                // Any payload type not handled above is logged with the message type taken from
                // the metadata.
                _logger.Warning(string.Concat(Module.q<string>(-534624577), message.Metadata.MessageType));
            }
        }
        // The processing time is logged only for messages that parsed, and it covers every branch,
        // including dropped notifications and reconnects.
        stopwatch.Stop();
        _logger.Debug(string.Format(Module.r<string>(887414609), stopwatch.Elapsed.TotalMilliseconds));
    }
}
