namespace sydeNia.Aggregates
{
    /// <summary>
    /// Aggregate for the CapSure3 configuration; routes local clients as NormalAggregate does.
    /// </summary>
    class CapSure3Aggregate : NormalAggregate
    {
    }
}
