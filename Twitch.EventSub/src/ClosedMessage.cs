/*
 * Two-value message that lets the base store both values, then replaces both Kind and the default
 * Label.
 */
using System.Runtime.CompilerServices;

public class ClosedMessage : PairValueMessage
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ClosedMessage(string firstValue, string secondValue)
		: base(firstValue, secondValue)
	{
		Kind = Module.u<string>(1539110469);
		Label = Module.q<string>(1389004985);
	}
}
