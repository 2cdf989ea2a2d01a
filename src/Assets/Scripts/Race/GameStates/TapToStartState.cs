/*
 * Top-level state behind the tap-to-continue screen. Load brings in UI_TapToContinue under this
 * state's loader id, and Enter and Leave finish at once. Exit plays the start sound, unloads the
 * UI and raises OnTapToStartStateExited.
 */
using Foundation;
using UnityEngine;

namespace Crashers.GameStates
{
    public class TapToStartState : IGameState<GameStateId>
    {
        private IAssetProvider AssetProvider;
        private IAudioController AudioController;

        public TapToStartState(IAssetProvider assetProvider, IAudioController audioController)
        {
            AssetProvider = assetProvider;
            AudioController = audioController;
        }

        /// <summary>
        /// Static and initialised with an empty delegate, so raising it in Exit needs no null
        /// check.
        /// </summary>
        [FractionEvent]
        public static event System.Action OnTapToStartStateExited = () => { };

        public GameStateId Id
        {
            get { return GameStateId.TapToStart; }
        }

        public string LoaderId
        {
            get { return "State://TapToStart"; }
        }

        public string ForcedScreenOrderId { get; private set; }

        public Task Load()
        {
            return AssetProvider.LoadAssetAsync("UI_TapToContinue", LoaderId);
        }

        public Task Enter(GameStateId oldStateId)
        {
            return Task.EmptyTask;
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public Task Leave()
        {
            return Task.EmptyTask;
        }

        public void Exit()
        {
            // Sound first, then unload, then the event, so handlers run after the screen's assets
            // are released.
            AudioController.Play(AudioItems.UI_Start_Game);
            AssetProvider.UnloadByLoaderId(LoaderId);
            OnTapToStartStateExited();
        }

        public void EnterComplete()
        {
        }
    }
}
