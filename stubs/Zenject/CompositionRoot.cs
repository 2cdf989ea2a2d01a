// Replacement for Zenject (2.x API): scene composition. The scene's CompositionRoot runs its MonoInstallers into
// the game's one container (GlobalCompositionRoot), injects the MonoBehaviours of its scene and of every scene
// loaded after it, then drives the bound IInitializable, ITickable, IFixedTickable and IDisposable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
	/// <summary>An installer that sits in a scene, run by the scene's CompositionRoot.</summary>
	public abstract class MonoInstaller : MonoBehaviour
	{
		[Inject] DiContainer _container;

		protected DiContainer Container
		{
			get { return _container; }
		}

		public abstract void InstallBindings();
	}

	/// <summary>Holds the game's container across scene loads; made on first use.</summary>
	public sealed class GlobalCompositionRoot : MonoBehaviour
	{
		static GlobalCompositionRoot _instance;
		readonly DiContainer _container = new DiContainer();

		public static GlobalCompositionRoot Instance
		{
			get
			{
				if (_instance == null)
				{
					var go = new GameObject("GlobalCompositionRoot");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<GlobalCompositionRoot>();
				}
				return _instance;
			}
		}

		public DiContainer Container
		{
			get { return _container; }
		}

		void OnDestroy()
		{
			if (_instance == this) _instance = null;
		}
	}

	/// <summary>
	/// Wakes before the other components of its scene: runs the installers and injects the scene (inactive objects
	/// too unless OnlyInjectWhenActive); later scenes are injected when they load. On Start the bound initializables
	/// are initialized; the first root of the container ticks its tickables each frame and disposes its disposables
	/// when destroyed. A root that comes with a scene loaded while the first root runs (a prefab scene with its own
	/// installers) keeps its installers' bindings only while its scene is loaded, as the sub-container it has in Zenject.
	/// </summary>
	[DefaultExecutionOrder(-10000)]
	public sealed class CompositionRoot : MonoBehaviour
	{
		public MonoInstaller[] Installers = new MonoInstaller[0];
		public bool OnlyInjectWhenActive;

		DiContainer _container;
		List<ITickable> _tickables = new List<ITickable>();
		List<IFixedTickable> _fixedTickables = new List<IFixedTickable>();
		List<IDisposable> _disposables = new List<IDisposable>();
		List<KeyValuePair<Type, Binding>> _sceneBindings;

		void Awake()
		{
			_container = GlobalCompositionRoot.Instance.Container;
			SceneManager.sceneLoaded += OnSceneLoaded;
			if (_container.Kernel != null) _container.Recording = _sceneBindings = new List<KeyValuePair<Type, Binding>>();
			foreach (var installer in Installers)
			{
				_container.Inject(installer);
				installer.InstallBindings();
			}
			_container.Recording = null;
			InjectScene(gameObject.scene);
		}

		void Start()
		{
			if (_container.Kernel == null)
			{
				_container.Kernel = this;
				_tickables = _container.Resolve<List<ITickable>>();
				_fixedTickables = _container.Resolve<List<IFixedTickable>>();
				_disposables = _container.Resolve<List<IDisposable>>();
			}
			foreach (var initializable in _container.Resolve<List<IInitializable>>())
				if (_container.Initialized.Add(initializable)) initializable.Initialize();
		}

		void Update()
		{
			if (_container.Kernel == this) foreach (var tickable in _tickables) tickable.Tick();
		}

		void FixedUpdate()
		{
			if (_container.Kernel == this) foreach (var tickable in _fixedTickables) tickable.FixedTick();
		}

		void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			if (_sceneBindings != null) _container.RemoveBindings(_sceneBindings);
			if (_container == null || _container.Kernel != this) return;
			_container.Kernel = null;
			foreach (var disposable in _disposables) disposable.Dispose();
		}

		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			try
			{
				InjectScene(scene);
			}
			catch (Exception e)
			{
				Debug.LogException(e, this);
			}
		}

		void InjectScene(Scene scene)
		{
			var targets = scene.GetRootGameObjects()
				.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(!OnlyInjectWhenActive)).ToList();
			foreach (var target in targets)
				if (target != null) _container.Inject(target);
		}
	}

	public static class ZenUtil
	{
		/// <summary>Loads the scene beside the loaded ones; the scene roots inject it when it has loaded.</summary>
		public static void LoadSceneAdditive(string sceneName)
		{
			SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
		}
	}
}
