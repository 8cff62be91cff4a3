namespace CapSure2.Core
{
	/// <summary>
	/// A module: exported to MEF as IModule, loaded from Modules/ and registered by Name.
	/// </summary>
	public interface IModule : IModuleBase
	{
	}
}
