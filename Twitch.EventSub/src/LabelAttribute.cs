/*
 * Defines an attribute that carries one settable string Value.
 */
using System;

public class LabelAttribute : Attribute
{
    private string _value;
    public string Value
    {
        get { return _value; }
        set { _value = value; }
    }
}
