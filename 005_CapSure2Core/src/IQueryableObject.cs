/*
 * Lets an object register implementations by type, return them by type, and raise an event for
 * each registration.
 */
using System;

namespace CapSure2.Core
{
	public delegate void InterfaceRegisteredDelegate(IQueryableObject obj, Type t);

	public interface IQueryableObject
	{
		T QueryInterface<T>() where T : class;
		int RegisterInterface<T>(T val) where T : class;
		event InterfaceRegisteredDelegate InterfaceRegistered;
	}
}
