/*
 * Loads one player car from a dummy config whose asset id is the SelectedCar enum name, then puts
 * the car into the crash strategy and updates it on every physics step. StartScene starts the
 * loading coroutine and, in the same call, replaces the crash balance data and forces the
 * "override_crash" crash with Middle weight-class values, overridden by the inspector fields.
 * Setup runs in the continuation of the camera asset load, and FixedUpdate does nothing until that
 * point. A rigidbody test collider is placed at one of four preset spots by SetHittingDirection
 * and pushed along its forward axis by HitCar. ResetScene puts both the car and the collider back.
 */
using Foundation;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using Happy.Utils;

namespace Crashers
{
    public class BlendshapeTestScene : MonoBehaviour
    {
		const string LOADER_ID = "Test://BlendShapeTestScene";
		public AvailableCars SelectedCar;
		private string AssetId;   // selected from enum
		private string CarId;
		private Car Car;

		// Variables
		[Inject]
		private CarProvider CarProvider;
		[Inject]
		private IBalanceDataProvider BalanceDataProvider;
		[Inject]
		private IAssetProvider AssetProvider;
		[Inject]
		private ICrashDataProvider CrashDataProvider;
        public Rigidbody TestCollider;
		public int ColliderSpeed = 100;
		public float ImpactForceCar = 1.0f;
		public float ImpactForceCollider = 1.0f;

		// Weightclassoverrides
		public float OverrideDiffInfluence = 1.0f;
		public float OverrideSumInfluence = 1.0f;
		public float OverrideDividend = 3.0f;

		private bool SetupDone = false;
		/// <summary>
		/// Index into HittingDirectionColliderData; ResetTestCollider reuses it to put the collider
		/// back where it was last placed.
		/// </summary>
		private int LastChoseHittingDirection = 0;

		/// <summary>
		/// Each entry holds a position at [0] and an euler rotation at [1]: 6 units out along +z,
		/// +x, -z and -x at height 1, with yaws 180, 270, 0 and 90 so the collider's forward axis
		/// points back at the origin.
		/// </summary>
		private List<Vector3[]> HittingDirectionColliderData = new List<Vector3[]>() { 
			new Vector3[] { new Vector3(0.0f, 1.0f, 6.0f), new Vector3(0.0f, 180.0f, 0.0f) }, 
			new Vector3[] { new Vector3(6.0f, 1.0f, 0.0f), new Vector3(0.0f, 270.0f, 0.0f) },
			new Vector3[] { new Vector3(0.0f, 1.0f, -6.0f), new Vector3(0.0f, 0.0f, 0.0f) },
			new Vector3[] { new Vector3(-6.0f, 1.0f, 0.0f), new Vector3(0.0f, 90.0f, 0.0f) } };

		[PostInject]
		private void StartScene()
		{
			// The coroutine loads asynchronously, so the crash values below are set before Setup
			// has run.
			SetupAndRunCrashScene();

			//overridePureValues
			BalanceDataProvider.CrashBalanceData = new CrashBalanceValues();

			CrashDataProvider.ManuallyChooseCrash("override_crash");
			// The weight class is fixed to Middle and looked up by its enum name; the three
			// overrides below are written onto the WeightClassBalanceData reached through these
			// values.
			CrashDataProvider.DynamicCrashValues = new DynamicCrashValues(ImpactForceCar, ImpactForceCollider, WeightClass.Middle, this.BalanceDataProvider.WeightclassBalanceData[WeightClass.Middle.ToString()]);
			CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.SumInfluence = OverrideSumInfluence;
			CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.DifferenceInfluence = OverrideDiffInfluence;
			CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.Dividend = OverrideDividend;
		}

		private void SetupAndRunCrashScene()
		{
			TaskManager.StartRoutine(Co_LoadAssets());
		}

		IEnumerator Co_LoadAssets()
		{
			AssetId = SelectedCar.ToString();
			// CarId is the enum name up to the first underscore, so a name X_Y gives CarId X and a
			// name without an underscore is used whole.
			CarId = AssetId.Split('_')[0];

			var dummyConfigPlayer = JsonUtils.ToObject<CarConfig>(DummyCarConfig.GetJson(BalanceDataProvider));
			dummyConfigPlayer.AssetId = AssetId;
			dummyConfigPlayer.CarId = CarId;

			yield return CarProvider.LoadCar(CarProvider.CarRole.Player, dummyConfigPlayer).WaitInCoroutine();
			CarProvider.ShowCar(CarProvider.CarRole.Player);

			// Setup runs in the continuation once the camera asset has loaded, so SetupDone stays
			// false until both loads are done.
			yield return AssetProvider.LoadAssetAsync("PlayerCamera", LOADER_ID).ContinueWith(x =>
			{
				Setup();
			});
		}

		private void Setup()
		{
			CreateCar();
			SetupCar(CarProvider.CarRole.Player);
			Car.Controller.SetStrategy(CarStrategyId.Crash);
			SetupDone = true;
		}

		private void CreateCar()
		{
			Car = CarProvider.GetCar(CarProvider.CarRole.Player);
		}

		private void SetupCar(CarProvider.CarRole role)
		{
			// The only car in this scene is always marked as the winner.
			var isWinner = true;

			Car.Model.IsWinner = isWinner;
			Car.View.name = role.ToString();
		}

		public void ResetScene()
		{
			ResetCar();
			ResetTestCollider();
		}

		private void ResetCar()
		{
			Car.Reset();
			// The crash strategy is set again after Car.Reset, as it was in Setup.
			Car.Controller.SetStrategy(CarStrategyId.Crash);
		}

		public void ResetTestCollider()
		{
			SetHittingDirection(LastChoseHittingDirection);
		}

		void FixedUpdate()
		{
			// Car is null until Setup has run, so updates are skipped until then.
			if (!SetupDone) { return; }
			Car.Update();
		}

		/// <summary>
		/// direction must be 0 to 3; any other value is outside HittingDirectionColliderData and
		/// the list indexer throws.
		/// </summary>
		public void SetHittingDirection(int direction)
		{
			LastChoseHittingDirection = direction;
			// Zeroing the velocity stops an earlier push from carrying over into the new
			// placement.
			TestCollider.velocity = Vector3.zero;
			TestCollider.position = HittingDirectionColliderData[direction][0];
			TestCollider.gameObject.transform.eulerAngles = HittingDirectionColliderData[direction][1];
		}

		public void HitCar()
		{
			if (TestCollider == null)
			{
				Debug.LogWarning("TestCollider must be set to a rigidbody but is NULL!");
				return;
			}
			// The force is forward times ColliderSpeed and is applied at the body's own position,
			// so it adds no torque; with ColliderSpeed 100 it is a force of 100 in the default
			// force mode, which acts for one physics step only.
			TestCollider.AddForceAtPosition(TestCollider.transform.forward * ColliderSpeed, TestCollider.position);
		}
    }
}
