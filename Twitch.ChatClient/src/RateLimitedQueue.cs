/*
 * Gathers SubGiftMessage items for one name and matches them against a CommunityGiftMessage ticket
 * whose GiftCount says how many gifts to expect. Whenever a ticket is attached or a message is
 * added, the onComplete callback fires once the number of collected messages equals that
 * GiftCount. Without a ticket, the first message starts a timer that calls onTimeout after up to
 * 500 ms, and attaching a ticket cancels that timer. Close cancels the timer and drops the ticket
 * and the message list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;

internal class RateLimitedQueue
{
    private readonly Action<RateLimitedQueue> _onComplete;
    private readonly Action<RateLimitedQueue> _onTimeout;
    private const int DelayMilliseconds = 500;
    private string _name;
    private CommunityGiftMessage _ticket;

    private DateTime LastAddedAt
    {
        get => _lastAddedAt;
        set => _lastAddedAt = value;
    }

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public int Position
    {
        // Without a ticket this is -1, which no list count can equal, so completion never fires
        // before a ticket is attached.
        get => (Ticket?.GiftCount).GetValueOrDefault(-1);
    }

    public bool IsQueued
    {
        get => Ticket != null;
    }

    public CommunityGiftMessage Ticket
    {
        get => _ticket;
        set => _ticket = value;
    }
    
    public List<SubGiftMessage> Messages
    {
        get => _messages;
        set => _messages = value;
    }

    private CancellationTokenSource _cancellation = new CancellationTokenSource();

    /// <summary>
    /// A start one year back makes the first timer always wait the full 500 ms.
    /// </summary>
    private DateTime _lastAddedAt = DateTime.UtcNow.AddYears(-1);

    private List<SubGiftMessage> _messages =
        new List<SubGiftMessage>();

    public RateLimitedQueue(string name, Action<RateLimitedQueue> onComplete,
        Action<RateLimitedQueue> onTimeout)
    {
        Name = name;
        _onComplete = onComplete;
        _onTimeout = onTimeout;
    }

    public void Attach(CommunityGiftMessage ticket)
    {
        Ticket = ticket;

        if (_cancellation != null)
        {
            _cancellation.Cancel();
        }

        if (Position == Messages.Count)
        {
            _onComplete(this);
        }
    }

    public void Add(SubGiftMessage message)
    {
        Messages.Add(message);

        if (!IsQueued && Messages.Count == 1)
        {
            if (_cancellation != null)
            {
                _cancellation.Cancel();
            }

            _cancellation = new CancellationTokenSource();

            // The timer is shortened by the time since the last timer started: if that was 200 ms
            // ago, the delay becomes 300 ms.
            int delay = DelayMilliseconds;
            var now = SystemClock.UtcNow();
            var elapsed = now.Subtract(LastAddedAt);

            if (elapsed.TotalMilliseconds < delay)
            {
                delay -= (int)elapsed.TotalMilliseconds;
            }

            _ = Task.Run(async delegate
            {
                // A cancelled token makes Task.Delay throw, so _onTimeout is not reached.
                await Task.Delay(delay, _cancellation.Token);
                _onTimeout(this);
            });
            LastAddedAt = now;
            return;
        }

        if (Position == Messages.Count)
        {
            _onComplete(this);
        }
    }

    public void Close()
    {
        if (_cancellation != null)
        {
            _cancellation.Cancel();
        }

        _cancellation = null;
        Ticket = null;
        Messages.Clear();
        Messages = null;
    }
}
