/*
 * Ten public events with custom add and remove accessors, each storing its handler chain in its
 * own delegate field (Opened in openedHandler2, Closed3 in closedHandler, and so on) without
 * taking a lock. Every accessor runs the same optimistic loop. It reads a snapshot of the field,
 * builds a new value from that snapshot and the incoming handler through CombineDelegates or
 * RemoveDelegate, and publishes it with Interlocked.CompareExchange. The loop repeats until no
 * other thread changed the field in between. Concurrent subscribers therefore never overwrite each
 * other's changes. The accessors share no state beyond their own field.
 */
using System;
using System.Threading;

public partial class EventSubClient
{
	/// <summary>
	/// Subscribing or unsubscribing here only swaps the delegate referenced by openedHandler2; the
	/// instance that was replaced is never modified, so code holding an earlier snapshot keeps its
	/// old handler list.
	/// </summary>
	public event EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u> Opened
	{
		add
		{
			// The field is read once before the loop. Each retry then uses the value
			// CompareExchange reported, so every attempt starts from what the field actually held
			// at the moment of the failed swap.
			EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u> current = openedHandler2;
			EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u> original;
			do
			{
				original = current;
				// The new chain is computed only from the local snapshot, never from the field. If
				// another thread changes the field meanwhile, this result is thrown away and
				// rebuilt rather than published on top of the newer value.
				EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u> combined = (EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u>)CombineDelegates(original, value);
				// CompareExchange stores combined only if the field still references original, and
				// it always returns what it found. Example: two threads add A and B while the
				// field is null. Both snapshot null, and thread 1 stores its result. Thread 2 gets
				// back thread 1's delegate instead of null, so it retries with that as original
				// and stores a chain built from it and B.
				current = Interlocked.CompareExchange(ref openedHandler2, combined, original);
			}
			while ((object)current != (object)original);
		}
		// Removal uses the same retry loop as add, so an unsubscribe racing with a subscribe on
		// another thread cannot undo that subscribe.
		remove
		{
			EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u> current = openedHandler2;
			EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u> original;
			do
			{
				original = current;
				// The cast lets null through unchanged, which leaves the field empty. If
				// RemoveDelegate returned a delegate of a different type, the cast would throw
				// InvalidCastException before the field is touched.
				EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u> remaining = (EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u>)RemoveDelegate(original, value);
				// The loop test casts both sides to object because delegate == compares invocation
				// lists by value. A distinct but equal chain stored by another thread would
				// otherwise end the loop even though this swap failed, losing the update.
				current = Interlocked.CompareExchange(ref openedHandler2, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Closed3 keeps its chain in closedHandler and follows the same snapshot, build,
	/// compare-exchange loop. Its add and remove operations can interleave safely with those of the
	/// other nine events, since each event touches only its own field.
	/// </summary>
	public event EventHandler<RefreshRequestedEventArgs> Closed3
	{
		add
		{
			EventHandler<RefreshRequestedEventArgs> current = closedHandler;
			EventHandler<RefreshRequestedEventArgs> original;
			do
			{
				original = current;
				// As in every accessor here, value itself is passed through unchecked. Any effect
				// of a null handler therefore comes from CombineDelegates alone.
				EventHandler<RefreshRequestedEventArgs> combined = (EventHandler<RefreshRequestedEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref closedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<RefreshRequestedEventArgs> current = closedHandler;
			EventHandler<RefreshRequestedEventArgs> original;
			do
			{
				original = current;
				EventHandler<RefreshRequestedEventArgs> remaining = (EventHandler<RefreshRequestedEventArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref closedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Saved stores into savedHandler, and races between its own add and remove resolve by
	/// retrying.
	/// </summary>
	public event EventHandler<UserSignedOutEventArgs> Saved
	{
		add
		{
			EventHandler<UserSignedOutEventArgs> current = savedHandler;
			EventHandler<UserSignedOutEventArgs> original;
			do
			{
				original = current;
				EventHandler<UserSignedOutEventArgs> combined = (EventHandler<UserSignedOutEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref savedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<UserSignedOutEventArgs> current = savedHandler;
			EventHandler<UserSignedOutEventArgs> original;
			do
			{
				original = current;
				EventHandler<UserSignedOutEventArgs> remaining = (EventHandler<UserSignedOutEventArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref savedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Deleted is backed by deletedHandler. Its remove retries whenever an add or remove on another
	/// thread replaced the chain first.
	/// </summary>
	public event EventHandler<PageNavigatedEventArgs> Deleted
	{
		add
		{
			EventHandler<PageNavigatedEventArgs> current = deletedHandler;
			EventHandler<PageNavigatedEventArgs> original;
			do
			{
				original = current;
				EventHandler<PageNavigatedEventArgs> combined = (EventHandler<PageNavigatedEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref deletedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<PageNavigatedEventArgs> current = deletedHandler;
			EventHandler<PageNavigatedEventArgs> original;
			do
			{
				original = current;
				EventHandler<PageNavigatedEventArgs> remaining = (EventHandler<PageNavigatedEventArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref deletedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Loaded2 keeps its handlers in loadedHandler using the same lock-free pattern.
	/// </summary>
	public event EventHandler<StyleAppliedEventArgs> Loaded2
	{
		add
		{
			EventHandler<StyleAppliedEventArgs> current = loadedHandler;
			EventHandler<StyleAppliedEventArgs> original;
			do
			{
				original = current;
				EventHandler<StyleAppliedEventArgs> combined = (EventHandler<StyleAppliedEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref loadedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<StyleAppliedEventArgs> current = loadedHandler;
			EventHandler<StyleAppliedEventArgs> original;
			do
			{
				original = current;
				EventHandler<StyleAppliedEventArgs> remaining = (EventHandler<StyleAppliedEventArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref loadedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Started2 uses startedHandler. A failed swap costs only one more call to the helper and one
	/// more CompareExchange per retry.
	/// </summary>
	public event EventHandler<UserSignedInEventArgs> Started2
	{
		add
		{
			EventHandler<UserSignedInEventArgs> current = startedHandler;
			EventHandler<UserSignedInEventArgs> original;
			do
			{
				original = current;
				EventHandler<UserSignedInEventArgs> combined = (EventHandler<UserSignedInEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref startedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<UserSignedInEventArgs> current = startedHandler;
			EventHandler<UserSignedInEventArgs> original;
			do
			{
				original = current;
				EventHandler<UserSignedInEventArgs> remaining = (EventHandler<UserSignedInEventArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref startedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Stopped is stored in stoppedHandler. Under heavy contention the loop can spin several times,
	/// but each failure means another thread's update succeeded.
	/// </summary>
	public event EventHandler<StoppedEventArgs> Stopped
	{
		add
		{
			EventHandler<StoppedEventArgs> current = stoppedHandler;
			EventHandler<StoppedEventArgs> original;
			do
			{
				original = current;
				EventHandler<StoppedEventArgs> combined = (EventHandler<StoppedEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref stoppedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<StoppedEventArgs> current = stoppedHandler;
			EventHandler<StoppedEventArgs> original;
			do
			{
				original = current;
				EventHandler<StoppedEventArgs> remaining = (EventHandler<StoppedEventArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref stoppedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Changed stores its chain in changedHandler.
	/// </summary>
	public event EventHandler<ChapterChangedEventArgs> Changed
	{
		add
		{
			EventHandler<ChapterChangedEventArgs> current = changedHandler;
			EventHandler<ChapterChangedEventArgs> original;
			do
			{
				original = current;
				EventHandler<ChapterChangedEventArgs> combined = (EventHandler<ChapterChangedEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref changedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<ChapterChangedEventArgs> current = changedHandler;
			EventHandler<ChapterChangedEventArgs> original;
			do
			{
				original = current;
				EventHandler<ChapterChangedEventArgs> remaining = (EventHandler<ChapterChangedEventArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref changedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Refreshed is backed by refreshedHandler, following the same snapshot and retry steps as the
	/// events above.
	/// </summary>
	public event EventHandler<ThemeChangedEventArgs> Refreshed
	{
		add
		{
			EventHandler<ThemeChangedEventArgs> current = refreshedHandler;
			EventHandler<ThemeChangedEventArgs> original;
			do
			{
				original = current;
				EventHandler<ThemeChangedEventArgs> combined = (EventHandler<ThemeChangedEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref refreshedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<ThemeChangedEventArgs> current = refreshedHandler;
			EventHandler<ThemeChangedEventArgs> original;
			do
			{
				original = current;
				EventHandler<ThemeChangedEventArgs> remaining = (EventHandler<ThemeChangedEventArgs>)RemoveDelegate(original, value);
				current = Interlocked.CompareExchange(ref refreshedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}

	/// <summary>
	/// Flushed, the last event, keeps its chain in flushedHandler. A new event added in this style
	/// needs its own field, or its handlers would mix with another event's chain.
	/// </summary>
	public event EventHandler<SectionChangedEventArgs> Flushed
	{
		add
		{
			EventHandler<SectionChangedEventArgs> current = flushedHandler;
			EventHandler<SectionChangedEventArgs> original;
			do
			{
				original = current;
				EventHandler<SectionChangedEventArgs> combined = (EventHandler<SectionChangedEventArgs>)CombineDelegates(original, value);
				current = Interlocked.CompareExchange(ref flushedHandler, combined, original);
			}
			while ((object)current != (object)original);
		}
		remove
		{
			EventHandler<SectionChangedEventArgs> current = flushedHandler;
			EventHandler<SectionChangedEventArgs> original;
			do
			{
				original = current;
				EventHandler<SectionChangedEventArgs> remaining = (EventHandler<SectionChangedEventArgs>)RemoveDelegate(original, value);
				// The remaining chain is published only if flushedHandler is unchanged since the
				// snapshot; otherwise the removal is recomputed from the newer chain.
				current = Interlocked.CompareExchange(ref flushedHandler, remaining, original);
			}
			while ((object)current != (object)original);
		}
	}
}
