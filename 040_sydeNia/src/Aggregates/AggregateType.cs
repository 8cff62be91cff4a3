namespace sydeNia.Aggregates
{
    /// <summary>
    /// Kind of aggregate the hub runs; stored in config_main.dat as its integer.
    /// </summary>
    public enum AggregateType
    {
        Normal,
        Cloud,
        CVL,
        CapSure3
    }
}
