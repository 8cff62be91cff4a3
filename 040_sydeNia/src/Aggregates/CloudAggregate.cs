namespace sydeNia.Aggregates
{
    /// <summary>
    /// Aggregate for the Cloud configuration; routes local clients as NormalAggregate does.
    /// </summary>
    class CloudAggregate : NormalAggregate
    {
    }
}
