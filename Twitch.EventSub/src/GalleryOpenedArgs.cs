using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class GalleryOpenedArgs : EventArgs
{
    public Note Event { get; }

    public GalleryOpenedArgs(Note e)
    {
        Event = e;
    }
}
