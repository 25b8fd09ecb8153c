using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class CategoryChangedArgs : EventArgs
{
    public CategoryInfo Event { get; }

    public CategoryChangedArgs(CategoryInfo e)
    {
        Event = e;
    }
}
