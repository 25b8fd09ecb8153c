/*
 * Single-value message that assigns its own Kind once the base constructor has stored the value.
 */
using System.Runtime.CompilerServices;

public class TimeoutMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public TimeoutMessage(string value)
		: base(value)
	{
		Kind = Module.s<string>(1259953524);
	}
}
