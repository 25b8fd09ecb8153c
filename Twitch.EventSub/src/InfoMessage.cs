/*
 * Derives from MessageBase directly, storing its one value under its own key and setting Kind.
 */
using System.Runtime.CompilerServices;

public class InfoMessage : MessageBase
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public InfoMessage(string value)
	{
		Kind = Module.p<string>(-1294077377);
		Values.Add(Module.u<string>(51531862), value);
	}
}
