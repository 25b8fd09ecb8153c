/// <summary>
/// An empty subclass of UserEventArgs, told apart only by its type.
/// </summary>
public class SubscriptionGiftSingle : UserEventArgs
{
}
