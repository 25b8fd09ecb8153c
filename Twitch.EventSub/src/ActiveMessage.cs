/*
 * Single-value message that sets its own Kind after the base constructor has stored the value.
 */
using System.Runtime.CompilerServices;

public class ActiveMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ActiveMessage(string value)
		: base(value)
	{
		Kind = Module.u<string>(944956044);
	}
}
