namespace CapSure2.Core
{
	/// <summary>
	/// A service: exported to MEF as IService, loaded from Services/ and registered by Name.
	/// </summary>
	public interface IService : IModuleBase
	{
	}
}
