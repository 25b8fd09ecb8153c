/*
 * Exposes the class's notifications as events whose add and remove accessors update private
 * delegate fields without locks, and exposes several fields as plain read-write properties. Every
 * event follows one pattern: take a snapshot of its field, build a new delegate from the snapshot
 * and the incoming handler with CombineDelegates2 or RemoveDelegate2, then publish it with
 * Interlocked.CompareExchange, retrying if another thread changed the field in the meantime. Event
 * names and field names do not line up, so the field each accessor writes is the one named in its
 * body. The only properties with logic are HasPosition and HasItems, which derive flags from
 * Position and Count.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class ActivityReporter : TwitchChatClientBase
{
	/// <summary>
	/// Subscriptions are stored in viewersListHandler, so raising this event means invoking that
	/// field.
	/// </summary>
	public event EventHandler<List<ChatRequest>> ItemsAdded
	{
		add
		{
			// The field is read once before the loop; later rounds reuse the value CompareExchange
			// returns instead of reading the field again.
			EventHandler<List<ChatRequest>> current = viewersListHandler;
			EventHandler<List<ChatRequest>> previous;
			do
			{
				previous = current;
				// The combined delegate is a new value built from the snapshot, and the field
				// stays unchanged until the exchange below succeeds. The cast throws
				// InvalidCastException if CombineDelegates2 returns a delegate of another type.
				EventHandler<List<ChatRequest>> combined = (EventHandler<List<ChatRequest>>)CombineDelegates2(previous, value);
				// Stores combined only if the field still holds previous, and returns whatever the
				// field held. If another thread subscribed in between, the returned value differs,
				// so the loop repeats from it and keeps that thread's handler instead of
				// overwriting it.
				current = Interlocked.CompareExchange(ref viewersListHandler, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			// Removal uses the same retry loop, so a concurrent add and remove cannot drop each
			// other's change.
			EventHandler<List<ChatRequest>> current = viewersListHandler;
			EventHandler<List<ChatRequest>> previous;
			do
			{
				previous = current;
				// The remaining delegate is computed from the snapshot. What it becomes when value
				// is null or was never subscribed depends on RemoveDelegate2.
				EventHandler<List<ChatRequest>> remaining = (EventHandler<List<ChatRequest>>)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref viewersListHandler, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Stored in itemsRemovedHandler, with the same compare-exchange accessors as ItemsAdded.
	/// </summary>
	public event EventHandler<List<ChatRequest>> ItemsRemoved
	{
		add
		{
			EventHandler<List<ChatRequest>> current = itemsRemovedHandler;
			EventHandler<List<ChatRequest>> previous;
			do
			{
				previous = current;
				EventHandler<List<ChatRequest>> combined = (EventHandler<List<ChatRequest>>)CombineDelegates2(previous, value);
				current = Interlocked.CompareExchange(ref itemsRemovedHandler, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<List<ChatRequest>> current = itemsRemovedHandler;
			EventHandler<List<ChatRequest>> previous;
			do
			{
				previous = current;
				EventHandler<List<ChatRequest>> remaining = (EventHandler<List<ChatRequest>>)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref itemsRemovedHandler, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Stored in MessageReceived2, so handlers there receive DurationModel arguments.
	/// </summary>
	public event EventHandler<DurationModel> Loading
	{
		add
		{
			EventHandler<DurationModel> current = MessageReceived2;
			EventHandler<DurationModel> previous;
			do
			{
				previous = current;
				EventHandler<DurationModel> combined = (EventHandler<DurationModel>)CombineDelegates2(previous, value);
				current = Interlocked.CompareExchange(ref MessageReceived2, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<DurationModel> current = MessageReceived2;
			EventHandler<DurationModel> previous;
			do
			{
				previous = current;
				EventHandler<DurationModel> remaining = (EventHandler<DurationModel>)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref MessageReceived2, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Stored in ErrorRaised, so code that invokes that field reaches subscribers of Saved.
	/// </summary>
	public event EventHandler<MessageEventArgs2> Saved
	{
		add
		{
			EventHandler<MessageEventArgs2> current = ErrorRaised;
			EventHandler<MessageEventArgs2> previous;
			do
			{
				previous = current;
				EventHandler<MessageEventArgs2> combined = (EventHandler<MessageEventArgs2>)CombineDelegates2(previous, value);
				current = Interlocked.CompareExchange(ref ErrorRaised, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<MessageEventArgs2> current = ErrorRaised;
			EventHandler<MessageEventArgs2> previous;
			do
			{
				previous = current;
				EventHandler<MessageEventArgs2> remaining = (EventHandler<MessageEventArgs2>)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref ErrorRaised, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Stored in RecordUpdated.
	/// </summary>
	public event EventHandler<TargetedMessage> Changed
	{
		add
		{
			EventHandler<TargetedMessage> current = RecordUpdated;
			EventHandler<TargetedMessage> previous;
			do
			{
				previous = current;
				EventHandler<TargetedMessage> combined = (EventHandler<TargetedMessage>)CombineDelegates2(previous, value);
				current = Interlocked.CompareExchange(ref RecordUpdated, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<TargetedMessage> current = RecordUpdated;
			EventHandler<TargetedMessage> previous;
			do
			{
				previous = current;
				EventHandler<TargetedMessage> remaining = (EventHandler<TargetedMessage>)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref RecordUpdated, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Uses the non-generic EventHandler stored in StateChanged, so handlers receive
	/// EventArgs-typed arguments.
	/// </summary>
	public event EventHandler Refreshed
	{
		add
		{
			EventHandler current = StateChanged;
			EventHandler previous;
			do
			{
				previous = current;
				EventHandler combined = (EventHandler)CombineDelegates2(previous, value);
				current = Interlocked.CompareExchange(ref StateChanged, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler current = StateChanged;
			EventHandler previous;
			do
			{
				previous = current;
				EventHandler remaining = (EventHandler)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref StateChanged, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Stored in noticeHandler.
	/// </summary>
	public event EventHandler<NoticeEventArgs> Selected
	{
		add
		{
			EventHandler<NoticeEventArgs> current = noticeHandler;
			EventHandler<NoticeEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<NoticeEventArgs> combined = (EventHandler<NoticeEventArgs>)CombineDelegates2(previous, value);
				current = Interlocked.CompareExchange(ref noticeHandler, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<NoticeEventArgs> current = noticeHandler;
			EventHandler<NoticeEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<NoticeEventArgs> remaining = (EventHandler<NoticeEventArgs>)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref noticeHandler, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Stored in timeoutHandler.
	/// </summary>
	public event EventHandler<TimeoutEventArgs> TimedOut
	{
		add
		{
			EventHandler<TimeoutEventArgs> current = timeoutHandler;
			EventHandler<TimeoutEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<TimeoutEventArgs> combined = (EventHandler<TimeoutEventArgs>)CombineDelegates2(previous, value);
				current = Interlocked.CompareExchange(ref timeoutHandler, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<TimeoutEventArgs> current = timeoutHandler;
			EventHandler<TimeoutEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<TimeoutEventArgs> remaining = (EventHandler<TimeoutEventArgs>)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref timeoutHandler, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Stored in banHandler.
	/// </summary>
	public event EventHandler<BanEventArgs> Opened
	{
		add
		{
			EventHandler<BanEventArgs> current = banHandler;
			EventHandler<BanEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<BanEventArgs> combined = (EventHandler<BanEventArgs>)CombineDelegates2(previous, value);
				current = Interlocked.CompareExchange(ref banHandler, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			EventHandler<BanEventArgs> current = banHandler;
			EventHandler<BanEventArgs> previous;
			do
			{
				previous = current;
				EventHandler<BanEventArgs> remaining = (EventHandler<BanEventArgs>)RemoveDelegate2(previous, value);
				current = Interlocked.CompareExchange(ref banHandler, remaining, previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Returns the stored list itself, so callers that add or remove entries change joinedChannels
	/// directly. Only derived classes can replace the list.
	/// </summary>
	public List<string> Names
	{
		get => joinedChannels;
		protected set => joinedChannels = value;
	}

	/// <summary>
	/// Reads and writes isRunning directly, with no synchronization or side effect.
	/// </summary>
	public bool IsEnabled
	{
		get => isRunning;
		set => isRunning = value;
	}

	/// <summary>
	/// Maps to autoReconnect.
	/// </summary>
	public bool IsReadOnly
	{
		get => autoReconnect;
		set => autoReconnect = value;
	}

	public bool IsLoaded
	{
		get => isLoaded;
		set => isLoaded = value;
	}

	/// <summary>
	/// Maps to isAuthenticated.
	/// </summary>
	public bool IsBusy
	{
		get => isAuthenticated;
		set => isAuthenticated = value;
	}

	/// <summary>
	/// Zero counts as a position: Position 0 gives true, and Position -1 gives false.
	/// </summary>
	public bool HasPosition => Position >= 0;

	public int Position
	{
		get => position;
		set => position = value;
	}

	/// <summary>
	/// Count 1 gives true. Count 0, or any negative value the unchecked setter accepts, gives
	/// false.
	/// </summary>
	public bool HasItems => Count > 0;

	public int Count
	{
		get => count;
		set => count = value;
	}
}
