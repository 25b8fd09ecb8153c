/*
 * Exposes eleven events whose add and remove accessors route through two generic helpers, so each
 * event keeps its subscribers in its own delegate field. The helpers update that field with a
 * compare-and-swap retry loop rather than a lock, so concurrent subscribe and unsubscribe calls
 * cannot lose each other's changes.
 */
using System;
using System.Threading;

public partial class AsyncTaskRunner
{
	public event EventHandler<OpenedArgs> Opened3
	{
		add { AddHandler(ref openedHandler3, value); }
		remove { RemoveHandler(ref openedHandler3, value); }
	}

	public event EventHandler<ClosedArgs> Closed2
	{
		add { AddHandler(ref closedHandler3, value); }
		remove { RemoveHandler(ref closedHandler3, value); }
	}

	public event EventHandler<StartedArgs2> Started2
	{
		add { AddHandler(ref startedHandler2, value); }
		remove { RemoveHandler(ref startedHandler2, value); }
	}

	public event EventHandler<StoppedArgs2> Stopped2
	{
		add { AddHandler(ref stoppedHandler2, value); }
		remove { RemoveHandler(ref stoppedHandler2, value); }
	}

	public event EventHandler<SavedArgs> Saved
	{
		add { AddHandler(ref savedHandler, value); }
		remove { RemoveHandler(ref savedHandler, value); }
	}

	public event EventHandler<LoadedArgs> Loaded2
	{
		add { AddHandler(ref loadedHandler, value); }
		remove { RemoveHandler(ref loadedHandler, value); }
	}

	public event EventHandler<RenamedArgs> Renamed
	{
		add { AddHandler(ref renamedHandler, value); }
		remove { RemoveHandler(ref renamedHandler, value); }
	}

	public event EventHandler<DeletedArgs> Deleted
	{
		add { AddHandler(ref deletedHandler, value); }
		remove { RemoveHandler(ref deletedHandler, value); }
	}

	public event EventHandler<ConnectedArgs> Connected3
	{
		add { AddHandler(ref connectedHandler2, value); }
		remove { RemoveHandler(ref connectedHandler2, value); }
	}

	public event EventHandler<DisconnectedArgs2> Disconnected
	{
		add { AddHandler(ref disconnectedHandler2, value); }
		remove { RemoveHandler(ref disconnectedHandler2, value); }
	}

	public event EventHandler<FailedArgs2> Failed
	{
		add { AddHandler(ref failedHandler2, value); }
		remove { RemoveHandler(ref failedHandler2, value); }
	}

	/// <summary>
	/// Builds a new combined delegate and publishes it only if the field still holds the value read
	/// at the start of this attempt.
	/// </summary>
	private static void AddHandler<T>(ref T field, T value) where T : Delegate
	{
		T current = field;
		T previous;
		do
		{
			previous = current;
			// Combine with a null first argument returns the added delegate, so the first
			// subscriber needs no special case.
			T combined = (T)Delegate.Combine(previous, value);
			// CompareExchange returns the field's prior value; if another thread changed it
			// meanwhile, the loop retries using that newer value.
			current = Interlocked.CompareExchange(ref field, combined, previous);
		}
		while (!ReferenceEquals(current, previous));
	}

	private static void RemoveHandler<T>(ref T field, T value) where T : Delegate
	{
		T current = field;
		T previous;
		do
		{
			previous = current;
			// Remove takes out the last matching entry and yields null once no subscribers remain.
			T remaining = (T)Delegate.Remove(previous, value);
			current = Interlocked.CompareExchange(ref field, remaining, previous);
		}
		while (!ReferenceEquals(current, previous));
	}
}
