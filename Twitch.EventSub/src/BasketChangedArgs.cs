using System;

/// <summary>
/// What the TwitchEventSubClient event of this type carries: the notification's event body.
/// </summary>
public class BasketChangedArgs : EventArgs
{
    public Basket Event { get; }

    public BasketChangedArgs(Basket e)
    {
        Event = e;
    }
}
