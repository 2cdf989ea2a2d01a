// Replacement for Zenject (2.x API): installers and the interfaces whose bindings the scene root drives.
using System.Collections.Generic;

namespace Zenject
{
	/// <summary>A set of bindings, run by DiContainer.Install (once per installer type and container).</summary>
	public abstract class Installer
	{
		[Inject] DiContainer _container;

		protected DiContainer Container
		{
			get { return _container; }
		}

		public abstract void InstallBindings();
	}

	/// <summary>Called once, after the scene's installers ran and its components were injected.</summary>
	public interface IInitializable
	{
		void Initialize();
	}

	/// <summary>Called every frame.</summary>
	public interface ITickable
	{
		void Tick();
	}

	/// <summary>Called every fixed (physics) step.</summary>
	public interface IFixedTickable
	{
		void FixedTick();
	}

	/// <summary>A type that reports what the container could not give it.</summary>
	public interface IValidatable
	{
		IEnumerable<ZenjectResolveException> Validate();
	}
}
