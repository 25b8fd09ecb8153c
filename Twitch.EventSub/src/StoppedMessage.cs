/*
 * Single-value message that assigns its own Kind after the base constructor stores the value.
 */
using System.Runtime.CompilerServices;

public class StoppedMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public StoppedMessage(string value)
		: base(value)
	{
		Kind = Module.r<string>(1238741003);
	}
}
