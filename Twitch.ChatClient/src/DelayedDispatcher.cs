/*
 * Collects pending items under a name and reports to its owner through two callbacks. The ready
 * handler fires when an attached batch's position equals the number of queued items. The idle
 * handler fires after a delay that is started by the first item enqueued while no batch is
 * attached. Attaching a batch cancels that delay, and Stop clears the items, timer and batch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

class DelayedDispatcher
{
    private const int WaitBetweenPushMessagesMilliSeconds = 500;

    private readonly Action<DelayedDispatcher> _readyHandler;
    private readonly Action<DelayedDispatcher> _idleHandler;

    private CancellationTokenSource _IdleBreakTimer = new CancellationTokenSource();
    /// <summary>
    /// Starts a year in the past so the first delay computed in Enqueue is the full 500 ms.
    /// </summary>
    private DateTime _LastPush = DateTime.UtcNow.AddYears(-1);

    private bool _isStopped = false;
    private string _name;
    private Batch _batch;

    private List<PendingItem> _items = new List<PendingItem>();

    public bool IsStopped => _isStopped;
    public string Name { get => _name; set => _name = value; }

    /// <summary>
    /// Is -1 without a batch, so it never equals an item count and the ready handler cannot fire.
    /// </summary>
    public int BatchIndex => _batch?.position ?? -1;

    public bool HasBatch => _batch != null;

    public Batch Batch
    {
        get => _batch;
        set => _batch = value;
    }

    public List<PendingItem> Items { get => _items; set => _items = value; }

    public DelayedDispatcher(string name, Action<DelayedDispatcher> readyHandler, Action<DelayedDispatcher> idleHandler)
    {
        _name = name;
        _readyHandler = readyHandler;
        _idleHandler = idleHandler;
    }

    public void AttachBatch(Batch batch)
    {
        _batch = batch;

        // Cancelling makes the pending Task.Delay throw, so the idle handler does not run once a
        // batch is attached.
        _IdleBreakTimer?.Cancel();

        if (BatchIndex == Items.Count)
        {
            _readyHandler(this);
        }
    }

    internal void BuildBatch()
    {
        Batch.assignedMessages = new List<PendingItem>();

        var processingArray = Items.ToArray();

        foreach (var processing in processingArray)
        {
            if (processing == null)
                continue;

            processing._isAssigned = true;
            // Each item records the position of the batch it was assigned to.
            processing._positionIfAssigned = BatchIndex;

            Batch.assignedMessages.Add(processing);
        }
    }

    public void Enqueue(PendingItem item)
    {
        Items.Add(item);

        // Only the first item queued while no batch is attached starts an idle delay; every other
        // enqueue just checks whether the batch is now filled.
        if (HasBatch || Items.Count != 1)
        {
            if (BatchIndex == Items.Count)
            {
                _readyHandler(this);
            }
            return;
        }

        // schedule new idle break time
        _IdleBreakTimer?.Cancel();
        _IdleBreakTimer = new CancellationTokenSource();

        int waitMilliSeconds = WaitBetweenPushMessagesMilliSeconds;
        DateTime now = Clock.Now();
        var timePassedSinceLastPush = now.Subtract(_LastPush);

        // The delay shrinks by the time since the last one was scheduled: 200 ms ago gives 300 ms,
        // while 500 ms or more gives the full 500.
        if (timePassedSinceLastPush.TotalMilliseconds < waitMilliSeconds)
        {
            waitMilliSeconds -= (int)timePassedSinceLastPush.TotalMilliseconds;
        }

        _ = Task.Run(async () =>
        {
            await Task.Delay(waitMilliSeconds, _IdleBreakTimer.Token);
            _idleHandler(this);
        });

        _LastPush = now;
    }

    public void Stop()
    {
        _isStopped = true;
        Items.Clear();
        _IdleBreakTimer?.Cancel();
        _IdleBreakTimer = null;
        _batch = null;
    }
}
