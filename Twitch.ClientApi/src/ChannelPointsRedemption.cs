/// <summary>A channel-points redemption as the redemption calls return it; no field of it is read.</summary>
public class ChannelPointsRedemption
{
}
