/*
 * Single-value message that assigns its Kind once the base constructor has stored the value.
 */
using System.Runtime.CompilerServices;

public class PendingMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public PendingMessage(string value)
		: base(value)
	{
		Kind = Module.u<string>(79028977);
	}
}
