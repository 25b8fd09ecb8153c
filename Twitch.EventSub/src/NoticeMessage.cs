/*
 * Derives from MessageBase directly, setting Kind and storing the single value under its own key.
 */
using System.Runtime.CompilerServices;

public class NoticeMessage : MessageBase
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public NoticeMessage(string value)
	{
		Kind = Module.u<string>(-1866817734);
		Values.Add(Module.r<string>(-696949413), value);
	}
}
