/*
 * Ten public events, each with custom add and remove accessors that update their own backing
 * handler field without a lock. Each accessor reads the field, builds a new handler value from
 * that snapshot through CombineHandlers or RemoveHandler, and tries to publish it with
 * Interlocked.CompareExchange. If another thread changed the field in the meantime, the accessor
 * retries from the value it found. Every event follows the same pattern and touches only its own
 * field, so contention on one event never forces retries on another.
 */
using System;
using System.Threading;

public partial class JobRunner
{
	/// <summary>
	/// Opened3 is the reference copy of the retry pattern that the other nine events repeat. Only
	/// the handler type and the backing field differ from event to event.
	/// </summary>
	public event EventHandler<OpenedEventArgs> Opened3
	{
		add
		{
			// This plain read may be stale. A stale snapshot only costs an extra pass, because the
			// exchange below then fails and hands back the current value.
			EventHandler<OpenedEventArgs> current = openedHandler;
			EventHandler<OpenedEventArgs> previous;
			// The loop condition casts both sides to object so that it compares references.
			// Delegate's == operator compares invocation lists, so a different list with the same
			// contents would stop the loop early.
			do
			{
				previous = current;
				// The new value is built from the snapshot, not from the field. That way it is
				// only published if the field still holds exactly what the new value was built
				// from.
				EventHandler<OpenedEventArgs> combined = (EventHandler<OpenedEventArgs>)CombineHandlers(previous, value);
				// CompareExchange stores combined only when openedHandler still references
				// previous, and it returns whatever the field held. Example: thread A snapshots
				// H1, then thread B stores H1+H2. A's exchange sees H1+H2, not H1, so it stores
				// nothing and returns H1+H2. A then retries from H1+H2, and B's handler is kept.
				current = Interlocked.CompareExchange(ref openedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		// Removal runs the same retry loop. It derives the remaining handlers from the snapshot
		// instead of combining.
		remove
		{
			EventHandler<OpenedEventArgs> current = openedHandler;
			EventHandler<OpenedEventArgs> previous;
			do
			{
				previous = current;
				// If value is not subscribed, the result depends entirely on RemoveHandler. The
				// loop still ends once the exchange succeeds.
				EventHandler<OpenedEventArgs> remaining = (EventHandler<OpenedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref openedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Closed2 repeats the Opened3 pattern against closedHandler.
	/// </summary>
	public event EventHandler<ClosedEventArgs> Closed2
	{
		add
		{
			EventHandler<ClosedEventArgs> current = closedHandler;
			EventHandler<ClosedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<ClosedEventArgs> combined = (EventHandler<ClosedEventArgs>)CombineHandlers(previous, value);
				// A failed exchange here leaves closedHandler untouched. current then carries the
				// newer value into the next pass.
				current = Interlocked.CompareExchange(ref closedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<ClosedEventArgs> current = closedHandler;
			EventHandler<ClosedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<ClosedEventArgs> remaining = (EventHandler<ClosedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref closedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Started repeats the pattern against startedHandler. Adds and removes from several threads
	/// are applied one after another, each against the latest published value.
	/// </summary>
	public event EventHandler<StartedEventArgs> Started
	{
		add
		{
			EventHandler<StartedEventArgs> current = startedHandler;
			EventHandler<StartedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<StartedEventArgs> combined = (EventHandler<StartedEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref startedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<StartedEventArgs> current = startedHandler;
			EventHandler<StartedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<StartedEventArgs> remaining = (EventHandler<StartedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref startedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Stopped repeats the pattern against stoppedHandler.
	/// </summary>
	public event EventHandler<StoppedEventArgs> Stopped
	{
		add
		{
			EventHandler<StoppedEventArgs> current = stoppedHandler;
			EventHandler<StoppedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<StoppedEventArgs> combined = (EventHandler<StoppedEventArgs>)CombineHandlers(previous, value);
				// The loop ends on the first pass on which no other writer changed stoppedHandler
				// between the read and this exchange.
				current = Interlocked.CompareExchange(ref stoppedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<StoppedEventArgs> current = stoppedHandler;
			EventHandler<StoppedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<StoppedEventArgs> remaining = (EventHandler<StoppedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref stoppedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Paused repeats the pattern against pausedHandler.
	/// </summary>
	public event EventHandler<PausedEventArgs> Paused
	{
		add
		{
			EventHandler<PausedEventArgs> current = pausedHandler;
			EventHandler<PausedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<PausedEventArgs> combined = (EventHandler<PausedEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref pausedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<PausedEventArgs> current = pausedHandler;
			EventHandler<PausedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<PausedEventArgs> remaining = (EventHandler<PausedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref pausedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Resumed2 repeats the pattern against resumedHandler.
	/// </summary>
	public event EventHandler<ResumedEventArgs> Resumed2
	{
		add
		{
			EventHandler<ResumedEventArgs> current = resumedHandler;
			EventHandler<ResumedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<ResumedEventArgs> combined = (EventHandler<ResumedEventArgs>)CombineHandlers(previous, value);
				// No lock is taken, so a thread that loses the race recomputes and tries again
				// instead of waiting.
				current = Interlocked.CompareExchange(ref resumedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<ResumedEventArgs> current = resumedHandler;
			EventHandler<ResumedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<ResumedEventArgs> remaining = (EventHandler<ResumedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref resumedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Failed repeats the pattern against failedHandler.
	/// </summary>
	public event EventHandler<FailedEventArgs> Failed
	{
		add
		{
			EventHandler<FailedEventArgs> current = failedHandler;
			EventHandler<FailedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<FailedEventArgs> combined = (EventHandler<FailedEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref failedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<FailedEventArgs> current = failedHandler;
			EventHandler<FailedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<FailedEventArgs> remaining = (EventHandler<FailedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref failedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Completed repeats the pattern against completedHandler.
	/// </summary>
	public event EventHandler<CompletedEventArgs> Completed
	{
		add
		{
			EventHandler<CompletedEventArgs> current = completedHandler;
			EventHandler<CompletedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<CompletedEventArgs> combined = (EventHandler<CompletedEventArgs>)CombineHandlers(previous, value);
				// The cast assumes CombineHandlers returns a value of the event's handler type, or
				// null. Any other type makes the cast throw before the field is touched.
				current = Interlocked.CompareExchange(ref completedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<CompletedEventArgs> current = completedHandler;
			EventHandler<CompletedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<CompletedEventArgs> remaining = (EventHandler<CompletedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref completedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Updated repeats the pattern against updatedHandler.
	/// </summary>
	public event EventHandler<UpdatedEventArgs> Updated
	{
		add
		{
			EventHandler<UpdatedEventArgs> current = updatedHandler;
			EventHandler<UpdatedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<UpdatedEventArgs> combined = (EventHandler<UpdatedEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref updatedHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<UpdatedEventArgs> current = updatedHandler;
			EventHandler<UpdatedEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<UpdatedEventArgs> remaining = (EventHandler<UpdatedEventArgs>)RemoveHandler(previous, value);
				current = Interlocked.CompareExchange(ref updatedHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}

	/// <summary>
	/// Reset repeats the pattern against resetHandler. Its remove accessor, like every other one
	/// here, retries until its exchange succeeds against an unchanged snapshot.
	/// </summary>
	public event EventHandler<ResetEventArgs> Reset
	{
		add
		{
			EventHandler<ResetEventArgs> current = resetHandler;
			EventHandler<ResetEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<ResetEventArgs> combined = (EventHandler<ResetEventArgs>)CombineHandlers(previous, value);
				current = Interlocked.CompareExchange(ref resetHandler, combined, previous);
			}
			while ((object)current != (object)previous);
		}
		remove
		{
			EventHandler<ResetEventArgs> current = resetHandler;
			EventHandler<ResetEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<ResetEventArgs> remaining = (EventHandler<ResetEventArgs>)RemoveHandler(previous, value);
				// On success resetHandler holds the reduced handler, and the returned value equals
				// previous, which ends the loop.
				current = Interlocked.CompareExchange(ref resetHandler, remaining, previous);
			}
			while ((object)current != (object)previous);
		}
	}
}
