/*
 * Wraps an existing module item in another and returns the decorated result.
 */
namespace CapSure2.Core.Session.Modules
{
    public interface ISessionItemDecoratorFactory
    {
        ModuleItem CreateItem(ModuleItem item);
        string Name { get; }
    }
}
