namespace sydeNia.Aggregates
{
    /// <summary>
    /// Aggregate for the CVL configuration; routes local clients as NormalAggregate does.
    /// </summary>
    class CVLAggregate : NormalAggregate
    {
    }
}
