/*
 * An empty subclass of UserEventArgs, told apart only by its type.
 */
using Twitch.Common.Models;
public class PlainAlert : UserEventArgs
{
}
