/*
 * Single-value message that sets its own Kind after the base stores the value.
 */
using System.Runtime.CompilerServices;

public class ReadyMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ReadyMessage(string value)
		: base(value)
	{
		Kind = Module.r<string>(-171468620);
	}
}
