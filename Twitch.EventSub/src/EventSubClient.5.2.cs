/*
 * Gives the client eleven public events whose add and remove accessors update their backing
 * delegate fields without taking a lock. Each accessor reads the field and builds a new delegate
 * from that snapshot and the incoming handler with CombineHandlers or RemoveHandler. It publishes
 * the new delegate with Interlocked.CompareExchange only if the field still holds the snapshot,
 * and otherwise retries from the value it found. Concurrent subscribers therefore do not overwrite
 * each other's changes. The backing fields and both helper methods belong to the rest of the
 * partial class.
 */
using System;
using System.Threading;

public partial class EventSubClient
{
	/// <summary>
	/// Opened2 keeps its handlers in the opened field. Every event below repeats this accessor pair
	/// against its own field, so a change to the retry logic has to be made in all twenty-two
	/// accessors.
	/// </summary>
	public event EventHandler<OpenedArgs> Opened2
	{
		add
		{
			// The snapshot is taken once before the loop, and each retry then starts from the
			// value CompareExchange returned instead of reading the field again.
			var current = opened;
			EventHandler<OpenedArgs> original;
			do
			{
				original = current;
				// The combined delegate is derived from original, not from the live field, so it
				// is correct only while opened still equals original.
				var combined = (EventHandler<OpenedArgs>)CombineHandlers(original, value);
				// CompareExchange writes combined only when opened still equals original, and it
				// returns whatever the field held. For example, if this thread read H1 but another
				// thread already stored H1+H2, the call returns H1+H2, writes nothing, and the
				// loop repeats with that value.
				current = Interlocked.CompareExchange(ref opened, combined, original);
			}
			while (current != original);
		}
		remove
		{
			// Removal uses the same snapshot-and-retry scheme, so a handler added concurrently by
			// another thread is not dropped when the reduced delegate is written back.
			var current = opened;
			EventHandler<OpenedArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<OpenedArgs>)RemoveHandler(original, value);
				// The loop ends only after a pass whose returned value matches the snapshot the
				// reduced delegate was built from.
				current = Interlocked.CompareExchange(ref opened, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// Closed keeps its handlers in the closed field.
	/// </summary>
	public event EventHandler<ClosedArgs> Closed
	{
		add
		{
			var current = closed;
			EventHandler<ClosedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ClosedArgs>)CombineHandlers(original, value);
				// When closed is still null, null serves as the snapshot and comparand like any
				// other value, so the first subscriber's swap succeeds unless another thread
				// stored a handler first.
				current = Interlocked.CompareExchange(ref closed, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = closed;
			EventHandler<ClosedArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<ClosedArgs>)RemoveHandler(original, value);
				current = Interlocked.CompareExchange(ref closed, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// Connected keeps its handlers in the connected field.
	/// </summary>
	public event EventHandler<ConnectedArgs> Connected
	{
		add
		{
			var current = connected;
			EventHandler<ConnectedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ConnectedArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref connected, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = connected;
			EventHandler<ConnectedArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<ConnectedArgs>)RemoveHandler(original, value);
				current = Interlocked.CompareExchange(ref connected, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// Disconnected keeps its handlers in the disconnected field.
	/// </summary>
	public event EventHandler<DisconnectedArgs> Disconnected
	{
		add
		{
			var current = disconnected;
			EventHandler<DisconnectedArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<DisconnectedArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref disconnected, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = disconnected;
			EventHandler<DisconnectedArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<DisconnectedArgs>)RemoveHandler(original, value);
				// A failed swap leaves disconnected untouched, and the next pass recomputes the
				// reduced delegate from the newer value.
				current = Interlocked.CompareExchange(ref disconnected, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// NotificationReceived keeps its handlers in notificationHandler.
	/// </summary>
	public event EventHandler<NotificationEventArgs> NotificationReceived
	{
		add
		{
			var current = notificationHandler;
			EventHandler<NotificationEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<NotificationEventArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref notificationHandler, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = notificationHandler;
			EventHandler<NotificationEventArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<NotificationEventArgs>)RemoveHandler(original, value);
				current = Interlocked.CompareExchange(ref notificationHandler, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// AnnouncementReceived keeps its handlers in announcementHandler.
	/// </summary>
	public event EventHandler<AnnouncementEventArgs> AnnouncementReceived
	{
		add
		{
			var current = announcementHandler;
			EventHandler<AnnouncementEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<AnnouncementEventArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref announcementHandler, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = announcementHandler;
			EventHandler<AnnouncementEventArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<AnnouncementEventArgs>)RemoveHandler(original, value);
				current = Interlocked.CompareExchange(ref announcementHandler, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// Paused2 is backed by chatClearHandler and carries ChatClearEventArgs.
	/// </summary>
	public event EventHandler<ChatClearEventArgs> Paused2
	{
		add
		{
			var current = chatClearHandler;
			EventHandler<ChatClearEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ChatClearEventArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref chatClearHandler, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = chatClearHandler;
			EventHandler<ChatClearEventArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<ChatClearEventArgs>)RemoveHandler(original, value);
				current = Interlocked.CompareExchange(ref chatClearHandler, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// Resumed is backed by clearMessageHandler and carries ClearMessageEventArgs.
	/// </summary>
	public event EventHandler<ClearMessageEventArgs> Resumed
	{
		add
		{
			var current = clearMessageHandler;
			EventHandler<ClearMessageEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ClearMessageEventArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref clearMessageHandler, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = clearMessageHandler;
			EventHandler<ClearMessageEventArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<ClearMessageEventArgs>)RemoveHandler(original, value);
				current = Interlocked.CompareExchange(ref clearMessageHandler, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// Failed is backed by chatSettingsHandler and carries ChatSettingsEventArgs.
	/// </summary>
	public event EventHandler<ChatSettingsEventArgs> Failed
	{
		add
		{
			var current = chatSettingsHandler;
			EventHandler<ChatSettingsEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ChatSettingsEventArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref chatSettingsHandler, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = chatSettingsHandler;
			EventHandler<ChatSettingsEventArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<ChatSettingsEventArgs>)RemoveHandler(original, value);
				current = Interlocked.CompareExchange(ref chatSettingsHandler, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// Completed keeps its handlers in the completed field.
	/// </summary>
	public event EventHandler<CompletedEventArgs> Completed
	{
		add
		{
			var current = completed;
			EventHandler<CompletedEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<CompletedEventArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref completed, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = completed;
			EventHandler<CompletedEventArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<CompletedEventArgs>)RemoveHandler(original, value);
				current = Interlocked.CompareExchange(ref completed, reduced, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// Reset is backed by channelPointAddHandler and carries ChannelPointAddEventArgs.
	/// </summary>
	public event EventHandler<ChannelPointAddEventArgs> Reset
	{
		add
		{
			var current = channelPointAddHandler;
			EventHandler<ChannelPointAddEventArgs> original;
			do
			{
				original = current;
				var combined = (EventHandler<ChannelPointAddEventArgs>)CombineHandlers(original, value);
				current = Interlocked.CompareExchange(ref channelPointAddHandler, combined, original);
			}
			while (current != original);
		}
		remove
		{
			var current = channelPointAddHandler;
			EventHandler<ChannelPointAddEventArgs> original;
			do
			{
				original = current;
				var reduced = (EventHandler<ChannelPointAddEventArgs>)RemoveHandler(original, value);
				// As in every remove accessor here, only a pass whose swap lands on an unchanged
				// snapshot ends the loop.
				current = Interlocked.CompareExchange(ref channelPointAddHandler, reduced, original);
			}
			while (current != original);
		}
	}
}
