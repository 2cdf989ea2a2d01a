// Replacement for Zenject (2.x API): the container. Bindings of contracts to singletons, new objects or given
// instances; constructor, field/property and [PostInject] injection; List<T> of every binding of T; validation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Zenject
{
	public class ZenjectResolveException : Exception
	{
		public ZenjectResolveException(string message) : base(message)
		{
		}
	}

	/// <summary>How one binding of a contract yields its object.</summary>
	internal class Binding
	{
		public Type Concrete;    // the type built (null for an instance)
		public bool Single;      // one shared instance per concrete type
		public object Instance;  // given by ToInstance
		public bool IsInstance;
	}

	/// <summary>An extra argument of Instantiate/Create, matched by type before the container is asked.</summary>
	internal class TypedArg
	{
		public Type Type;
		public object Value;
		public TypedArg(Type type, object value) { Type = type; Value = value; }
	}

	public class DiContainer
	{
		readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
		readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
		readonly HashSet<Type> _installed = new HashSet<Type>();
		readonly List<Type> _building = new List<Type>();
		readonly ConditionalWeakTable<object, object> _injected = new ConditionalWeakTable<object, object>();

		// For the scene roots: the root that ticks and disposes, and the initializables already initialized.
		internal CompositionRoot Kernel;
		internal readonly HashSet<object> Initialized = new HashSet<object>(ReferenceEqualityComparer.Instance);

		public BinderGeneric<TContract> Bind<TContract>()
		{
			return new BinderGeneric<TContract>(this);
		}

		public BinderUntyped Bind(Type contract)
		{
			return new BinderUntyped(this, contract);
		}

		public IFactoryBinder<TParam1, TContract> BindIFactory<TParam1, TContract>()
		{
			return new IFactoryBinder<TParam1, TContract>(this);
		}

		public BinderGeneric<TContract> Rebind<TContract>()
		{
			Unbind<TContract>();
			return Bind<TContract>();
		}

		/// <summary>Removes every binding of the contract; true if there was one.</summary>
		public bool Unbind<TContract>()
		{
			return _bindings.Remove(typeof(TContract));
		}

		/// <summary>Runs the installer's bindings, unless an installer of that type already ran in this container.</summary>
		public void Install<TInstaller>() where TInstaller : Installer
		{
			if (!_installed.Add(typeof(TInstaller))) return;
			Instantiate<TInstaller>().InstallBindings();
		}

		public TContract Resolve<TContract>()
		{
			return (TContract)Resolve(typeof(TContract), null);
		}

		/// <summary>Builds a new T: constructor parameters and [Inject] members are taken from extraArgs (by type) first.</summary>
		public T Instantiate<T>(params object[] extraArgs)
		{
			return (T)Instantiate(typeof(T), (extraArgs ?? new object[0]).Where(a => a != null).Select(a => new TypedArg(a.GetType(), a)).ToList());
		}

		/// <summary>Every dependency of T (and of what it needs) that the container could not give, extras counting as given.</summary>
		public IEnumerable<ZenjectResolveException> ValidateObjectGraph<T>(params Type[] extras)
		{
			var errors = new List<ZenjectResolveException>();
			Validate(typeof(T), extras, new List<Type>(), errors);
			return errors;
		}

		internal void AddBinding(Type contract, Binding binding)
		{
			List<Binding> list;
			if (!_bindings.TryGetValue(contract, out list)) _bindings[contract] = list = new List<Binding>();
			list.Add(binding);
			if (Recording != null) Recording.Add(new KeyValuePair<Type, Binding>(contract, binding));
		}

		// The bindings made while a later scene's root runs its installers (CompositionRoot), removed with its scene.
		internal List<KeyValuePair<Type, Binding>> Recording;

		internal void RemoveBindings(List<KeyValuePair<Type, Binding>> bindings)
		{
			List<Binding> list;
			foreach (var pair in bindings)
				if (_bindings.TryGetValue(pair.Key, out list) && list.Remove(pair.Value) && list.Count == 0) _bindings.Remove(pair.Key);
		}

		/// <summary>Fills the [Inject] members of an existing object (a scene component), then calls its [PostInject] methods; once per object.</summary>
		public void Inject(object target)
		{
			if (_injected.TryGetValue(target, out _)) return;
			_injected.Add(target, null);
			_building.Add(target.GetType());
			try
			{
				InjectMembers(target, TypeAnalyzer.GetInfo(target.GetType()), null);
			}
			finally
			{
				_building.RemoveAt(_building.Count - 1);
			}
		}

		List<Binding> Providers(Type contract)
		{
			List<Binding> list;
			return _bindings.TryGetValue(contract, out list) ? list.ToList() : new List<Binding>();
		}

		static Type ListElement(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		}

		object Resolve(Type contract, List<TypedArg> extras)
		{
			if (extras != null)
			{
				var arg = extras.FirstOrDefault(a => contract.IsAssignableFrom(a.Type) || contract.IsInstanceOfType(a.Value));
				if (arg != null)
				{
					extras.Remove(arg);
					return arg.Value;
				}
			}
			if (contract == typeof(DiContainer)) return this;
			var element = ListElement(contract);
			if (element != null)
			{
				var list = (System.Collections.IList)Activator.CreateInstance(contract);
				foreach (var b in Providers(element)) list.Add(Get(b, null));
				return list;
			}
			var providers = Providers(contract);
			if (providers.Count == 1) return Get(providers[0], null);
			throw new ZenjectResolveException(string.Format("{0} type '{1}'{2}. Object graph: {3}",
				providers.Count == 0 ? "Unable to resolve" : "Found multiple matches when resolving", contract.Name,
				_building.Count > 0 ? " while building object with type '" + _building[_building.Count - 1].Name + "'" : "",
				string.Join(" -> ", _building.Select(t => t.Name).Concat(new[] { contract.Name }))));
		}

		object Get(Binding binding, List<TypedArg> extras)
		{
			if (binding.IsInstance) return binding.Instance;
			if (!binding.Single) return Instantiate(binding.Concrete, extras);
			object single;
			if (!_singletons.TryGetValue(binding.Concrete, out single)) single = Instantiate(binding.Concrete, extras, true);
			return single;
		}

		internal object Instantiate(Type type, List<TypedArg> extras, bool single = false)
		{
			var info = TypeAnalyzer.GetInfo(type);
			if (info.Constructor == null)
				throw new ZenjectResolveException(string.Format("Unable to instantiate type '{0}': {1}", type.Name,
					type.IsAbstract ? "it is abstract" : "no public constructor, or several without [Inject]"));
			if (_building.Contains(type))
				throw new ZenjectResolveException("Circular dependency: " + string.Join(" -> ", _building.Select(t => t.Name).Concat(new[] { type.Name })));
			_building.Add(type);
			try
			{
				var args = info.ConstructorParameters.Select(p => Resolve(p.ParameterType, extras)).ToArray();
				var obj = Unwrapped(() => info.Constructor.Invoke(args));
				if (single) _singletons[type] = obj; // known before its members are filled, so a member may point back at it
				InjectMembers(obj, info, extras);
				return obj;
			}
			finally
			{
				_building.RemoveAt(_building.Count - 1);
			}
		}

		void InjectMembers(object obj, ZenjectTypeInfo info, List<TypedArg> extras)
		{
			foreach (var member in info.InjectMembers)
				ZenjectTypeInfo.SetMember(member, obj, Resolve(ZenjectTypeInfo.MemberType(member), extras));
			foreach (var method in info.PostInjectMethods)
				Unwrapped(() => method.Invoke(obj, null));
		}

		// The game's own exception, not reflection's wrapper around it.
		static object Unwrapped(Func<object> call)
		{
			try
			{
				return call();
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		void Validate(Type type, Type[] extras, List<Type> path, List<ZenjectResolveException> errors)
		{
			if (path.Contains(type)) return;
			path.Add(type);
			var info = TypeAnalyzer.GetInfo(type);
			var needs = info.ConstructorParameters.Select(p => p.ParameterType).Concat(info.InjectMembers.Select(ZenjectTypeInfo.MemberType));
			foreach (var need in needs)
			{
				if (need == typeof(DiContainer) || extras.Any(need.IsAssignableFrom)) continue;
				var providers = Providers(ListElement(need) ?? need);
				if (providers.Count == 0 && ListElement(need) == null)
					errors.Add(new ZenjectResolveException(string.Format("Unable to resolve type '{0}' while building object with type '{1}'. Object graph: {2}",
						need.Name, type.Name, string.Join(" -> ", path.Select(t => t.Name).Concat(new[] { need.Name })))));
				foreach (var b in providers.Where(b => !b.IsInstance))
					Validate(b.Concrete, new Type[0], path, errors);
			}
			path.RemoveAt(path.Count - 1);
		}
	}

	public class BinderGeneric<TContract>
	{
		readonly DiContainer _container;

		internal BinderGeneric(DiContainer container)
		{
			_container = container;
		}

		/// <summary>The contract's own type, one instance shared by every contract bound ToSingle to it.</summary>
		public void ToSingle()
		{
			_container.AddBinding(typeof(TContract), new Binding { Concrete = typeof(TContract), Single = true });
		}

		public void ToSingle<TConcrete>() where TConcrete : TContract
		{
			_container.AddBinding(typeof(TContract), new Binding { Concrete = typeof(TConcrete), Single = true });
		}

		/// <summary>A new object of the contract's type each time it is asked for.</summary>
		public void ToTransient()
		{
			_container.AddBinding(typeof(TContract), new Binding { Concrete = typeof(TContract) });
		}

		public void ToTransient<TConcrete>() where TConcrete : TContract
		{
			_container.AddBinding(typeof(TContract), new Binding { Concrete = typeof(TConcrete) });
		}

		public void ToInstance(TContract instance)
		{
			_container.AddBinding(typeof(TContract), new Binding { Instance = instance, IsInstance = true });
		}
	}

	public class BinderUntyped
	{
		readonly DiContainer _container;
		readonly Type _contract;

		internal BinderUntyped(DiContainer container, Type contract)
		{
			_container = container;
			_contract = contract;
		}

		public void ToTransient(Type concrete)
		{
			if (!_contract.IsAssignableFrom(concrete))
				throw new ZenjectResolveException(string.Format("Type '{0}' is not a '{1}'", concrete.Name, _contract.Name));
			_container.AddBinding(_contract, new Binding { Concrete = concrete });
		}
	}
}
