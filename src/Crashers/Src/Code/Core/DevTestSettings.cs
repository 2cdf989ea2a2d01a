/*
 * Supplies the IDevSettings members as plain in-memory properties for tests, with nothing
 * persisted and no unlock handling.
 */
using Happy.Messages;

namespace Crashers
{
    public class DevTestSettings : IDevSettings
    {
        #region DevSettings

        /// <summary>
        /// Unset properties hold C# defaults (false, 0, null), not the fallbacks DevSettings uses;
        /// for example, ActionMomentsEnabled is false here but true there.
        /// </summary>
        public bool ActionMomentsEnabled { get; set; }
        public bool ActionMomentsVisible { get; set; }
        public float DistanceBetweenInteractables { get; set; }
        public float DistanceBetweenLastInteractableAndCrash { get; set; }
        public float DistanceToFirstInteractable { get; set; }
        public bool GasPedalEnabled { get; set; }
        public bool PedestriansEnabled { get; set; }
        public float PedGroupPadding { get; set; }
        public float PedGroupRadius { get; set; }
        public float PedGroupStretch { get; set; }
        public int PedsPerGroup { get; set; }
        public RaceType RaceMode { get; set; }
        public bool ReturnToCenter { get; set; }
        public bool ShowPowerUpPanel { get; set; }
        public bool ShowFpsCounter { get; set; }
        public bool ShowSpeed { get; set; }
        public bool SwipeGestures { get; set; }
        public string TrackAssetId { get; set; }
        public float TrackWidth { get; set; }
        public bool UsePedestrianGroups { get; set; }

        #endregion DevSettings

		/// <summary>
		/// Does nothing, so unlock changes neither reach an unlock system nor publish a message.
		/// </summary>
		public void SetPersistentUnlock(UnlockId unlockId, UnlockState unlockState)
        {
            
        }

    }
}
