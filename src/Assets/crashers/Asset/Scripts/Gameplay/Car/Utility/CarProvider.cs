/*
 * Keeps at most one car per role in a dictionary and manages each car's lifecycle. LoadCar
 * registers a container holding the config, then starts a coroutine that loads and instantiates
 * the asset under a role-specific loader id, stores the CarView and root object, and hides the
 * car. GetCar builds the Car lazily from the config and view, then applies per-part physics
 * overrides. Other methods show, hide, reset and remove cars, load crash effects into the view's
 * effect rig, and move a car between the Player and PreviewPlayer roles by transferring asset
 * ownership between loader ids.
 */
using Foundation;
using Happy.Balancing;
using Happy.EffectSystem;
using System;
using System.Collections.Generic;
using Happy.Feedback_;
using System.Linq;
using UnityEngine;

namespace Crashers
{
    public class CarProvider
    {
        private const string LOG_TAG = "CarProvider";
        private const string LOADER_ID = "System://CarProvider";

        public enum CarRole
        {
            Player,
            Enemy,
            PreviewPlayer
        }

        private Car.Factory CarFactory;
        private IAssetProvider AssetProvider;
        private ICrashDataProvider CrashDataProvider;
        private IBalanceDataProvider BalanceDataProvider;

        /// <summary>
        /// Holds one role's car. Config is set by LoadCar, View and AssetRoot are set when the
        /// coroutine ends, and Car is set by CreateCar.
        /// </summary>
        private class CarContainer
        {
            public Car Car;
            public CarView View;
            public GameObject AssetRoot;
            public CarConfig Config;
        }

        /// <summary>
        /// A key exists from the moment LoadCar is called, so ContainsKey does not mean the view or
        /// the Car is ready yet.
        /// </summary>
        private Dictionary<CarRole, CarContainer> ActiveCars = new Dictionary<CarRole, CarContainer>();

        public CarProvider(Car.Factory carFactory, IAssetProvider assetProvider, ICrashDataProvider crashDataProvider, IBalanceDataProvider balanceDataProvider)
        {
            CarFactory = carFactory;
            AssetProvider = assetProvider;
            CrashDataProvider = crashDataProvider;
            BalanceDataProvider = balanceDataProvider;

        }

        public bool CarProviderContainsRole(CarRole role)
        {
            return ActiveCars.ContainsKey(role);
        }

        public GameObject GetAssetRootOfCar(CarRole role)
        {
            // These accessors index the dictionary directly, so they throw KeyNotFoundException
            // for a role that was never loaded.
            return ActiveCars[role].AssetRoot;
        }

        public string GetCarIdOfRole(CarRole role)
        {
            return ActiveCars[role].Config.CarId;
        }

        public WeightClass GetWeightClassOfRole(CarRole role)
        {
            return ActiveCars[role].Config.WeightClass;
        }

        public Task LoadCar(CarRole role, CarConfig config)
        {
            // A second load for the same role is skipped and returns the empty task. The stored
            // config stays as it was, even if the new one differs.
            if (!CarProviderContainsRole(role))
            {
                // The entry is registered before the coroutine starts. This lets the coroutine
                // read the config, and it makes any repeated LoadCar for this role get refused.
                ActiveCars[role] = new CarContainer();
                ActiveCars[role].Config = config;
                return Task.StartCoroutineAsTask(Co_LoadCar(role));
            }
            else
            {
                Feedback.Log(LOG_TAG, "{0} Car ({1}) is already loaded, not loading again", role, config.AssetId);
                return Task.EmptyTask;
            }
        }

        private System.Collections.IEnumerator Co_LoadCar(CarRole role)
        {
            string assetId = GetCarConfig(role).AssetId;

            // Each role loads under its own loader id; the three cases differ only in that id.
            switch (role)
            {
                case CarRole.Player:
                    yield return AssetProvider.LoadAssetAsync(assetId, GetLoaderId(CarRole.Player)).WaitInCoroutine();
                    break;
                case CarRole.Enemy:
					yield return AssetProvider.LoadAssetAsync(assetId, GetLoaderId(CarRole.Enemy)).WaitInCoroutine();
                    break;

                case CarRole.PreviewPlayer:
                    yield return AssetProvider.LoadAssetAsync(assetId, GetLoaderId(CarRole.PreviewPlayer)).WaitInCoroutine();
                    break;
            }

            // wait until loaded
            yield return AssetProvider.AssetLoader.WaitForRegister(assetId);


            // create instance
            GameObject go = AssetProvider.Instantiate(assetId, GetType());
            // Clearing the parent puts the instantiated object at the scene root.
            go.transform.parent = null;

            if (!ActiveCars.ContainsKey(role))
            {
                Debug.LogError("Error: no " + role + " in the ActiveCars Dictionary that has " + ActiveCars.Count);
            }

            // This takes the first CarView found, inactive children included. The prefab must
            // contain one, or the index fails.
            ActiveCars[role].View = go.GetComponentsInChildren<CarView>(true)[0];
            ActiveCars[role].AssetRoot = go;

            // Freshly loaded cars stay hidden until ShowCar is called.
            HideCar(role);
        }

        public void UpdateCarConfig(CarRole role, CarConfig config)
        {
            if (CarProviderContainsRole(role))
            {
                // The existing Car receives the new config before it is stored. The Car must
                // already have been created by GetCar, because only the role key is checked here.
                ActiveCars[role].Car.UpdateCarConfig(config);
                ActiveCars[role].Config = config;

            }
            else
            {
                Feedback.Error(LOG_TAG, "{0} Car ({1}) is not loaded - cannot updated Config", role, config.AssetId);
            }
        }

        public void LoadCrashEffects(CarRole role, WeightClass weightClass)
        {
            // Crash values are looked up by the role's car id against the balance crash data.
            BalanceCrashValues[] possibleData = CrashDataProvider.GetAllCrashValuesOfWeightClass(ActiveCars[role].Config.CarId, BalanceDataProvider.CrashBalanceData);
            LoadCrashEffects2(role, possibleData);
        }

        public void UnloadCrashEffects(CarRole role)
        {
            GetCarViewOfRole(role).EffectLocationRig.ReleaseEverthing();
        }

        public void LoadCrashEffectFromSpecificCrash(CarRole role, string specificCrashName)
        {
            // The single named crash is wrapped in a one-element array so it goes through the same
            // merge-and-load path.
            BalanceCrashValues[] possibleData = new BalanceCrashValues[1] { CrashDataProvider.GetCrashValuesOfType(specificCrashName) };
            LoadCrashEffects2(role, possibleData);
        }

        private void LoadCrashEffects2(CarRole role, BalanceCrashValues[] possibleData)
        {
            EffectLocationRig effectLocatorRig = GetCarViewOfRole(role).EffectLocationRig;
            effectLocatorRig.Init();

            // Calculate which effects need to be loaded, so we can have unique ones and hold them all in our pool
            Dictionary<EffectLocationRig.EffectLocation, List<string>> mergedEffectsPerLocation = new Dictionary<EffectLocationRig.EffectLocation, List<string>>();
            // Effect names are gathered from both the winner and loser kick lists of every crash
            // and grouped by effect location. AddToDictionary removes duplicates within each
            // location.
            foreach (var balanceValues in possibleData)
            {
                foreach (var kvPair in balanceValues.WinnerKickList)
                {
                    foreach (var location in kvPair.TriggeredPS.Keys)
                    {
                        AddToDictionary(mergedEffectsPerLocation, kvPair.TriggeredPS[location].Keys.ToList<string>(), location);
                    }
                }
                foreach (KickValues kva in balanceValues.LoserKickList)
                {
                    foreach (EffectLocationRig.EffectLocation location in kva.TriggeredPS.Keys)
                    {
                        AddToDictionary(mergedEffectsPerLocation, kva.TriggeredPS[location].Keys.ToList<string>(), location);
                    }
                }
            }

            // Load the calculated effect ids
            List<EffectId> uniqueEffectIds = effectLocatorRig.GetUniqueEffectList(mergedEffectsPerLocation);
            // Spawning is chained as a continuation of the load task, so effects are placed after
            // their assets load, not right away.
            effectLocatorRig.LoadEffectsForLocation(uniqueEffectIds).ContinueWith(x => { effectLocatorRig.SpawnListOfEffectsAtLocation(mergedEffectsPerLocation); });
        }

        private void AddToDictionary(Dictionary<EffectLocationRig.EffectLocation, List<string>> dic, List<string> effectNames, EffectLocationRig.EffectLocation location)
        {

            // The location's list is created on first use, then only names not already present are
            // added. For example, merging [a, b] and then [b, c] gives [a, b, c].
            if (!dic.ContainsKey(location))
            {
                dic.Add(location, new List<string>());
            }
            foreach (string name in effectNames)
			{
				if (!dic [location].Contains(name))
				{
					dic [location].Add(name);
				}
            }
        }

        public CarView GetCarViewOfRole(CarRole role)
        {
            // An unregistered role throws here. A role that is registered but still loading
            // returns a null View.
            if (!ActiveCars.ContainsKey(role))
            {
                throw new InvalidOperationException("Cannot get " + role + " Car before load");
            }
            return ActiveCars[role].View;
        }

        public void ShowCar(CarRole role)
        {

			// Unlike HideCar, any exception thrown while activating the view, such as when the
			// View is not yet assigned, is logged as a warning and not rethrown.
			if (ActiveCars == null || !ActiveCars.ContainsKey(role))
			{
				throw new InvalidOperationException("Cannot show " + role + " Car before load");
			}

			try
			{
				ActiveCars[role].View.gameObject.SetActive(true);
			}
			catch (Exception e)
			{
				Feedback.Warning(LOG_TAG, e.ToString());
			}

        }

        public void HideCar(CarRole role)
        {
            if (!ActiveCars.ContainsKey(role))
            {
                throw new InvalidOperationException("Cannot hide " + role + " Car before load");
            }
            ActiveCars[role].View.gameObject.SetActive(false);

        }

        /// <summary>
        /// Use this when player gets a car by ingame achievement
        /// </summary>
        public Car ChangePreviewRoleToPlayer()
        {
            // Any existing Player car is fully removed first. The preview container then moves to
            // the Player key, and its assets are owned by the Player loader id, so a later
            // RemoveCar(Player) unloads them.
            if (!ActiveCars.ContainsKey(CarRole.PreviewPlayer))
            {
                throw new InvalidOperationException("Cannot change Preview to Player Role - no Preview Role loaded ");
            }
            if (ActiveCars.ContainsKey(CarRole.Player))
            {
                RemoveCar(CarRole.Player);
            }

            // The preview Car must already exist through GetCar, because its model's Role is
            // rewritten after the move.
            string carId = GetCarConfig(CarRole.PreviewPlayer).AssetId;
            AssetProvider.TransferOwnership(carId, GetLoaderId(CarRole.PreviewPlayer), GetLoaderId(CarRole.Player));

            // transfer Cars
            ActiveCars[CarRole.Player] = ActiveCars[CarRole.PreviewPlayer];
            ActiveCars.Remove(CarRole.PreviewPlayer);

            //mark the moved car as Role.Player
            ActiveCars[CarRole.Player].Car.Model.Role = CarRole.Player;

            return ActiveCars[CarRole.Player].Car;
        }

        /// <summary>
        /// Use this when player Selects another Car
        /// </summary>
        public Car ChangePlayerRoleToPreview()
        {
            // Does the reverse of ChangePreviewRoleToPlayer: it removes any existing preview car,
            // then hands the player's assets and container to the preview role.
            if (!ActiveCars.ContainsKey(CarRole.Player))
            {
                throw new InvalidOperationException("Cannot change Player to Preview Role - no Player Role loaded ");
            }
            if (ActiveCars.ContainsKey(CarRole.PreviewPlayer))
            {
                RemoveCar(CarRole.PreviewPlayer);
            }

            string carId = GetCarConfig(CarRole.Player).AssetId;
            AssetProvider.TransferOwnership(carId, GetLoaderId(CarRole.Player), GetLoaderId(CarRole.PreviewPlayer));

            // transfer Cars
            ActiveCars[CarRole.PreviewPlayer] = ActiveCars[CarRole.Player];
            ActiveCars.Remove(CarRole.Player);

            //mark the moved car as Role.PreviewPlayer
            ActiveCars[CarRole.PreviewPlayer].Car.Model.Role = CarRole.PreviewPlayer;

            return ActiveCars[CarRole.PreviewPlayer].Car;
        }

        private string GetLoaderId(CarRole role)
        {
            return LOADER_ID + "/" + role;
        }

        public Car GetCar(CarRole role)
        {
            // A missing role only logs a warning here. CreateCar then throws from the dictionary
            // lookup in GetCarConfig.
            if (!HasCarConfig(role))
            {
                Debug.LogWarning("Cannot get " + role + " Car before load");
            }

            // The Car is created on the first request and cached in the container for later calls.
            if (!ActiveCars.ContainsKey(role) || ActiveCars[role].Car == null)
            {
                CreateCar(role);
            }

            return ActiveCars[role].Car;
        }

        public void RemoveCar(CarRole role)
        {
            // Teardown happens in this order: reset and detach the Car, release crash effects,
            // release the instance, unload everything under the role's loader id, drop the entry,
            // then unload unused Unity assets. The role must have a created Car, or the Reset call
            // throws.
            Feedback.Log(LOG_TAG, "Removing " + ActiveCars[role].Config.CarId);
            ActiveCars[role].Car.Reset();
            ActiveCars[role].Car.Detach();

            UnloadCrashEffects(role);

            // Assets

            AssetProvider.Release(ActiveCars[role].AssetRoot, GetType());
            AssetProvider.UnloadByLoaderId(GetLoaderId(role));

            ActiveCars[role].Car = null;
            ActiveCars.Remove(role);

            // Unload unused unity assets
            Resources.UnloadUnusedAssets();
        }

        public void ResetCar(CarRole role)
        {
            ActiveCars[role].Car.Reset();
        }

        public bool HasCar(CarRole role)
        {
            // Returns true once LoadCar has registered the role, even before the asset or Car
            // exists.
            return HasCarConfig(role);
        }

        private bool HasCarConfig(CarRole role)
        {
            return ActiveCars.ContainsKey(role);
        }

        private CarConfig GetCarConfig(CarRole role)
        {
            return ActiveCars[role].Config;
        }

        private void CreateCar(CarRole role)
        {
            // The new Car is bound to the loaded view, its position and the car, front and body
            // pivot rotations are zeroed, and then renaming, the animator refresh and part
            // overrides are applied.
            Car createdCar = CarFactory.Create(GetCarConfig(role));
            createdCar.Setup(GetCarViewOfRole(role), role);

            createdCar.Model.Position = Vector3.zero;

            createdCar.Model.CarPivot.localRotation = Quaternion.identity;
            createdCar.Model.FrontPivot.localRotation = Quaternion.identity;
            createdCar.Model.BodyPivot.localRotation = Quaternion.identity;

			RenameCarViewObject(role, createdCar);

            // Override values are loaded by the view's asset id and applied to the parts whose
            // GameObject name matches.
            ApplyDataToAllCarParts(createdCar, new CarConfigOverrideValuesLoader().LoadData(createdCar.View.AssetID));

            ActiveCars[role].Car = createdCar;
        }

        private void RenameCarViewObject(CarRole role, Car car)
        {
            // Both player roles share the view name Player, and Enemy becomes Enemy.
            switch (role)
            {
                case CarProvider.CarRole.Player:
                case CarProvider.CarRole.PreviewPlayer:
                    car.View.name = "Player";
                    break;
                case CarProvider.CarRole.Enemy:
                    car.View.name = "Enemy";
                    break;
            }

            UpdateAnimations(car);
        }

        private void UpdateAnimations(Car car)
        {
			// The animator's GameObject and then its component are switched off and back on, so
			// Unity enables them afresh after the rename.
			car.View.CarPornAnimator.gameObject.SetActive(false);
			car.View.CarPornAnimator.gameObject.SetActive(true);

			car.View.CarPornAnimator.enabled = false;
			car.View.CarPornAnimator.enabled = true;
        }

        private static void ApplyDataToAllCarParts(Car car, CarConfigOverrideValues carValues)
        {
            // Every part is compared with every override entry by name. A part that matches
            // several entries gets each one applied in enumeration order, and parts with no match
            // keep their values.
            foreach (CarPart carPart in car.View.CarParts)
            {
                foreach (CarPartData carPartData in carValues.CarPartDataList.Values)
                {
                    if (carPart.gameObject.name.Equals(carPartData.PartName))
                    {
                        ApplyDataToCarPart(carPart, carPartData);
                    }
                }
            }
        }

        private static void ApplyDataToCarPart(CarPart carPart, CarPartData carPartData)
        {
            carPart.BreakForce = carPartData.BreakForce;

            // Each matched part must carry a Rigidbody, because the result is used without a null
            // check.
            Rigidbody rb = carPart.GetComponent<Rigidbody>();
            rb.mass = carPartData.RigidBodyMass;
            rb.angularDrag = carPartData.RigidBodyAngularDrag;
            rb.drag = carPartData.RigidBodyAngularDrag;
        }
    }
}
