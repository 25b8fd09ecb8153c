/*
 * JsonPayload subtype with no fields of its own, for an unraid event.
 */
using Newtonsoft.Json;

public class TwitchUnraid : JsonPayload
{
}
