using System.Collections.Generic;
using Twitch.Common.Models;

/// <summary>
/// A charity donation notice as TwitchChatClient.UserNotices (RaiseCompleted) raises it.
/// </summary>
public class CharityDonation : UserEventArgs
{
    public string MessageId { get; set; }

    public bool IsSubscriber { get; set; }

    public int BaseAmount { get; set; }

    public string CurrencyCode { get; set; }

    public int CurrencyExponent { get; set; }

    public double DonationAmount { get; set; }

    public string CharityName { get; set; }

    public List<Badge> Badges { get; set; }

    public int MonthsSubscribed { get; set; }
}
