/*
 * Declares an attribute that carries a string tag, and an empty context class.
 */
using System;

public class TagAttribute : Attribute
{
    private string _tag;

    public string Tag
    {
        get => _tag;
        set => _tag = value;
    }
}

public class EmptyContext
{
    public EmptyContext()
    {
    }
}
