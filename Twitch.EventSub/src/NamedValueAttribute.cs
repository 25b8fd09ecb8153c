/*
 * Attribute carrying one settable string; it declares no AttributeUsage, so the default usage
 * applies.
 */
using System;

public class NamedValueAttribute : Attribute
{
	private string _value;

	public string Value
	{
		get
		{
			return _value;
		}
		set
		{
			_value = value;
		}
	}
}
