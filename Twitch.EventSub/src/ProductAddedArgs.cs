using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body, and its fields as PredictionEnd copies them.
/// </summary>
public class ProductAddedArgs : PredictionEnd
{
    public ProductReview Event { get; }

    public ProductAddedArgs(ProductReview e) : base(e)
    {
        Event = e;
    }
}
