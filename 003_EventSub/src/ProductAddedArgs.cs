using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class ProductAddedArgs : EventArgs
{
    public ProductReview Event { get; }

    public ProductAddedArgs(ProductReview e)
    {
        Event = e;
    }
}
