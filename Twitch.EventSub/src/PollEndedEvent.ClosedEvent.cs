/*
 * Gives PollEnd two subtypes with no fields of their own, so ended and closed polls differ only by
 * type.
 */
using System;

[Serializable]
public class PollEndedEvent : PollEnd
{
	public PollEndedEvent() { }

	public PollEndedEvent(LoginAttempt Event) : base(Event)
	{
	}
}

[Serializable]
public class PollClosedEvent : PollEnd
{
	public PollClosedEvent() { }

	public PollClosedEvent(LoginAttempt Event) : base(Event)
	{
	}
}
