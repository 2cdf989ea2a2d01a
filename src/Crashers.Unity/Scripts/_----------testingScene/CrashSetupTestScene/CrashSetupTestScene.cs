/*
 * Runs repeated two-car crash tests. After injection it loads the audio controller and starts a
 * coroutine that loads the player and enemy cars for MatchUpList[CurrentMatch], their crash
 * effects and a follow camera. It also forces the "override_crash" crash and applies weight-class
 * values that can be overridden from the inspector. Once SetupScene finishes, FixedUpdate starts
 * both cars in the crash strategy on the next physics step and then updates them on each step.
 * Pressing Space, or the loop timer running out when AutomaticallyLoopScene is set, triggers a
 * reset: both cars return to their start positions, part overrides and weight-class values are
 * applied again, ResultDamage is recorded and the crash restarts.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy.Utils;
using UnityEngine;
using Zenject;
namespace Crashers
{
	[System.Serializable]
	public class CrashSetupTestScene : MonoBehaviour
	{
		const string LOADER_ID = "Test://CrashSetupScene";

		// Variables
		[Inject]
		private IAssetProvider AssetProvider;
		[Inject]
		private CarProvider CarProvider;
		[Inject]
		private IBalanceDataProvider BalanceDataProvider;   // provides balance data

		[Inject]
		private ICrashDataProvider CrashDataProvider;
		[Inject]
		private IAudioController AudioController;
		[Inject]
		private ICameraManager CameraManager;

		public Transform StartPositionCar1;
		public Transform StartPositionCar2;
		public bool AutomaticallyLoopScene = false;
		/// <summary>
		/// Counts down in seconds in CheckResetConditions; ResetLoopTime refills it from
		/// TimeBetweenLoops.
		/// </summary>
		float TimeUntilNextLoop = 0f;
		public float TimeBetweenLoops;   // Only used if AutomaticallyLoopScene is true

		bool SetupSceneFinished = false;

		// Match up list
		public List<CarPair> MatchUpList = null;      // should be manually filled and test for null
		/// <summary>
		/// Read only in Co_LoadAssets, so changing it later does not swap cars; resets keep the
		/// cars that are already loaded.
		/// </summary>
		public int CurrentMatch = 0;

		// Crash settings

		public float CarStartSpeed = 50.0f;
		public float ImpactForceCar1 = 1.0f;
		public float ImpactForceCar2 = 1.0f;
		/// <summary>
		/// Set on each reset to CrashDamageValueNormalized times 100, so a normalized value of 0.42
		/// shows as 42.
		/// </summary>
		public float ResultDamage = 0.0f;

		// Weight class for debugging
		public bool UseOverrides = false;
		/// <summary>
		/// The four blendshape overrides are written only when UseOverrides is set, each time
		/// UpdateWeightClassValues builds fresh DynamicCrashValues.
		/// </summary>
		public float OverrideBlendshapeDamageMinIn;
		public float OverrideBlendshapeDamageInMax = 60.0f;
		public float OverrideBlendshapeDamageOutMin = 30.0f;
		public float OverrideBlendshapeDamageOutMax = 100.0f;
		public WeightClass SelectedWeightClass;

		public MinMaxValue.ValueType MinMaxValueType;

		private FollowCamera PlayerFollowCamera = null;

		private CarConfigOverrideValuesLoader CarValueHandler;

		// Cars
		private Car Car1 = null;
		private Car Car2 = null;

		[SerializeField]
		public int WinningCar = 0;

		private bool ResetOnNextUpdate = false;
		/// <summary>
		/// Set in Update or by the coroutine and consumed in FixedUpdate, so the reset and the
		/// start happen on a physics step.
		/// </summary>
		private bool StartOnNextFrame = false;


		// Inject functions

		[PostInject]
		private void StartScene()
		{
			SetupNecessarySystems();
			SetupAndRunCrashScene();

			//overridePureValues
			BalanceDataProvider.CrashBalanceData = new CrashBalanceValues();

			CarValueHandler = new CarConfigOverrideValuesLoader();

			// Contains left and right car that must be set here
			if (MatchUpList == null)
			{
				MatchUpList = new List<CarPair>();
			}
			
			CrashDataProvider.ManuallyChooseCrash("override_crash");

			UpdateWeightClassValues();
		}

		/// <summary>
		/// Builds new DynamicCrashValues from the current impact forces and the selected weight
		/// class, looked up by its enum name ("g" format), so inspector changes take effect on
		/// every reset.
		/// </summary>
		void UpdateWeightClassValues()
		{
			// NOTE: THIS SECTION ADDDS FUNCTIONALITY TO MAKE WEIGHTCLASSES TESTABLE

			CrashDataProvider.DynamicCrashValues = new DynamicCrashValues(ImpactForceCar1, ImpactForceCar2, SelectedWeightClass, this.BalanceDataProvider.WeightclassBalanceData[SelectedWeightClass.ToString("g")]);

			// NOTE: This overrides the numbers and is used for testing certain parameters that are not pure DynamicCrashValues
			if (UseOverrides)
			{
				CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.BlendshapeDamageInMin = OverrideBlendshapeDamageMinIn;
				CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.BlendshapeDamageInMax = OverrideBlendshapeDamageInMax;
				CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.BlendshapeDamageOutMin = OverrideBlendshapeDamageOutMin;
				CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.BlendshapeDamageOutMax = OverrideBlendshapeDamageOutMax;
			}
		}

		private void SetupNecessarySystems()
		{
			AudioController.LoadAudioController();
		}

		private void SetupAndRunCrashScene()
		{
			TaskManager.StartRoutine(Co_LoadAssets());
		}

		public void SetWinningCar(int carIndex)
		{
			WinningCar = carIndex;
		}

		// CRASH SCENE STARTS HERE

		private IEnumerator Co_LoadAssets()
		{
			// Each car parses its own config from the dummy JSON, and both ids are set to the full
			// enum name.
			var dummyConfigPlayer = JsonUtils.ToObject<CarConfig>(DummyCarConfig.GetJson(BalanceDataProvider));
			dummyConfigPlayer.AssetId = MatchUpList[CurrentMatch].Car1.ToString();
			dummyConfigPlayer.CarId = MatchUpList[CurrentMatch].Car1.ToString();

			var dummyConfigEnemy = JsonUtils.ToObject<CarConfig>(DummyCarConfig.GetJson(BalanceDataProvider));
			dummyConfigEnemy.AssetId = MatchUpList[CurrentMatch].Car2.ToString();
			dummyConfigEnemy.CarId = MatchUpList[CurrentMatch].Car2.ToString();

			yield return CarProvider.LoadCar(CarProvider.CarRole.Player, dummyConfigPlayer).WaitInCoroutine();
			CarProvider.ShowCar(CarProvider.CarRole.Player);
			// Crash effects are loaded once, with the weight class selected at load time; later
			// resets change only the crash values.
			CarProvider.LoadCrashEffects(CarProvider.CarRole.Player, SelectedWeightClass);

			yield return CarProvider.LoadCar(CarProvider.CarRole.Enemy, dummyConfigEnemy).WaitInCoroutine();
			CarProvider.ShowCar(CarProvider.CarRole.Enemy);
			CarProvider.LoadCrashEffects(CarProvider.CarRole.Enemy, SelectedWeightClass);

			// The camera asset must be loaded before SetupScene instantiates it.
			yield return AssetProvider.LoadAssetAsync("PlayerCamera", LOADER_ID).WaitInCoroutine();

			SetupScene();
			ResetLoopTime();
			// The crash starts on the first physics step after setup rather than inside the
			// coroutine.
			StartOnNextFrame = true;
		}

		private string getCarIdFromAssetId(string assetId)
		{
			return assetId.Split('_')[0];
		}

		private void SetupScene()
		{
			CreateCars();
			SetupCars();

			var cameraObject = AssetProvider.Instantiate("PlayerCamera", GetType());
			PlayerFollowCamera = cameraObject.GetComponent<FollowCamera>();
			PlayerFollowCamera.AttachCamera(Car1.Model);
			CameraManager.SetActiveCameraRole(CameraRole.FollowCamera);
			PlayerFollowCamera.StartFollowingCar();
			// The value type is assigned on MinMaxValue itself, not on an instance, and is
			// assigned again on every reset.
			MinMaxValue._ValueType = MinMaxValueType;
			SetupSceneFinished = true;
		}

		//Setup reset for new match up
		private void ResetScene()
		{
			// The flag is cleared first, so the next FixedUpdate updates the cars instead of
			// resetting them again.
			ResetOnNextUpdate = false;
			ResetExistingCars();
			ResetLoopTime();
			CrashDataProvider.ManuallyChooseCrash("override_crash");
			PlayerFollowCamera.AttachCamera(Car1.Model);
			CameraManager.SetActiveCameraRole(CameraRole.FollowCamera);
			PlayerFollowCamera.StartFollowingCar();
			// ResultDamage is read straight from the values rebuilt here, not from the finished
			// crash.
			UpdateWeightClassValues();
			// Show damage
			ResultDamage = CrashDataProvider.DynamicCrashValues.CrashDamageValueNormalized * 100;

			MinMaxValue._ValueType = MinMaxValueType;

			// Ignore collision with other crashers and itself

			int crashLayer = LayerMask.NameToLayer("CarCrash");
			// Cars on the CarCrash layer stop colliding with other objects on that same layer.
			Physics.IgnoreLayerCollision(crashLayer, crashLayer);
		}

		private void ResetExistingCars()
		{
			// Match up is still the same, so configs don't need to be changed
			Car1.Reset();
			Car1.Model.WheelsEnabled = true;
			TestForCarValuesAndApply(Car1);

			Car2.Reset();
			// Both cars are reset before placement, because PlaceCarsAtStartPosition moves Car1
			// and Car2 together.
			PlaceCarsAtStartPosition();
			Car2.Model.WheelsEnabled = true;
			TestForCarValuesAndApply(Car2);


			// The start speed is applied after Reset.
			Car1.Model.SpeedBase = CarStartSpeed;
			Car2.Model.SpeedBase = CarStartSpeed;

			//Set Winner
            bool isIndex0Winner = WinningCar == 0;
			bool isIndex1Winner = WinningCar == 1;
			Car1.Model.IsWinner = isIndex0Winner;
			Car2.Model.IsWinner = isIndex1Winner;
		}

		private void CreateCars()
		{
			Car1 = CarProvider.GetCar(CarProvider.CarRole.Player);
			Car2 = CarProvider.GetCar(CarProvider.CarRole.Enemy);
		}

		private void SetupCars()
		{
				// SetupCar aligns both cars to StartPositionCar1; the following call then moves
				// each car to its own start point.
				SetupCar(Car1, 0);
				SetupCar(Car2, 1);
			PlaceCarsAtStartPosition();

		}

		private void PlaceCarsAtStartPosition()
		{
			AlignCarWithTargetTransform(Car1.Model, Car1.View, StartPositionCar1);
			AlignCarWithTargetTransform(Car2.Model, Car2.View, StartPositionCar2);
			CorrectCarOffset(Car1.Model, Car2.Model);
		}

		/// <summary>
		/// Places car2 at car1's position mirrored through the origin in x and z, then shifts it
		/// along z by the difference between the two cars' z distances from crash point to
		/// position. Example: car1 at (2,0,-10) with its crash point 3 units away in z and car2's 2
		/// units away gives a difference of 1, so car2 moves to (-2,0,9). Only StartPositionCar2's
		/// rotation survives, and only the model's Position changes, not its view transform.
		/// </summary>
		private void CorrectCarOffset(ICarModel_Writeable car1, ICarModel_Writeable car2)
		{
			var lCar = car1;
			var lCarPos = lCar.Position;

			float deltaXP = Mathf.Abs(lCar.CrashPointGlobalPosition.z - lCarPos.z);
			float deltaXQ = Mathf.Abs(car2.CrashPointGlobalPosition.z - car2.Position.z);

			var responseDifferenceZ = deltaXP - deltaXQ;

			car2.Position = new Vector3(-lCarPos.x, lCarPos.y, -lCarPos.z - responseDifferenceZ);
		}

		private void ResetLoopTime()
		{
			// The timer is refilled only when looping, so it stays unchanged otherwise.
			if (AutomaticallyLoopScene)
			{
				TimeUntilNextLoop = TimeBetweenLoops;
			}
		}

		private void StartCrash()
		{
			Car1.Controller.SetStrategy(CarStrategyId.Crash);
			Car2.Controller.SetStrategy(CarStrategyId.Crash);
		}

		void Update()
		{
			LookForButtonPress();
		}

		private void LookForButtonPress()
		{
			// Keypress to reset
			if (Input.GetKeyDown(KeyCode.Space))
			{
				ResetOnNextUpdate = true;
			}
		}

		void FixedUpdate()
		{
			if (!SetupSceneFinished) { return; }
			// Starts the crash once, on the first physics step after setup.
			if (StartOnNextFrame) { StartOnNextFrame = false; StartCrash(); }

			// On a reset the cars are not updated during that step; the crash restarts instead.
			if (CheckResetConditions())
			{
				ResetScene();
				StartCrash();
			}
			else if (Car1 != null)
			{
				Car1.Update();
				Car2.Update();
			}
		}

		private bool CheckResetConditions()
		{
			// A manual reset takes precedence, so the loop timer is not decremented on that step.
			if (ResetOnNextUpdate) { return true; }

			if (AutomaticallyLoopScene)
			{
				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
				TimeUntilNextLoop -= Time.deltaTime;
				if (TimeUntilNextLoop <= 0)
				{
					return true;
				}
			}
			return false;
		}

		private void SetupCar(Car car, int role)
		{
			// role is compared with WinningCar, so 0 means Car1 and 1 means Car2.
			var isWinner = WinningCar == role;

			car.Model.IsWinner = isWinner;
			car.Model.SpeedBase = CarStartSpeed;
			AlignCarWithTargetTransform(car.Model, car.View, StartPositionCar1);

			TestForCarValuesAndApply(car);
		}

		private void TestForCarValuesAndApply(Car car)
		{
			// A null result means there are no overrides for this CarId, and the parts keep their
			// current values.
			var carValues = CarValueHandler.LoadData(car.Model.Config.CarId);

			if (carValues != null)
			{
				ApplyDataToAllCarParts(car, carValues);
			}
		}

		private static void ApplyDataToAllCarParts(Car car, CarConfigOverrideValues carValues)
		{
			// Every part is compared by exact GameObject name against every entry; if several
			// entries share a name, each is applied in turn and the last one wins.
			foreach (var carPart in car.View.CarParts)
			{
				foreach (var carPartData in carValues.CarPartDataList.Values)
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

			// Every matched part needs a Rigidbody, since its mass and angular drag are set
			// directly.
			var attachedRigidBody = carPart.GetComponent<Rigidbody>();

			attachedRigidBody.mass = carPartData.RigidBodyMass;

			attachedRigidBody.angularDrag = carPartData.RigidBodyAngularDrag;
		}

		private void AlignCarWithTargetTransform(ICarModel_Writeable carModel, CarView carView, Transform targetTransform)
		{
			carView.transform.position = targetTransform.position;
			carView.transform.rotation = targetTransform.rotation;

			carModel.Position = targetTransform.position;
			carModel.CarTransform.rotation = targetTransform.rotation;
			// The direction is taken from the view after it has been rotated, so model and view
			// face the same way.
			carModel.Direction = carView.transform.forward;
		}
	}
}
