using System;
using System.Collections.Generic;

/// <summary>
/// A community gift notice as the gift grouping (ChannelSession) holds it: Id is the number of
/// gifts it announces, Messages the single gifts attached to it.
/// </summary>
public class NoticeEventArgs2 : EventArgs
{
    public int Id { get; set; }

    public List<UserStateEventArgs> Messages { get; set; }
}
