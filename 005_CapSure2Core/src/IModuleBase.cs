/*
 * Contract each module implements: a name, and an Init call that receives the core.
 */
namespace CapSure2.Core
{
	public interface IModuleBase
	{
		string Name { get; }
		void Init(ICore core);
	}
}
