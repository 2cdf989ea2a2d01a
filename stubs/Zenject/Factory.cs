// Replacement for Zenject (2.x API): factories that build objects through the container, with runtime arguments.
using System.Collections.Generic;

namespace Zenject
{
	public interface IFactory<TValue>
	{
		TValue Create();
	}

	public interface IFactory<TParam1, TValue>
	{
		TValue Create(TParam1 param1);
	}

	public interface IFactory<TParam1, TParam2, TValue>
	{
		TValue Create(TParam1 param1, TParam2 param2);
	}

	public interface IFactory<TParam1, TParam2, TParam3, TValue>
	{
		TValue Create(TParam1 param1, TParam2 param2, TParam3 param3);
	}

	/// <summary>Builds a TValue: the arguments fill its constructor parameters (and [Inject] members) of their type, the container the rest.</summary>
	public class Factory<TValue> : IFactory<TValue>
	{
		[Inject] DiContainer _container;

		public virtual TValue Create()
		{
			return (TValue)_container.Instantiate(typeof(TValue), new List<TypedArg>());
		}
	}

	public class Factory<TParam1, TValue> : IFactory<TParam1, TValue>
	{
		[Inject] DiContainer _container;

		public virtual TValue Create(TParam1 param1)
		{
			return (TValue)_container.Instantiate(typeof(TValue), new List<TypedArg> { new TypedArg(typeof(TParam1), param1) });
		}
	}

	public class Factory<TParam1, TParam2, TValue> : IFactory<TParam1, TParam2, TValue>
	{
		[Inject] DiContainer _container;

		public virtual TValue Create(TParam1 param1, TParam2 param2)
		{
			return (TValue)_container.Instantiate(typeof(TValue), new List<TypedArg> {
				new TypedArg(typeof(TParam1), param1), new TypedArg(typeof(TParam2), param2) });
		}
	}

	public class Factory<TParam1, TParam2, TParam3, TValue> : IFactory<TParam1, TParam2, TParam3, TValue>
	{
		[Inject] DiContainer _container;

		public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3)
		{
			return (TValue)_container.Instantiate(typeof(TValue), new List<TypedArg> {
				new TypedArg(typeof(TParam1), param1), new TypedArg(typeof(TParam2), param2), new TypedArg(typeof(TParam3), param3) });
		}
	}

	/// <summary>Binds IFactory&lt;TParam1, TContract&gt; to a factory that builds the concrete type given to ToFactory.</summary>
	public class IFactoryBinder<TParam1, TContract>
	{
		readonly DiContainer _container;

		internal IFactoryBinder(DiContainer container)
		{
			_container = container;
		}

		public void ToFactory<TConcrete>() where TConcrete : TContract
		{
			_container.AddBinding(typeof(IFactory<TParam1, TContract>), new Binding { Concrete = typeof(ConcreteFactory<TConcrete>), Single = true });
		}

		class ConcreteFactory<TConcrete> : Factory<TParam1, TConcrete>, IFactory<TParam1, TContract> where TConcrete : TContract
		{
			TContract IFactory<TParam1, TContract>.Create(TParam1 param1)
			{
				return Create(param1);
			}
		}
	}
}
