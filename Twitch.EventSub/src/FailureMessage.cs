/*
 * Single-value message that assigns its own Kind after the base constructor stores the value.
 */
using System.Runtime.CompilerServices;

public class FailureMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public FailureMessage(string value)
		: base(value)
	{
		Kind = Module.r<string>(-482387378);
	}
}
