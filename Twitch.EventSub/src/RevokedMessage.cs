/*
 * Single-value message that sets its own Kind once the base constructor has stored the value.
 */
using System.Runtime.CompilerServices;

public class RevokedMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public RevokedMessage(string value)
		: base(value)
	{
		Kind = Module.q<string>(1837945222);
	}
}
