/*
 * Registers and unregisters Zenject tickables for update and fixed update callbacks.
 */
using Zenject;

namespace Crashers
{
	public interface IUpdateManager
	{
		void RegisterUpdate(ITickable obj);

		void UnregisterUpdate(ITickable obj);

		void RegisterFixedUpdate(IFixedTickable obj);

		void UnregisterFixedUpdate(IFixedTickable obj);
	}
}
