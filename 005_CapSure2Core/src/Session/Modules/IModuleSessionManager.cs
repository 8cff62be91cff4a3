/*
 * Registers and unregisters the factories that build session items: one base factory plus
 * decorator factories, each decorator registered with a show flag. It also returns the current
 * module session settings.
 */
namespace CapSure2.Core.Session.Modules
{
    public interface IModuleSessionManager
    {
        void RegisterItemBaseFactory(ISessionItemBaseFactory factory);
        void UnregisterItemBaseFactory(ISessionItemBaseFactory factory);
        void RegisterItemDecoratorFactory(ISessionItemDecoratorFactory factory, bool show);
        void UnregisterItemDecoratorFactory(ISessionItemDecoratorFactory factory);
        IModuleSessionSettings GetCurrentModuleSessionSetting();
        void SetItemBaseFactory(ISessionItemBaseFactory factory);
    }
}
