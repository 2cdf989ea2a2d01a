/*
 * Creates and drives the scene objects for a race's interactables. LoadAssets starts loading both
 * assets. Setup binds to an InteractableModel, adds its current interactables and follows its add
 * and hit events. AddInteractable queues whatever arrives before loading completes and spawns the
 * queue once it does. Update keeps the car position that the pedestrian queries use and shows
 * objects only near the car. UnloadAssets undoes all of it, so the view can be set up again.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UnityEngine;
using Zenject;
using Feedback = Happy.Feedback_.Feedback;

namespace Crashers
{
    /// <summary>
    /// Shows the interactables of the track: one object per pedestrian (asset "Pedestrian") and power-up pick-up (asset
    /// "Powerup"), placed from the player's start position, shown while near the car, knocked away when hit. The track's
    /// view is set up before its assets load: the objects are made once they have loaded.
    /// </summary>
    public class InteractableView : IInteractableView
    {
        private const string LOG_TAG = "InteractableView";
        public const string PEDESTRIAN_ASSET_ID = "Pedestrian";
        public const string POWERUP_ASSET_ID = "Powerup";
        /// <summary>
        /// An object is active while its z lies between 20 behind and 200 ahead of the car; e.g. a
        /// car at z 100 shows objects from z 80 to 300, both ends exclusive.
        /// </summary>
        private const float VISIBLE_DISTANCE_AHEAD = 200f;
        private const float VISIBLE_DISTANCE_BEHIND = 20f;

        [Inject]
        private IAssetProvider AssetProvider;

        private InteractableModel Model;
        private Vector3 StartPos;
        /// <summary>
        /// Set to the start position in Setup, so the pedestrian queries work before the first
        /// Update.
        /// </summary>
        private Vector3 CarPos;
        /// <summary>
        /// Last car speed from Update; a hit object is launched forward at this speed.
        /// </summary>
        private float CarSpeed;
        private string LoaderId;
        private readonly Dictionary<string, GameObject> Templates = new Dictionary<string, GameObject>();
        private readonly List<InteractableBehaviour> Behaviours = new List<InteractableBehaviour>();
        private readonly List<InteractableData> NotYetShown = new List<InteractableData>();
        private bool AssetsLoaded;

        public Task LoadAssets(string loaderId)
        {
            LoaderId = loaderId;
            Task loading = AssetProvider.LoadAssetsAsync(new List<string> { PEDESTRIAN_ASSET_ID, POWERUP_ASSET_ID }, loaderId);
            // Marks the assets loaded and spawns the queued interactables; anything added after
            // this is spawned at once.
            loading.ContinueWith(task =>
            {
                AssetsLoaded = true;
                NotYetShown.ForEach(AddInteractable);
                NotYetShown.Clear();
            });
            return loading;
        }

        public void UnloadAssets()
        {
            // Detaches from the model's events first, so no add or hit reaches objects that are
            // about to be destroyed.
            if (Model != null)
            {
                Model.OnInteractableAdded -= AddInteractable;
                Model.OnHit -= HitInteractable;
                Model.OnPerfectHit -= HitInteractable;
                Model = null;
            }
            foreach (InteractableBehaviour behaviour in Behaviours)
            {
                Object.Destroy(behaviour.gameObject);
            }
            Behaviours.Clear();
            // Templates are released under the same owner type they were instantiated with in
            // GetTemplate.
            foreach (GameObject template in Templates.Values)
            {
                AssetProvider.Release(template, typeof(InteractableView));
            }
            Templates.Clear();
            NotYetShown.Clear();
            AssetsLoaded = false;
            if (LoaderId != null)
            {
                AssetProvider.UnloadByLoaderId(LoaderId);
                LoaderId = null;
            }
        }

        public void Setup(InteractableModel model, Vector3 startPos)
        {
            Model = model;
            StartPos = startPos;
            CarPos = startPos;
            foreach (InteractableData interactable in model.Interactables)
            {
                AddInteractable(interactable);
            }
            model.OnInteractableAdded += AddInteractable;
            model.OnHit += HitInteractable;
            model.OnPerfectHit += HitInteractable;
        }

        public void Update(Vector3 carPos, float carSpeed)
        {
            CarPos = carPos;
            CarSpeed = carSpeed;
            foreach (InteractableBehaviour behaviour in Behaviours)
            {
                float distance = behaviour.transform.position.z - carPos.z;
                bool visible = distance < VISIBLE_DISTANCE_AHEAD && distance > -VISIBLE_DISTANCE_BEHIND;
                // Calls SetActive only on a change, so a steady frame costs one comparison per
                // object.
                if (behaviour.gameObject.activeSelf != visible)
                {
                    behaviour.gameObject.SetActive(visible);
                }
            }
        }

        public InteractableBehaviour GetNextPed()
        {
            // The nearest pedestrian in front of the car (empty actions included) that can still
            // be hit, or null if there is none.
            return PedsAhead().FirstOrDefault(b => b.InteractableData.CanHit && !b.InteractableData.BeenHit);
        }

        public List<InteractableBehaviour> GetNextNotHittablePeds()
        {
            // Every pedestrian ahead that can't be hit, nearest first.
            return PedsAhead().Where(b => !b.InteractableData.CanHit).ToList();
        }

        private IEnumerable<InteractableBehaviour> PedsAhead()
        {
            // Only positions strictly ahead of the last known car z count, ordered from the
            // nearest.
            return Behaviours
                .Where(b => b.InteractableData.Type == InteractableType.Pedestrian || b.InteractableData.Type == InteractableType.EmptyPedestrian)
                .Where(b => b.transform.position.z > CarPos.z)
                .OrderBy(b => b.transform.position.z);
        }

        private void AddInteractable(InteractableData interactable)
        {
            string assetId = GetAssetId(interactable.Type);
            // Type None has no object and is dropped without being queued.
            if (assetId == null)
            {
                return;
            }
            if (!AssetsLoaded)
            {
                NotYetShown.Add(interactable);
                return;
            }

            GameObject instance = Object.Instantiate(GetTemplate(assetId));
            instance.name = assetId + "_" + interactable.Id;
            // Placed relative to the player's start: e.g. start (0, 0, 10), side offset -1.5 and
            // track offset 40 give (-1.5, 0, 50).
            instance.transform.position = StartPos + new Vector3(interactable.PositionOffsetToSide, 0f, interactable.PositionOffsetAlongTrack);

            InteractableBehaviour behaviour = instance.GetComponent<InteractableBehaviour>();
            if (behaviour == null)
            {
                behaviour = instance.AddComponent<InteractableBehaviour>();
            }
            behaviour.InteractableData = interactable;
            // Starts inactive; Update shows it once the car is in range.
            instance.SetActive(false);
            Behaviours.Add(behaviour);
        }

        private GameObject GetTemplate(string assetId)
        {
            GameObject template;
            if (!Templates.TryGetValue(assetId, out template))
            {
                // One inactive template per asset id is made on first use and cloned for each
                // object, so the provider instantiates each asset only once per load.
                template = AssetProvider.Instantiate(assetId, typeof(InteractableView));
                template.SetActive(false);
                Templates.Add(assetId, template);
            }
            return template;
        }

        private string GetAssetId(InteractableType type)
        {
            switch (type)
            {
                case InteractableType.None:
                    return null;
                case InteractableType.Pedestrian:
                case InteractableType.EmptyPedestrian:
                    return PEDESTRIAN_ASSET_ID;
                // Every other type, including the power-ups and the empty power-up, shares the
                // power-up asset.
                default:
                    return POWERUP_ASSET_ID;
            }
        }

        private void HitInteractable(InteractableData interactable, bool audio)
        {
            // Hits on interactables without an object, such as type None or ones still queued, are
            // ignored.
            InteractableBehaviour behaviour = Behaviours.FirstOrDefault(b => b.InteractableData == interactable);
            if (behaviour == null)
            {
                return;
            }
            Feedback.Log(LOG_TAG, "Hit {0} {1}", interactable.Type, interactable.Id);
            // Activated so the knock-away shows even when the object is outside the visible
            // window.
            behaviour.gameObject.SetActive(true);
            behaviour.Hit(Vector3.forward * CarSpeed);
        }
    }
}
