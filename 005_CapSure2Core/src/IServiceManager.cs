/*
 * Looks up services by name, optionally cast to a type, and initialises them with the core.
 */
namespace CapSure2.Core
{
	public interface IServiceManager
	{
		IService GetService(string name);
		void InitServices(ICore core);
        
        T GetServiceType<T>(string name) where T : class;
    }
}
