using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class CommentAddedArgs : EventArgs
{
    public TagGroup Event { get; }

    public CommentAddedArgs(TagGroup e)
    {
        Event = e;
    }
}
