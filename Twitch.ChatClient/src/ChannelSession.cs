/*
 * Collects gift-subscription messages for one login and decides when the group is complete. The
 * first message that arrives with no session set starts a throttled delay that ends in the delay
 * callback. Once a session reports its gift count, any pending delay is cancelled. The change
 * callback fires as soon as the buffered message count equals that count, and AttachMessages then
 * copies the buffer into the session.
 */
using System.Threading;
using System.Threading.Tasks;

using System;
using System.Collections.Generic;

internal class ChannelSession
{
    private const int MinIntervalMs = 500;

    private readonly Action<ChannelSession> _onChanged;

    private readonly Action<ChannelSession> _onDelayElapsed;

    private GiftSubscriptionInfo _session;

    private CancellationTokenSource _cancellationSource = ChannelSession.CreateCancellationSource();

    private string _login;

    private DateTime _lastMessageTime = DateTime.UtcNow.AddYears(-1);

    private List<SubscriptionGift> _messages = new List<SubscriptionGift>();

    private DateTime LastMessageTime { get => _lastMessageTime; set => _lastMessageTime = value; }

    public string Login { get => _login; set => _login = value; }

    /// <summary>
    /// Is -1 while no session is set, so it can never equal a message count and the completion
    /// checks stay false.
    /// </summary>
    public int SessionId => Session?.Gifts ?? -1;

    public bool HasSession => Session != null;

    public GiftSubscriptionInfo Session { get => _session; set => _session = value; }

    public List<SubscriptionGift> Messages { get => _messages; set => _messages = value; }

    public ChannelSession(string login, Action<ChannelSession> onChanged, Action<ChannelSession> onDelayElapsed)
    {
        Login = login;
        _onChanged = onChanged;
        _onDelayElapsed = onDelayElapsed;
    }

    public void SetSession(GiftSubscriptionInfo session)
    {
        Session = session;

        if (_cancellationSource != null)
            CancelSource(_cancellationSource);

        // Fires only if every expected message is already buffered; otherwise EnqueueMessage fires
        // it when the last one arrives.
        if (SessionId == Messages.Count)
            _onChanged(this);
    }

    internal void AttachMessages()
    {
        // Replaces any list the session already had; null entries in the buffer are skipped, and
        // each kept message is tagged with the gift count.
        Session.Messages = new List<SubscriptionGift>();

        var messages = Messages.ToArray();

        for (int i = 0; i < messages.Length; i++)
        {
            SubscriptionGift message = messages[i];
            if (message == null)
                continue;

            message.FromSubBomb = true;
            message.SubBombCount = SessionId;
            Session.Messages.Add(message);
        }
    }

    public void EnqueueMessage(SubscriptionGift message)
    {
        int remainingMs;

        Messages.Add(message);

        // Only the first message buffered before a session exists starts a timer; later ones wait
        // for the count to match.
        if (!HasSession && Messages.Count == 1)
        {
            if (_cancellationSource != null)
                CancelSource(_cancellationSource);

            _cancellationSource = CreateCancellationSource();

            remainingMs = MinIntervalMs;

            var now = GetUtcNow();
            var elapsed = now.Subtract(LastMessageTime);

            // Keeps at least MinIntervalMs between timer starts. If the previous one began 200 ms
            // ago, this one waits 300 ms; after 500 ms or more it waits the full 500, as on the
            // first call, since LastMessageTime starts a year back.
            if (elapsed.TotalMilliseconds < remainingMs)
                remainingMs -= (int)elapsed.TotalMilliseconds;

            RunAsync(async () =>
            {
                await Task.Delay(remainingMs, _cancellationSource.Token);
                _onDelayElapsed(this);
            });

            LastMessageTime = now;
            return;
        }

        if (SessionId == Messages.Count)
            _onChanged(this);
    }

    public void Close()
    {
        if (_cancellationSource != null)
            CancelSource(_cancellationSource);

        _cancellationSource = null;

        Session = null;

        Messages.Clear();
        Messages = null;
    }

    internal static CancellationTokenSource CreateCancellationSource() => new CancellationTokenSource();

    internal static void CancelSource(CancellationTokenSource source) => source.Cancel();

    internal static DateTime GetUtcNow() => Clock.GetUtcNow();

    internal static Task RunAsync(Func<Task> action) => Task.Run(action);
}
