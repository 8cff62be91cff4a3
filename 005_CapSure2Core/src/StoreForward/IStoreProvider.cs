/*
 * Store states, and an assembly-internal contract for providers that store one item at a time.
 */
namespace CapSure2.Core.StoreForward
{
    public enum StoreState
    {
        Invalid,
        Pending,
        Procesing,
        Done
    }

    interface IStoreProvider
    {
        void Store(Session.Service.IBaseItem item);
        string DisplayName { get; }
        string ProviderName { get; }
    }
}
