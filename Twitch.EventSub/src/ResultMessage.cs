/*
 * Single-value message that assigns its own Kind after the base constructor stores the value.
 */
using System.Runtime.CompilerServices;

public class ResultMessage : SingleValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ResultMessage(string value)
		: base(value)
	{
		Kind = Module.u<string>(1573778508);
	}
}
