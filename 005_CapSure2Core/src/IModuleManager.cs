/*
 * Finds modules by name or by implemented type, and initialises them with the core.
 */
namespace CapSure2.Core
{
	public interface IModuleManager
	{
		IModule GetModule(string name);
		T GetImplementation<T>() where T : class;
		void InitModules(ICore core);
	}
}
