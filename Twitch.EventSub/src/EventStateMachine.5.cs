/*
 * Exposes eleven events, one per payload type, whose add and remove accessors update a private
 * handler field with a lock-free compare-and-swap loop instead of the default accessors. Each
 * accessor reads its field, builds a new handler value from that snapshot through CombineDelegates
 * or RemoveDelegate, and publishes it with Interlocked.CompareExchange only if the field still
 * holds the snapshot. When another thread changed the field first, the loop repeats against the
 * newer value, so concurrent subscribers and unsubscribers of one event do not overwrite each
 * other's changes. Each event owns a separate field, so operations on different events never
 * contend.
 */
using System;
using System.Threading;

public partial class EventStateMachine
{
    /// <summary>
    /// FirstNotice is backed by firstHandler; its add and remove accessors set the pattern that
    /// every other event here repeats with its own field and payload type.
    /// </summary>
    public event EventHandler<PayloadOne> FirstNotice
    {
        // Subscribing never assigns firstHandler directly; it retries until its combined value
        // replaces exactly the snapshot it was built from.
        add
        {
            // A single plain read gives the first snapshot; later iterations reuse the value
            // CompareExchange returns, so the field is not read again separately.
            EventHandler<PayloadOne> current = firstHandler;
            EventHandler<PayloadOne> expected;
            do
            {
                // expected pins the snapshot this attempt builds on, and the exchange compares the
                // live field against it by reference.
                expected = current;
                // The new value is computed from the snapshot rather than the live field, so a
                // change made by another thread in between is caught by the exchange instead of
                // being lost.
                EventHandler<PayloadOne> combined = (EventHandler<PayloadOne>)CombineDelegates(expected, value);
                // CompareExchange stores combined only if firstHandler still refers to expected,
                // and always returns what the field held. Example: this thread reads H1, another
                // thread publishes H2, and this exchange returns H2; since H2 differs from
                // expected H1, nothing is stored and the loop rebuilds on H2, keeping the other
                // thread's change.
                current = Interlocked.CompareExchange(ref firstHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        // Unsubscribing uses the same retry loop; only the new value comes from RemoveDelegate
        // applied to the snapshot.
        remove
        {
            EventHandler<PayloadOne> current = firstHandler;
            EventHandler<PayloadOne> expected;
            do
            {
                expected = current;
                // As on the add path, reduced derives from the snapshot, so a concurrent
                // subscription cannot be discarded by writing back a stale value.
                EventHandler<PayloadOne> reduced = (EventHandler<PayloadOne>)RemoveDelegate(expected, value);
                // The loop ends only when the exchange returns the same reference it was given as
                // expected, which means reduced was actually stored.
                current = Interlocked.CompareExchange(ref firstHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// SecondNotice repeats the pattern with rateLimitHandler as its backing field.
    /// </summary>
    public event EventHandler<PayloadTwo> SecondNotice
    {
        add
        {
            // The read here and both the ref argument and comparand below must name the same
            // field, because the loop compares the exchange's return value against this snapshot.
            EventHandler<PayloadTwo> current = rateLimitHandler;
            EventHandler<PayloadTwo> expected;
            do
            {
                expected = current;
                EventHandler<PayloadTwo> combined = (EventHandler<PayloadTwo>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref rateLimitHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadTwo> current = rateLimitHandler;
            EventHandler<PayloadTwo> expected;
            do
            {
                expected = current;
                EventHandler<PayloadTwo> reduced = (EventHandler<PayloadTwo>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref rateLimitHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// ThirdNotice repeats the pattern with latencyHandler as its backing field.
    /// </summary>
    public event EventHandler<PayloadThree> ThirdNotice
    {
        add
        {
            EventHandler<PayloadThree> current = latencyHandler;
            EventHandler<PayloadThree> expected;
            do
            {
                expected = current;
                EventHandler<PayloadThree> combined = (EventHandler<PayloadThree>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref latencyHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadThree> current = latencyHandler;
            EventHandler<PayloadThree> expected;
            do
            {
                expected = current;
                EventHandler<PayloadThree> reduced = (EventHandler<PayloadThree>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref latencyHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// FourthNotice repeats the pattern with fourthHandler as its backing field.
    /// </summary>
    public event EventHandler<PayloadFour> FourthNotice
    {
        add
        {
            EventHandler<PayloadFour> current = fourthHandler;
            EventHandler<PayloadFour> expected;
            do
            {
                expected = current;
                EventHandler<PayloadFour> combined = (EventHandler<PayloadFour>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref fourthHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadFour> current = fourthHandler;
            EventHandler<PayloadFour> expected;
            do
            {
                expected = current;
                EventHandler<PayloadFour> reduced = (EventHandler<PayloadFour>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref fourthHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// FifthNotice repeats the pattern with fifthHandler as its backing field.
    /// </summary>
    public event EventHandler<PayloadFive> FifthNotice
    {
        add
        {
            EventHandler<PayloadFive> current = fifthHandler;
            EventHandler<PayloadFive> expected;
            do
            {
                expected = current;
                EventHandler<PayloadFive> combined = (EventHandler<PayloadFive>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref fifthHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadFive> current = fifthHandler;
            EventHandler<PayloadFive> expected;
            do
            {
                expected = current;
                EventHandler<PayloadFive> reduced = (EventHandler<PayloadFive>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref fifthHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// SixthNotice repeats the pattern with sixthHandler as its backing field.
    /// </summary>
    public event EventHandler<PayloadSix> SixthNotice
    {
        add
        {
            EventHandler<PayloadSix> current = sixthHandler;
            EventHandler<PayloadSix> expected;
            do
            {
                expected = current;
                EventHandler<PayloadSix> combined = (EventHandler<PayloadSix>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref sixthHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadSix> current = sixthHandler;
            EventHandler<PayloadSix> expected;
            do
            {
                expected = current;
                EventHandler<PayloadSix> reduced = (EventHandler<PayloadSix>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref sixthHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// SeventhNotice repeats the pattern with seventhHandler as its backing field.
    /// </summary>
    public event EventHandler<PayloadSeven> SeventhNotice
    {
        add
        {
            EventHandler<PayloadSeven> current = seventhHandler;
            EventHandler<PayloadSeven> expected;
            do
            {
                expected = current;
                EventHandler<PayloadSeven> combined = (EventHandler<PayloadSeven>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref seventhHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadSeven> current = seventhHandler;
            EventHandler<PayloadSeven> expected;
            do
            {
                expected = current;
                EventHandler<PayloadSeven> reduced = (EventHandler<PayloadSeven>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref seventhHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// EighthNotice repeats the pattern with eighthHandler; its add and remove accessors must keep
    /// using the same field so a subscription can later be removed.
    /// </summary>
    public event EventHandler<PayloadEight> EighthNotice
    {
        add
        {
            EventHandler<PayloadEight> current = eighthHandler;
            EventHandler<PayloadEight> expected;
            do
            {
                expected = current;
                EventHandler<PayloadEight> combined = (EventHandler<PayloadEight>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref eighthHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadEight> current = eighthHandler;
            EventHandler<PayloadEight> expected;
            do
            {
                expected = current;
                EventHandler<PayloadEight> reduced = (EventHandler<PayloadEight>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref eighthHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// NinthNotice is backed by authHandler; like SecondNotice and ThirdNotice its field name does
    /// not follow the ordinal pattern, so renaming the field means updating every reference in both
    /// accessors.
    /// </summary>
    public event EventHandler<PayloadNine> NinthNotice
    {
        add
        {
            EventHandler<PayloadNine> current = authHandler;
            EventHandler<PayloadNine> expected;
            do
            {
                expected = current;
                EventHandler<PayloadNine> combined = (EventHandler<PayloadNine>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref authHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadNine> current = authHandler;
            EventHandler<PayloadNine> expected;
            do
            {
                expected = current;
                EventHandler<PayloadNine> reduced = (EventHandler<PayloadNine>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref authHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// TenthNotice repeats the pattern with tenthHandler as its backing field.
    /// </summary>
    public event EventHandler<PayloadTen> TenthNotice
    {
        add
        {
            EventHandler<PayloadTen> current = tenthHandler;
            EventHandler<PayloadTen> expected;
            do
            {
                expected = current;
                EventHandler<PayloadTen> combined = (EventHandler<PayloadTen>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref tenthHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        remove
        {
            EventHandler<PayloadTen> current = tenthHandler;
            EventHandler<PayloadTen> expected;
            do
            {
                expected = current;
                EventHandler<PayloadTen> reduced = (EventHandler<PayloadTen>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref tenthHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }

    /// <summary>
    /// EleventhNotice repeats the pattern with channelHandler as its backing field.
    /// </summary>
    public event EventHandler<PayloadEleven> EleventhNotice
    {
        add
        {
            EventHandler<PayloadEleven> current = channelHandler;
            EventHandler<PayloadEleven> expected;
            do
            {
                expected = current;
                EventHandler<PayloadEleven> combined = (EventHandler<PayloadEleven>)CombineDelegates(expected, value);
                current = Interlocked.CompareExchange(ref channelHandler, combined, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
        // A remove whose snapshot changes mid-loop is retried just like an add, so an unsubscribe
        // racing a subscribe on EleventhNotice never overwrites the other's update to
        // channelHandler.
        remove
        {
            EventHandler<PayloadEleven> current = channelHandler;
            EventHandler<PayloadEleven> expected;
            do
            {
                expected = current;
                EventHandler<PayloadEleven> reduced = (EventHandler<PayloadEleven>)RemoveDelegate(expected, value);
                current = Interlocked.CompareExchange(ref channelHandler, reduced, expected);
            }
            while (!ReferenceEquals(current, expected));
        }
    }
}
