/*
 * Collects gift subscriptions under one channel key until a matching gift summary arrives, then
 * reports the batch as complete. The first message enqueued while no summary is set starts a short
 * delayed task that calls the messages-ready callback. SetChannel cancels that wait and fires the
 * completion callback when the summary's gift count equals the number of collected messages; a
 * later EnqueueMessage fires it on the same match. TransferMessages copies the collected gifts
 * into the summary, and Stop cancels the wait and empties the batcher.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.Tracing;
using Serilog;

class MessageBatcher
{
    private const int BatchDelayMilliseconds = 500;
    private bool _isStopped = false;
    private string _key;

    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// Starts a year back so the first enqueue always waits the full delay.
    /// </summary>
    private DateTime _lastEnqueueTime = DateTime.UtcNow.AddYears(-1);
    private readonly Action<MessageBatcher> _onBatchComplete;
    private readonly Action<MessageBatcher> _onMessagesReady;
    private GiftSummary _channel;
    private List<GiftSubscription> _messages = new List<GiftSubscription>();

    public MessageBatcher(string channelName, Action<MessageBatcher> onBatchComplete, Action<MessageBatcher> onMessagesReady)
    {
        Key = channelName;
        _onBatchComplete = onBatchComplete;
        _onMessagesReady = onMessagesReady;
    }

	public void SetChannel(GiftSummary giftSummary)
    {
        Channel = giftSummary;

        _cancellationTokenSource?.Cancel();

        if (ChannelIndex == Messages.Count)
            _onBatchComplete(this);
    }

    internal void TransferMessages()
    {
        Channel.GiftSubs = new List<GiftSubscription>();

        foreach (var current in Messages.ToArray())
        {
            if (current == null)
                continue;

            // Every gift in the batch records the summary's total gift count.
            current.SubBombCount = ChannelIndex;

            Channel.GiftSubs.Add(current);
            current.FromSubBomb = true;
        }
    }

	public bool IsStopped => _isStopped;

	public string Key { get => _key; set => _key = value; }

	/// <summary>
	/// Is -1 without a summary, so it never equals a message count and no completion fires.
	/// </summary>
	public int ChannelIndex => Channel?.GiftCount ?? -1;

	public bool HasChannel => Channel != null;

	public GiftSummary Channel { get => _channel; set => _channel = value; }

	public List<GiftSubscription> Messages { get => _messages; set => _messages = value; }

	public void EnqueueMessage(GiftSubscription message)
    {
        Messages.Add(message);

        if (!HasChannel && Messages.Count == 1)
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            var delay = BatchDelayMilliseconds;
            var now = SystemClock.UtcNow2();
            var sinceLastWrite = now.Subtract(_lastEnqueueTime);

            // Shortens the wait by the time since the previous delay was started: an enqueue 200
            // ms after it gives 500 - 200 = 300 ms.
            if (sinceLastWrite.TotalMilliseconds < delay)
                delay -= (int)sinceLastWrite.TotalMilliseconds;

            async Task DelayAndNotify()
            {
                await Task.Delay(delay, _cancellationTokenSource.Token);

                _onMessagesReady(this);
            }

            Task.Run(DelayAndNotify);

            _lastEnqueueTime = now;
            return;
        }

        if (ChannelIndex == Messages.Count)
            _onBatchComplete(this);
    }

    public void Stop()
    {
        _isStopped = true;

        _cancellationTokenSource?.Cancel();

        _cancellationTokenSource = null;
        Channel = null;
        Messages?.Clear();
    }
}
