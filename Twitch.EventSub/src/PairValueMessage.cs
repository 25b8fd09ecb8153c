/*
 * Stores two values under two fixed keys; Dictionary.Add throws on a repeated key, so those keys
 * must differ.
 */
using System.Runtime.CompilerServices;

public class PairValueMessage : MessageBase
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public PairValueMessage(string firstValue, string secondValue)
	{
		Values.Add(Module.s<string>(-960061363), firstValue);
		Values.Add(Module.q<string>(786051785), secondValue);
	}
}
