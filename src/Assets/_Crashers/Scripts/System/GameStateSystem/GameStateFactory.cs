#define FEEDBACK_LOG_ENABLED
using System;
using System.Linq;
using Zenject;
using Crashers.GameStates.Race;

namespace Crashers.GameStates
{
	public class GameStateFactory : IValidatable, IGameStateFactory<GameStateId>
	{
		protected DiContainer Container;

		public GameStateFactory(DiContainer container)
		{
			Container = container;
		}

		public IGameState<GameStateId> Create(GameStateId stateId)
		{
			switch (stateId)
			{
				case GameStateId.Initializing:
					return CreateInitState();
				case GameStateId.Menu:
					return CreateMenuState();
				case GameStateId.LoadOtherAccount:
					return CreateLoadOtherAccountState();
				case GameStateId.Race:
					return CreateRaceState();
				case GameStateId.TapToStart:
					return CreateTapToStartState();
				case GameStateId.ZoneMapCarSelectPopup:
					return CreateZoneMapCarSelectPopup();
				case GameStateId.DevUIPopup:
			    	return CreateDevUIPopup();
				case GameStateId.RestartGame:
			    	return CreateRestartState();
				default:
					throw new NotImplementedException("Unknown GameState requested: " + stateId.ToString());
			}
		}

		protected virtual IGameState<GameStateId> CreateInitState()
		{
			return Container.Instantiate<InitializingState>();
		}
		
		protected virtual IGameState<GameStateId> CreateMenuState()
		{
			return Container.Instantiate<MenuState>();
		}

		private IGameState<GameStateId> CreateLoadOtherAccountState()
		{
			return Container.Instantiate<LoadOtherAccountState>();
		}
		
		protected virtual IGameState<GameStateId> CreateRaceState()
		{
			return Container.Instantiate<RaceState>();
		}

		protected virtual IGameState<GameStateId> CreateRestartState()
		{
			return Container.Instantiate<RestartGameState>();
		}

		protected virtual IGameState<GameStateId> CreateTapToStartState()
		{
			return Container.Instantiate<TapToStartState>();
		}

		protected virtual IGameState<GameStateId> CreateZoneMapCarSelectPopup()
		{
			return Container.Instantiate<ZoneMapCarSelectPopupState>();
		}

		protected virtual IGameState<GameStateId> CreateDevUIPopup()
		{
			return Container.Instantiate<DevUIPopupState>();
		}

		public IGameState<GameStateId> CreateGenericPopupState(PopupInfo popupInfo, Action<GenericPopupState<GameStateId>> onClosePopup, Action<UIPopupBase> onPopupReady, Action onPopupHidden = null)
		{
			IAssetProvider assetProvider = Container.Resolve<IAssetProvider>();
			IUISystem uiSystem = Container.Resolve<IUISystem>();
			return new GenericPopupState<GameStateId>(assetProvider, uiSystem, GameStateId.GenericPopup, popupInfo, onClosePopup, onPopupReady, onPopupHidden);
		}

#if FEEDBACK_LOG_ENABLED || UNITY_EDITOR
 		public System.Collections.Generic.IEnumerable<Zenject.ZenjectResolveException> Validate()
 		{
	        return Container.ValidateObjectGraph<EmptyState<RaceStateId>>()
	                .Concat(Container.ValidateObjectGraph<InitializingState>())
	                .Concat(Container.ValidateObjectGraph<MenuState>())
	                .Concat(Container.ValidateObjectGraph<RaceState>())
	                .Concat(Container.ValidateObjectGraph<ZoneMapCarSelectPopupState>());
		}
#endif
	}

	public class GameStateTestingFactory : GameStateFactory
	{
		public GameStateTestingFactory(DiContainer container) : base(container)
		{
		}
	}
}
