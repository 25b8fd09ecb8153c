/*
 * Common state for the message classes: an Id any caller can set, a Kind and Label that only
 * subclasses set, and a string dictionary that subclass constructors fill.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class MessageBase
{
	private string _id;

	private string _kind;

	/// <summary>
	/// Subclasses that never assign Label keep this default.
	/// </summary>
	private string _label = Module.q<string>(1087528385);

	private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

	public string Id
	{
		get
		{
			return _id;
		}
		set
		{
			_id = value;
		}
	}

	public string Kind
	{
		get
		{
			return _kind;
		}
		protected set
		{
			_kind = value;
		}
	}

	public string Label
	{
		get
		{
			return _label;
		}
		protected set
		{
			_label = value;
		}
	}

	public Dictionary<string, string> Values => _values;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public MessageBase()
	{
	}
}
