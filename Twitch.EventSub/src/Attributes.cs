/*
 * Defines an attribute holding a settable label, and an empty class.
 */
using System;


public class LabelAttribute : Attribute
{
    public string Label { get; set; }
}



public class PlaceholderType
{
}
