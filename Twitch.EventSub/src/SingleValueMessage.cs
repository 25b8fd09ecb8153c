/*
 * Base for one-value messages; it stores the value under a fixed key before the subclass sets
 * Kind.
 */
using System.Runtime.CompilerServices;

public class SingleValueMessage : MessageBase
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public SingleValueMessage(string value)
	{
		Values.Add(Module.q<string>(-11336489), value);
	}
}
