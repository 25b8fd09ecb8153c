/*
 * Single-value message that sets its own Kind once the base has stored the value.
 */
using System.Runtime.CompilerServices;

public class ErrorMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ErrorMessage(string value)
		: base(value)
	{
		Kind = Module.p<string>(-323070891);
	}
}
