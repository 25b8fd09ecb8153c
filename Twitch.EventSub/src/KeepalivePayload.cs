/// <summary>
/// The payload of a message when the message type is defined as <c>session_keepalive</c>. 
/// </summary>
public class KeepalivePayload : MessagePayload { }
