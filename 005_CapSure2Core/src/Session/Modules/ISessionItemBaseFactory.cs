/*
 * Builds module items: new ones, ECG or PDF items from a file, or items for existing files.
 */
namespace CapSure2.Core.Session.Modules
{
    public interface ISessionItemBaseFactory
    {
        ModuleItem CreateItem();
        ModuleItem CreateECGItem(string fileName, bool ECG);
        ModuleItem CreatePDFItem(string fileName, bool PDF);
        ModuleItem CreateExistingItem(string fileName);
        string Name { get; }
    }
}
