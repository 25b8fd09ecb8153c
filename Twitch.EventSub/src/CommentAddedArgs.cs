using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PredictionProgressEvent copies them.
/// </summary>
public class CommentAddedArgs : PredictionProgressEvent
{
    public TagGroup Event { get; }

    public CommentAddedArgs(TagGroup e) : base(e)
    {
        Event = e;
    }
}
