using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ImageUploadedArgs : EventArgs
{
    public UploadJob Event { get; }

    public ImageUploadedArgs(UploadJob e)
    {
        Event = e;
    }
}
