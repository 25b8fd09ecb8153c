/*
 * Exposes eleven public events whose subscriber lists live in private delegate fields of this
 * partial class. Each add and remove accessor updates its field without a lock. It reads a
 * snapshot of the field and builds a replacement from that snapshot and the incoming handler,
 * using CombineHandlers to add or RemoveHandler to remove. Interlocked.CompareExchange then
 * publishes the replacement only if the field still holds the snapshot, and the loop retries
 * otherwise. This way, concurrent subscribe and unsubscribe calls on different threads cannot
 * silently drop one another's changes.
 */
using System;
using System.Threading;

public partial class EventSubClient
{
	/// <summary>
	/// StateChanged stores its subscribers in pollHandler; the accessors below are the template
	/// that every other event in this class repeats with its own field.
	/// </summary>
	public event EventHandler<LeaseEventArgs> StateChanged
	{
		add
		{
			// Takes the first snapshot outside the loop; later iterations reuse the value
			// CompareExchange returned, so the field is not re-read separately.
			EventHandler<LeaseEventArgs> eventHandler = pollHandler;
			EventHandler<LeaseEventArgs> eventHandler2;
			do
			{
				// Remembers which value the new delegate is being built from, so the swap can
				// confirm nobody changed the field meanwhile.
				eventHandler2 = eventHandler;
				// The cast is needed because CombineHandlers' result is stored into a field typed
				// as EventHandler<LeaseEventArgs>; the snapshot itself is never modified, only a
				// new delegate is produced.
				EventHandler<LeaseEventArgs> value2 = (EventHandler<LeaseEventArgs>)CombineHandlers(eventHandler2, value);
				// CompareExchange writes value2 only when pollHandler still equals eventHandler2
				// and always returns what the field held before the call. For example, if this
				// thread read H1 but another thread stored H1+B first, the call returns H1+B and
				// writes nothing. The loop then rebuilds from H1+B and retries until the swap
				// succeeds.
				eventHandler = Interlocked.CompareExchange(ref pollHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		// Removal mirrors add: it derives a new delegate from the latest snapshot and retries
		// until the swap lands on an unchanged field.
		remove
		{
			EventHandler<LeaseEventArgs> eventHandler = pollHandler;
			EventHandler<LeaseEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				// If RemoveHandler returns a delegate equal to the snapshot, the swap still
				// succeeds and the loop ends after one pass.
				EventHandler<LeaseEventArgs> value2 = (EventHandler<LeaseEventArgs>)RemoveHandler(eventHandler2, value);
				// Retrying here keeps a concurrent add from being lost when it races with this
				// removal.
				eventHandler = Interlocked.CompareExchange(ref pollHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// DataReceived3 is backed by dataReceived with the same retry scheme, so handlers can be
	/// attached while data events are being raised.
	/// </summary>
	public event EventHandler<DataReceivedEventArgs> DataReceived3
	{
		add
		{
			EventHandler<DataReceivedEventArgs> eventHandler = dataReceived;
			EventHandler<DataReceivedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<DataReceivedEventArgs> value2 = (EventHandler<DataReceivedEventArgs>)CombineHandlers(eventHandler2, value);
				// Exits only after the field is observed unchanged between the read and the write.
				eventHandler = Interlocked.CompareExchange(ref dataReceived, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<DataReceivedEventArgs> eventHandler = dataReceived;
			EventHandler<DataReceivedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<DataReceivedEventArgs> value2 = (EventHandler<DataReceivedEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref dataReceived, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// ErrorRaised2 keeps its handlers in errorRaised.
	/// </summary>
	public event EventHandler<ErrorRaisedEventArgs> ErrorRaised2
	{
		add
		{
			EventHandler<ErrorRaisedEventArgs> eventHandler = errorRaised;
			EventHandler<ErrorRaisedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ErrorRaisedEventArgs> value2 = (EventHandler<ErrorRaisedEventArgs>)CombineHandlers(eventHandler2, value);
				// Contention only costs extra iterations, never a blocked thread.
				eventHandler = Interlocked.CompareExchange(ref errorRaised, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<ErrorRaisedEventArgs> eventHandler = errorRaised;
			EventHandler<ErrorRaisedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<ErrorRaisedEventArgs> value2 = (EventHandler<ErrorRaisedEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref errorRaised, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Connected3 carries AccountUpdatedEventArgs and stores its handlers in connected.
	/// </summary>
	public event EventHandler<AccountUpdatedEventArgs> Connected3
	{
		add
		{
			EventHandler<AccountUpdatedEventArgs> eventHandler = connected;
			EventHandler<AccountUpdatedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<AccountUpdatedEventArgs> value2 = (EventHandler<AccountUpdatedEventArgs>)CombineHandlers(eventHandler2, value);
				// Swap against connected; a changed value sends the loop round again with the
				// fresh delegate.
				eventHandler = Interlocked.CompareExchange(ref connected, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<AccountUpdatedEventArgs> eventHandler = connected;
			EventHandler<AccountUpdatedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<AccountUpdatedEventArgs> value2 = (EventHandler<AccountUpdatedEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref connected, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Disconnected2 uses the disconnected field.
	/// </summary>
	public event EventHandler<DisconnectedEventArgs> Disconnected2
	{
		add
		{
			EventHandler<DisconnectedEventArgs> eventHandler = disconnected;
			EventHandler<DisconnectedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<DisconnectedEventArgs> value2 = (EventHandler<DisconnectedEventArgs>)CombineHandlers(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref disconnected, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		// Unsubscribing here is independent of the other events, since each event owns its own
		// field.
		remove
		{
			EventHandler<DisconnectedEventArgs> eventHandler = disconnected;
			EventHandler<DisconnectedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<DisconnectedEventArgs> value2 = (EventHandler<DisconnectedEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref disconnected, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// ItemAdded is typed with StageEventArgs and backed by itemAdded.
	/// </summary>
	public event EventHandler<StageEventArgs> ItemAdded
	{
		add
		{
			EventHandler<StageEventArgs> eventHandler = itemAdded;
			EventHandler<StageEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<StageEventArgs> value2 = (EventHandler<StageEventArgs>)CombineHandlers(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref itemAdded, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<StageEventArgs> eventHandler = itemAdded;
			EventHandler<StageEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<StageEventArgs> value2 = (EventHandler<StageEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref itemAdded, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// ItemRemoved carries TicketEventArgs and is backed by goalHandler, not a field named after
	/// the event.
	/// </summary>
	public event EventHandler<TicketEventArgs> ItemRemoved
	{
		add
		{
			EventHandler<TicketEventArgs> eventHandler = goalHandler;
			EventHandler<TicketEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<TicketEventArgs> value2 = (EventHandler<TicketEventArgs>)CombineHandlers(eventHandler2, value);
				// The swap targets goalHandler, so any code raising ItemRemoved must read that
				// field.
				eventHandler = Interlocked.CompareExchange(ref goalHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<TicketEventArgs> eventHandler = goalHandler;
			EventHandler<TicketEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<TicketEventArgs> value2 = (EventHandler<TicketEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref goalHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Saved2 takes BannerEventArgs and uses the saved field.
	/// </summary>
	public event EventHandler<BannerEventArgs> Saved2
	{
		add
		{
			EventHandler<BannerEventArgs> eventHandler = saved;
			EventHandler<BannerEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<BannerEventArgs> value2 = (EventHandler<BannerEventArgs>)CombineHandlers(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref saved, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<BannerEventArgs> eventHandler = saved;
			EventHandler<BannerEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<BannerEventArgs> value2 = (EventHandler<BannerEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref saved, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Loaded2 takes BookmarkEventArgs and uses the loaded field.
	/// </summary>
	public event EventHandler<BookmarkEventArgs> Loaded2
	{
		add
		{
			EventHandler<BookmarkEventArgs> eventHandler = loaded;
			EventHandler<BookmarkEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<BookmarkEventArgs> value2 = (EventHandler<BookmarkEventArgs>)CombineHandlers(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref loaded, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<BookmarkEventArgs> eventHandler = loaded;
			EventHandler<BookmarkEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<BookmarkEventArgs> value2 = (EventHandler<BookmarkEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref loaded, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// Started takes DraftEventArgs and is backed by shieldHandler.
	/// </summary>
	public event EventHandler<DraftEventArgs> Started
	{
		add
		{
			EventHandler<DraftEventArgs> eventHandler = shieldHandler;
			EventHandler<DraftEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<DraftEventArgs> value2 = (EventHandler<DraftEventArgs>)CombineHandlers(eventHandler2, value);
				// Retries against shieldHandler until no other thread has replaced it between the
				// read and the write.
				eventHandler = Interlocked.CompareExchange(ref shieldHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<DraftEventArgs> eventHandler = shieldHandler;
			EventHandler<DraftEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<DraftEventArgs> value2 = (EventHandler<DraftEventArgs>)RemoveHandler(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref shieldHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	/// <summary>
	/// SharedChatUpdated takes TagEventArgs and is backed by sharedChatHandler.
	/// </summary>
	public event EventHandler<TagEventArgs> SharedChatUpdated
	{
		add
		{
			EventHandler<TagEventArgs> eventHandler = sharedChatHandler;
			EventHandler<TagEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<TagEventArgs> value2 = (EventHandler<TagEventArgs>)CombineHandlers(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange(ref sharedChatHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		// The last remove accessor follows the same snapshot, rebuild and compare-exchange cycle
		// as all the others.
		remove
		{
			EventHandler<TagEventArgs> eventHandler = sharedChatHandler;
			EventHandler<TagEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<TagEventArgs> value2 = (EventHandler<TagEventArgs>)RemoveHandler(eventHandler2, value);
				// The write to sharedChatHandler is atomic, so a reader of the field sees either
				// the old or the new delegate, never a partial update.
				eventHandler = Interlocked.CompareExchange(ref sharedChatHandler, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}
}
