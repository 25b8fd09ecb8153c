/// <summary>A record of the list TwitchApiClient.AdsAndBans's GetBatchItemsAsync reads.</summary>
public class BatchItem
{
}
