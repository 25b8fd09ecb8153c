/*
 * Attribute that carries one settable text label and has no other behaviour.
 */
using System;

public class LabelAttribute : Attribute
{
	private string label;

	public string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value;
		}
	}
}
