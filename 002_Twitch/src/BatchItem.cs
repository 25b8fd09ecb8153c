/// <summary>A record of the list PageLoader.6's GetBatchItemsAsync reads.</summary>
public class BatchItem
{
}
