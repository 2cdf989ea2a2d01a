/*
 * Connects one car's model (ICarModel) to its Unity visuals and sounds: wheel spin, glow lights,
 * cameras, particle effects, countdown and engine audio, and the per-mode view strategy. Setup
 * must run first, because almost every other member reads Model or the sound lists it creates.
 * After that, an outside caller drives UpdateView once per frame. It spins the wheels, ticks the
 * active strategy and, while the race strategy is active, retunes the engine loops. When the model
 * raised a strategy change it swaps the strategy, and last it reapplies the light brightness.
 * Gear-shift messages (player only) add one engine loop per gear, and UpdateEngineSounds later
 * looks that loop up by gear number.
 */
namespace Crashers
{

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Foundation;
    using Happy;
    using Happy.Extensions;
    using Happy.Feedback_;
    using Happy.Messages;
    using Happy.Utils;
    using UnityEngine;
    using Zenject;
    using Random = UnityEngine.Random;


    /// <summary>
    /// Built on ResetableTransform, so ResetCarView can call ResetElement and Setup can call
    /// StoreOriginalTransformValues. Collision and trigger callbacks go first to the active
    /// strategy; when no strategy is set yet, they have no strategy effect.
    /// </summary>
    public class CarView : ResetableTransform
    {

        /// <summary>
        /// Name looked for on the collided object and on its ancestors; a match counts as touching
        /// the ground for the one-time impact in OnCollisionEnter.
        /// </summary>
        private readonly string TRACK_NAME = "TestTrack";

        /// <summary>
        /// Third countdown loop. PlayCountDownEngine starts it only on the first call and does not
        /// replay it on later calls.
        /// </summary>
        private const AudioItems COUNTDOWN_TYRESKID_SQUEAL_ITEMNAME = AudioItems.Tyre_Skid_Squeal_Loop;

        private const string DRIVE_GEARSWITCH_LATCH_ITEMNAME = "GearSwitch_Latch";

        private const string GRAVEL_SOUND_AFTER_GEAR_SHIFT_ITEMNAME = "Gravel_Hit";

        private const string WIN_ENGINE_IDLE = "Maserati_Engine_Idle";

        private const string LOG_TAG = "CarView";

        /// <summary>
        /// Base of the race engine volume. The rpm term adds 0 to 0.2 on top of it, so for rpm in
        /// 0..1 the engine volume stays in 0.5..0.7 before EngineSoundVolumeModifier.
        /// </summary>
        private const float BASE_ENGINE_VOLUME = 0.5f;

        /// <summary>
        /// Upper limit for the gear taken from a GearShiftMessageChangedGear. A higher gear is
        /// treated as 5, so the newest engine loop can come from DriveEngineSounds[5] at most.
        /// </summary>
        private const int GearMax = 5;

        /// <summary>
        /// Loaded from Resources on every Setup and handed to the main camera's CameraShaker on the
        /// first track impact.
        /// </summary>
        private CameraShakeSettings CarHitShake;

        /// <summary>
        /// SteamMinRPM and SteamMaxRPM are the bounds that the model's wheel overdrive multiplier
        /// (0..1) is remapped onto. The result is extra revolutions added only to powered wheels.
        /// </summary>
        public float SteamMinRPM = 0f;

        public float SteamMaxRPM = 250f;

        public CarMainBody MainBody;

        public CarFrontCollider CarFrontCollider;

        public Transform CrashPoint;

        public Transform CenterOfMass;

        public Vector3 FullDeformationHitBoxSize = Vector3.one;

        public Vector3 FullDeformationHitBoxPosition = Vector3.one;

        public HitBox DeformationHitBox;

        public int DeformationPrecision;

        public float MetalResistance = 1000f;

        public float MaxForceFallOff = 2f;

        public KickController KickController;

        public List<CarPart> CarParts;

        public List<CarWheel> CarWheels;

        public Transform CenterOfMassViz;

        public Animator CarPornAnimator;

        public Camera CarPornCamera;

        public Transform CarPivot;

        public Transform FrontPivot;

        public Transform BackPivot;

        public Transform BodyPivot;

        public List<MeshRenderer> GlowLightsMeshRendererFront;

        public List<MeshRenderer> GlowLightsStreetMeshRendererFront;

        public List<MeshRenderer> GlowLightsMeshRendererBack;

        public List<MeshRenderer> GlowLightsStreetMeshRendererBack;

        public Collider OtherCollider;

        public Color GlowLightsFrontOriginalColor;

        public Color GlowLightsBackOriginalColor;

        public GameObject ShadowPlane;

        public Transform CarAnimationMoveGroup;

        /// <summary>
        /// The -1 is outside the 0..1 range of the intensities, so the first
        /// UpdateGlowLightBrightness always writes the colours. After that, colours are written
        /// only when a value changes.
        /// </summary>
        private float CurrentGlowLightIntensityFront = -1f;

        [Range(0f, 1f)]
        public float GlowLightIntensityFront;

        private float CurrentGlowLightIntensityBack = -1f;

        [Range(0f, 1f)]
        public float GlowLightIntensityBack;

        [Range(0f, 1f)]
        public float GlowLightStreetConeRelativeIntensityFront;

        /// <summary>
        /// Recomputed every frame as relative cone intensity times the matching main intensity.
        /// Example: main 0.8 and relative 0.5 give 0.4.
        /// </summary>
        private float GlowLightStreetConeActualIntensityFront;

        private float CurrentGlowLightStreetConeActualIntensityFront = -1f;

        [Range(0f, 1f)]
        public float GlowLightStreetConeRelativeIntensityBack;

        private float GlowLightStreetConeActualIntensityBack;

        private float CurrentGlowLightStreetConeActualIntensityBack = -1f;

        public string AssetID;

        public List<SkinnedMeshRenderer> DeformableParts;

        public Vector3 CarSize;

        public Vector3 BoundsCenterDirection;

        public List<GameObject> ParticleSystenGroup;

        public List<GameObject> StaticSoundsGroup;

        public EffectLocationRig EffectLocationRig;

        public string BodyGroundImpactSoundItemName;

        public string CrashImpactSound;

        public string RaceDirtSurfaceSound;

        public string CountdownTyreSkidLoopSound;

        public string CountdownWheelspinLoopSound;

        public List<string> DriveEngineSounds;

        public List<string> GearShiftSounds;

        public CarPresentationViewCamera.CameraType CarPresentationCameraType = CarPresentationViewCamera.CameraType.middle;

        /// <summary>
        /// Assigned in Setup. Before that, Speed returns 0, but most other members would
        /// dereference null.
        /// </summary>
        private ICarModel Model;

        /// <summary>
        /// Set by the model's strategy-changed event and cleared in UpdateView. The switch
        /// therefore happens at a fixed point in the frame, not inside the event.
        /// </summary>
        private bool DoChangeActiveStrategy;

        private float CountDownEnginePitch;

        private AudioObject CountDownEngineSound;

        private AudioObject CountDownTyreSkidSound;

        private AudioObject CountDownTyreSkidSqualSound;

        private AudioObject WinEngineIdleSnd;

        /// <summary>
        /// Grows by one entry per started engine loop and is indexed by Model.EngineGear.
        /// StartDriveEngineSound puts gear 0 at index 0, and each shift appends the next gear's
        /// loop. Entries line up with gears only while shifts move one gear at a time from gear 0.
        /// </summary>
        private List<AudioObject> DriveEngineSoundObjects;

        /// <summary>
        /// One entry per gear shift. UpdateEngineSounds reads entry EngineGear - 1, which is the
        /// sound of the shift into the current gear.
        /// </summary>
        private List<AudioObject> DriveGearShiftSoundObjects;

        private AudioObject DriveGearSwitchLatchSound;

        private AudioObject DriveDirtSurfaceLoopSound;

        /// <summary>
        /// Created on the first gear shift without a parent transform, then only replayed on later
        /// shifts.
        /// </summary>
        private AudioObject GravelAferGearShiftSound;

        /// <summary>
        /// EnginePitchMin and EnginePitchMax are both set by SetupEngineSound: 0.82 and 1.18 from
        /// Setup. Race and countdown sounds use them as the pitch range for rpm 0..1.
        /// </summary>
        private float EnginePitchMin = 0;

        private float EnginePitchMax = 0;

        /// <summary>
        /// Setup replaces any inspector curve with a straight line from (0,0) to (1,1).
        /// </summary>
        public AnimationCurve EnginePitchMapping;

        /// <summary>
        /// AlreadyHitTheGround and CarHasBeenKicked gate the ground impact: it needs the kicked
        /// flag, which is set 0.5 s after MarkCarAsKickedAfterSomeTime, and it fires only while
        /// this flag is still false.
        /// </summary>
        public bool AlreadyHitTheGround;

        public bool CarHasBeenKicked;

        public AudioObject FireLoop;

        /// <summary>
        /// PassedTime counts unscaled seconds while PlayFireLoop is true; once it reaches Offset (4
        /// s), the fire loop is started.
        /// </summary>
        private float PassedTime;

        private bool PlayFireLoop;

        private float Offset = 4f;

        /// <summary>
        /// Captured in Setup before anything can change the camera, and written back to
        /// CarPornCamera by ResetCarView.
        /// </summary>
        private float OriginalFieldOfView;

        [Inject]
        private CarViewStrategyFactory StrategyFactory;

        [Inject]
        private ITimeProvider TimeProvider;

        [Inject]
        private ICameraManager CameraManager;

        [Inject]
        private IAudioController AudioController;

        [Inject]
        private IHappyMessengerHub MessageHub;

        /// <summary>
        /// A non-null token means the player car is already subscribed. Setup checks it so that
        /// running again adds no second handler, and OnDestroy clears it after unsubscribing.
        /// </summary>
        private HappyMessageSubscriptionToken MessageUpdateGearSubscriptionToken;

        private FinishableAction CarPornFinishableAction;

        /// <summary>
        /// Stays null until the first ChangeActiveStrategy. Until then, UpdateView skips wheel spin
        /// and the strategy update, and engine sounds are not retuned.
        /// </summary>
        public ICarViewStrategy ActiveStrategy
        {
            get;
            private set;
        }

        /// <summary>
        /// Exposes the serialized _bounds field, so a value set in the inspector is what callers
        /// read.
        /// </summary>
        public Bounds Bounds
        {
            get
            {
                return _bounds;
            }
            set
            {
                _bounds = value;
            }
        }

        public CarAnimationController AnimationController
        {
            get;
            private set;
        }

        public CarAnimationHandler AnimationHandler
        {
            get;
            private set;
        }

        /// <summary>
        /// Falls back to 0 when no model has been set up yet.
        /// </summary>
        public float Speed
        {
            get
            {
                return Model != null ? Model.SpeedTotal : 0f;
            }
        }

        /// <summary>
        /// Scales only the current gear's engine loop volume. Both Setup and ResetCarView put it
        /// back to 1.
        /// </summary>
        public float EngineSoundVolumeModifier
        {
            get;
            set;
        }

        [SerializeField]
        private Bounds _bounds;

        public List<GameObject> GlasObjects;

        /// <summary>
        /// Order matters here. DisconnectEvents runs while Model still holds any previous model, so
        /// its handler is removed. The camera field of view and transform are stored before
        /// anything can change them. The new model must be assigned before the animation
        /// controller, events, sounds and camera read its role.
        /// </summary>
        public void Setup(ICarModel model, UserAccount userAccount)
        {
            CarHitShake = Resources.Load<CameraShakeSettings>("CameraShakeSettings/CarHitGround");
            CrashPoint.SetParent(gameObject.transform);

            // At this point Model is still the previous model (or null on first use), which is
            // what must be unhooked.
            DisconnectEvents();
            OriginalFieldOfView = CarPornCamera.fieldOfView;
            StoreOriginalTransformValues();

            Model = model;

            AnimationController = new CarAnimationController(this, Model.Role, CameraManager);

            ConnectEvents();

            // Engine sound setup
            ResetEngineSound();
            // With this range, rpm 0 plays at pitch 0.82, rpm 0.5 at 1.0, and rpm 1 at 1.18.
            SetupEngineSound(0.82f, 1.18f);
            SetupCarParts();
            SetupCamera();
            SetupEffectCarBurnt();
            // Runs after the other setup steps because it rebuilds StaticSoundsGroup from
            // ParticleSystenGroup. Any list assigned in the inspector is replaced.
            SetupSoundEffectsList();


            // Animation
            CarAnimationMoveGroup = CarPornAnimator.transform.FindChild("GRP_Car").transform;
            // Events
            if (MessageUpdateGearSubscriptionToken == null && Model.Role == CarProvider.CarRole.Player) //so the ai doesn't crash
            {
                MessageUpdateGearSubscriptionToken = MessageHub.Subscribe<GearShiftMessageChangedGear>(UpdateEngineSoundAfterGearShift);
            }

            if ((Model.Role == CarProvider.CarRole.Player)) // only check on player
            {
                // Only the player car gets an AnimationHandler. For every other role it stays
                // null, which is why ResetCarView checks it.
                AnimationHandler = GetComponent<CarAnimationHandler>();
                AnimationHandler.Initialize(userAccount, Model, this);
            }

            EngineSoundVolumeModifier = 1f;
        }

        private void ResetEngineSound()
        {
            StopDriveEngineSound();
        }

        /// <summary>
        /// Keeps every ParticleSystenGroup entry whose name contains "snd". Contains is
        /// case-sensitive, so "SND" does not qualify.
        /// </summary>
        private void SetupSoundEffectsList()
        {
            StaticSoundsGroup = new List<GameObject>();
            foreach (GameObject obj  in ParticleSystenGroup)
            {
                if(obj.name.Contains("snd"))
                {
                    StaticSoundsGroup.Add(obj);
                }
            }
        }

        private void SetupCarParts()
        {
            foreach (CarPart carComponent in CarParts)
            {
                carComponent.Setup();
            }
        }

        /// <summary>
        /// Preview cars never register a camera. For other roles, CarPornCamera is registered
        /// unless its camera role is already mapped to this very camera. Examples: role unused →
        /// register; used by another camera → register; already this camera → skip.
        /// </summary>
        private void SetupCamera()
        {
            if (Model.Role != CarProvider.CarRole.PreviewPlayer)
            {
                CameraRole cameraRole = Car.CarRoleToCameraRole(Model.Role);
                bool cameraRoleUsed = CameraManager.CameraRoleUsed(cameraRole);

                bool doRegister = !cameraRoleUsed;
                if (cameraRoleUsed)
                {
                    doRegister |= CameraManager.GetCameraOfRole(cameraRole) != CarPornCamera;
                }
                if (doRegister)
                {
                    CameraManager.RegisterCamera(CarPornCamera, cameraRole);
                }
            }
        }

        /// <summary>
        /// Only the player loads power-up effects. The coroutine yields on each power-up's
        /// LoadEffects in turn, so loads run one after another, not in parallel.
        /// </summary>
        public void LoadEffects()
        {
            if (Model.Role == CarProvider.CarRole.Player)
            {
                Foundation.Task.StartCoroutineAsTask(LoadPowerupEffects(), string.Empty);
            }
        }

        IEnumerator LoadPowerupEffects()
        {
            // load the currently active power up models (e.g. Fire on wheels)
            foreach (IPowerupView powerup in Model.UnlockedPowerUpPerId.Values)
            {
                yield return powerup.LoadEffects(this);
            }
        }

        /// <summary>
        /// The effect object is not kept; only its Preheat call on this view matters here.
        /// </summary>
        private void SetupEffectCarBurnt()
        {
            Crashers.EffectCarBurnt carBurntEffect = new EffectCarBurnt();
            carBurntEffect.Preheat(this);
        }

        /// <summary>
        /// Removes the model handler, the camera registration and the gear-shift subscription, so
        /// nothing outside calls back into a destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            if (Model != null)
            {
                DisconnectEvents();
            }
            StopBoost();

            CameraManager.UnregisterCamera(CarPornCamera);

            if (MessageUpdateGearSubscriptionToken != null)
            {
                MessageHub.Unsubscribe<GearShiftMessageChangedGear>(MessageUpdateGearSubscriptionToken);
                MessageUpdateGearSubscriptionToken = null;
            }
        }

        /// <summary>
        /// Keeps the hue and saturation of origColor and replaces only the brightness with value.
        /// Renderer.materials gives the renderer its own material instances, so cars sharing a
        /// material asset keep their colours.
        /// </summary>
        private void SetColorValueOnLightsList(List<MeshRenderer> list, Color origColor, float value)
        {
            foreach (MeshRenderer renderer in list)
            {
                HSBColor c = HSBColor.FromColor(origColor);
                c.b = value;

                foreach (Material material in renderer.materials)
                {
                    material.color = c.ToColor();
                    renderer.sortingOrder = 500;//it is more than the maximum to put the lights in direct evidence.
                }
            }
        }
        /// <summary>
        /// Runs at the end of every UpdateView. Each of the four light lists is recoloured only
        /// when its target differs from the cached Current value, so unchanged lights cost no
        /// material writes.
        /// </summary>
        private void UpdateGlowLightBrightness()
        {
            //the total intensity of lights is really different between some beacons and lights.
            //some beacons are really brighter than front lights and back lights.
            //so a relative intensity is calculated and assigned to each cone object here. you would set each intensity of beacon in a range(0.0,1.0f).
            GlowLightStreetConeActualIntensityFront = GlowLightStreetConeRelativeIntensityFront * GlowLightIntensityFront;
            GlowLightStreetConeActualIntensityBack = GlowLightStreetConeRelativeIntensityBack * GlowLightIntensityBack;
            if (CurrentGlowLightIntensityFront != GlowLightIntensityFront)
            {
                SetColorValueOnLightsList(GlowLightsMeshRendererFront, GlowLightsFrontOriginalColor, GlowLightIntensityFront);

                CurrentGlowLightIntensityFront = GlowLightIntensityFront;
            }
            
            if (CurrentGlowLightStreetConeActualIntensityFront != GlowLightStreetConeActualIntensityFront)
            {
                SetColorValueOnLightsList(GlowLightsStreetMeshRendererFront, GlowLightsFrontOriginalColor, GlowLightStreetConeActualIntensityFront);
                CurrentGlowLightStreetConeActualIntensityFront = GlowLightStreetConeActualIntensityFront;
            }

            if (CurrentGlowLightIntensityBack != GlowLightIntensityBack)
            {
                SetColorValueOnLightsList(GlowLightsMeshRendererBack, GlowLightsBackOriginalColor, GlowLightIntensityBack);
                CurrentGlowLightIntensityBack = GlowLightIntensityBack;
            }

            if (CurrentGlowLightStreetConeActualIntensityBack != GlowLightStreetConeActualIntensityBack)
            {
                SetColorValueOnLightsList(GlowLightsStreetMeshRendererBack, GlowLightsBackOriginalColor, GlowLightStreetConeActualIntensityBack);
                CurrentGlowLightStreetConeActualIntensityBack = GlowLightStreetConeActualIntensityBack;
            }
        }

        /// <summary>
        /// Only toggles renderer.enabled; cached intensities and colours stay as they were.
        /// ResetLights can therefore switch them back on with the same look.
        /// </summary>
        public void DisableLights()
        {
            GlowLightsMeshRendererFront.ForEach(renderer => renderer.enabled = false);
            GlowLightsStreetMeshRendererFront.ForEach(renderer => renderer.enabled = false);
            GlowLightsMeshRendererBack.ForEach(renderer => renderer.enabled = false);
            GlowLightsStreetMeshRendererBack.ForEach(renderer => renderer.enabled = false);
        }
        
        /// <summary>
        /// Turns every light renderer back on, then reapplies brightness for any intensity changed
        /// since the last write.
        /// </summary>
        private void ResetLights()
        {
            GlowLightsMeshRendererBack.ForEach(renderer => renderer.enabled = true);
            GlowLightsStreetMeshRendererFront.ForEach(renderer => renderer.enabled = true);
            GlowLightsMeshRendererFront.ForEach(renderer => renderer.enabled = true);
            GlowLightsStreetMeshRendererBack.ForEach(renderer => renderer.enabled = true);
            UpdateGlowLightBrightness();
        }

        /// <summary>
        /// Puts the car back to its unbroken state: transform, effect rig, parts, blend-shape
        /// deformation, main body, particle effects, lights, shadow plane, glass, camera field of
        /// view, engine volume scale and, for the player, the car animation.
        /// </summary>
        public void ResetCarView()
        {
            ResetElement();

            EffectLocationRig.ResetEffects();

            ResetCarParts();
            ResetDeformableObjects();
            ResetMainBody();
            ResetParticleSystemGroup();
            ResetLights();
            ResetShadowPlane();
            ResetGlasObjects();

            CarPornCamera.fieldOfView = OriginalFieldOfView;

            EngineSoundVolumeModifier = 1f;
            if (AnimationHandler != null)
            {
                AnimationHandler.CarAnimation.ProperReset();
            }
        }

        private void ResetGlasObjects()
        {
            foreach (GameObject go in GlasObjects)
            {
                go.SetActive(true);
            }
        }

        private void ResetCarSounds()
        {
            DeactivateAllStaticSounds();
        }

        private void ResetShadowPlane()
        {
            if (ShadowPlane == null)
            {
                Feedback.Warning(LOG_TAG, "CarPlane of car '" + AssetID + "' not assigned.");
                return;
            }

            ShadowPlane.SetActive(true);
        }

        private void ResetMainBody()
        {
            MainBody.ResetElement();
        }

        private void ResetCarParts()
        {
            foreach (CarPart carPart in CarParts)
            {
                carPart.ResetElement();
            }
        }

        /// <summary>
        /// A fresh BlendShapeDeformation is built from this view on every reset; only its Reset
        /// call is used.
        /// </summary>
        private void ResetDeformableObjects()
        {
            BlendShapeDeformation deformation = new BlendShapeDeformation(this);
            deformation.Reset();
        }

        /// <summary>
        /// Removing the handler before adding it leaves exactly one subscription, even if
        /// ConnectEvents runs twice on the same model.
        /// </summary>
        private void ConnectEvents()
        {
            Model.OnStrategyIdChanged -= RequestChangeActiveStrategy;
            Model.OnStrategyIdChanged += RequestChangeActiveStrategy;
        }

        private void DisconnectEvents()
        {
            if (Model != null)
            {
                Model.OnStrategyIdChanged -= RequestChangeActiveStrategy;
            }
        }

        private void RequestChangeActiveStrategy()
        {
            DoChangeActiveStrategy = true;
        }

        /// <summary>
        /// Per-frame order: wheel spin and strategy update, then race engine audio, then any
        /// pending strategy switch, then lights. A strategy that was just switched in gets its
        /// first Update on the following call.
        /// </summary>
        public void UpdateView()
        {
            if (ActiveStrategy != null)
            {
                MoveCarWheels();

                ActiveStrategy.Update(TimeProvider.DeltaTime);
            }

            if (ActiveStrategy is CarViewRaceStrategy)
            {
                // Exceptions from the engine-sound update are logged here and not passed on, so a
                // gear beyond the started loops still lets the strategy switch and lights run this
                // frame.
                try
                {
                    UpdateEngineSounds();
                }
                catch (Exception e)
                {
                    Debug.LogError("CarView UpdateView UpdateEngineSounds | " + Model.Config.CarId + " | Exception: " + e.Message);
                }   
            }

            // change active strategy
            if (DoChangeActiveStrategy)
            {
                // When leaving the race strategy, the current engine loop and the dirt loop fade
                // out over 0.5 s before the switch.
                if (ActiveStrategy is CarViewRaceStrategy)
                {
                    StopDriveEngineSound();
                }
                DoChangeActiveStrategy = false;
                ChangeActiveStrategy();
            }
            UpdateGlowLightBrightness();

        }

        /// <summary>
        /// Reacts only to the collider stored in OtherCollider, which is assigned outside this
        /// class. When it leaves, chassis-to-chassis collision is switched back on and the
        /// reference is cleared, so later exits do nothing.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {

            if (OtherCollider != null && other == OtherCollider)
            {
                MainBody.SwitchOnChassisToChassisCollision();
                OtherCollider = null;
            }

        }

        // wheels being not physics drive, can just use this hack.
        private void MoveCarWheels()
        {
            foreach (var wheel in CarWheels)
            {
                if (!wheel.IsBroken && Model.WheelsEnabled)
                {
                    float overDriveRotation = Model.CurrentWheelOverdriveMultiplicator.Remap(0f, 1f, SteamMinRPM, SteamMaxRPM);

                    float rotationSpeed = Model.SpeedTotal / (2 * Mathf.PI * wheel.WheelRadius);

                    if (wheel.IsPowered)
                    {
                        rotationSpeed += overDriveRotation;
                    }

                    // Wheels flagged scrolling_tex get the rate as a texture scroll speed instead
                    // of being turned.
                    if (wheel.scrolling_tex) //change texture
                    {
                        //hack to fix wheel motion until they are actually rotating
                        wheel.scrollingYRate = rotationSpeed;
                    }
                    else    //rotate wheel
                    {
                        // Turns the wheel about its own right axis by revolutions × 360 degrees,
                        // scaled by the frame's DeltaTime.
                        wheel.transform.RotateAround(wheel.transform.position, wheel.transform.right, TimeProvider.DeltaTime * rotationSpeed * 360);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the local rotation of each intact wheel's parent back to identity while wheels are
        /// enabled. This undoes rotation left on that parent.
        /// </summary>
        public void FixWheelRotationBrokenByAnimations()
        {
            foreach (var wheel in CarWheels)
            {
                if (!wheel.IsBroken && Model.WheelsEnabled)
                {
                    wheel.gameObject.transform.parent.localRotation = Quaternion.identity;
                }
            }
        }

        /// <summary>
        /// Applies the same force at the same world position to every part's rigidbody, so all
        /// parts are pushed from one kick point.
        /// </summary>
        public void AddForceToAllCarPartsAtPoint(Vector3 force, Transform kickRigPoint)
        {
            foreach (CarPart part in CarParts)
            {
                part.ControlledRigidBody.AddForceAtPosition(force, kickRigPoint.position);
            }
        }

        /// <summary>
        /// Deactivates the old strategy before the factory builds the new one for
        /// Model.ActiveStrategyId. Only one strategy is active at a time.
        /// </summary>
        private void ChangeActiveStrategy()
        {
            Feedback.Log(LOG_TAG, "Switching car view strategy to " + Model.ActiveStrategyId.ToString());

            if (ActiveStrategy != null)
            {
                ActiveStrategy.Deactivate();
            }

            ActiveStrategy = StrategyFactory.Create(Model.ActiveStrategyId, Model, this);
            ActiveStrategy.Activate();
        }

        public void MarkCarAsKickedAfterSomeTime()
        {
            Foundation.TaskManager.StartRoutine(PassTimeAndMarkAsKicked(), string.Empty);
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so slow motion lengthens the 0.5 s before the car
        /// counts as kicked.
        /// </summary>
        IEnumerator PassTimeAndMarkAsKicked()
        {
            yield return new WaitForSeconds(0.5f);
            CarHasBeenKicked = true;
        }

        // Actual physics collisions
        public void OnCollisionEnter(Collision collision)
        {
            if (ActiveStrategy != null)
            {
                ActiveStrategy.OnCollisionEnter(collision);
            }

            if (TestIfAParentIsTheTrack(collision.collider.gameObject, TRACK_NAME) && AlreadyHitTheGround == false && CarHasBeenKicked)
            {
                AlreadyHitTheGround = true;
                Feedback.Log(LOG_TAG, Model.Role + " hit the ground!");
                // The shake is skipped when the main camera has no CameraShaker, but the impact
                // sound still plays.
                CameraShaker cameraShaker = Camera.main.GetComponent<CameraShaker>();
                if (cameraShaker != null)
                {
                    cameraShaker.SetShake(CarHitShake);
                }

                AudioController.Play(BodyGroundImpactSoundItemName, transform, 1f, 0, 0);
            }
        }

        /// <summary>
        /// Walks up the parent chain until it reaches a root. Returns true when the object or any
        /// ancestor has exactly that name (case-sensitive). Example: "Rock" under "Props" under
        /// "TestTrack" gives true.
        /// </summary>
        private bool TestIfAParentIsTheTrack(GameObject gameObject, string name)
        {
            if (gameObject.transform.parent == null)
            {
                return gameObject.name.Equals(name);
            }
            else
            {
                return gameObject.name.Equals(name) || TestIfAParentIsTheTrack(gameObject.transform.parent.gameObject,name);
         
            }
            
        }

        // Usually for triggers or armored behaviour
        public void OnTriggerEnter(Collider collider)
        {

            if (ActiveStrategy != null)
            {
                ActiveStrategy.OnTriggerEnter(collider);
            }
        }

        public void StartBoost()
        {
        }

        public void StopBoost()
        {
        }

        /// <summary>
        /// Deactivates the objects collected from ParticleSystenGroup by SetupSoundEffectsList; the
        /// list is empty if Setup has not run.
        /// </summary>
        public void DeactivateAllStaticSounds()
        {
            foreach (GameObject soundObj in StaticSoundsGroup)
            {
                soundObj.gameObject.SetActive(false);
            }
        }

        // ENGINE SOUNDS
        private void SetupEngineSound(float pitchMin, float pitchMax)
        {
            EnginePitchMapping = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            EnginePitchMin = pitchMin;
            EnginePitchMax = pitchMax;
            DriveEngineSoundObjects = new List<AudioObject>();
            DriveGearShiftSoundObjects = new List<AudioObject>();
        }

        /// <summary>
        /// Puts the gear 0 loop at index 0, which UpdateEngineSounds matches to EngineGear 0. It
        /// also starts the dirt loop that the volume code later adjusts. DriveEngineSounds must
        /// have at least one entry.
        /// </summary>
        public void StartDriveEngineSound()
        {
            DriveEngineSoundObjects.Add(AudioController.Play(DriveEngineSounds[0], transform, 1, 0, 0));
            DriveDirtSurfaceLoopSound = AudioController.Play(RaceDirtSurfaceSound, transform, 1, 0, 0);
        }

        /// <summary>
        /// Fades only the newest engine loop; earlier gears' loops were stopped when their gear was
        /// left.
        /// </summary>
        public void StopDriveEngineSound()
        {
            if (DriveEngineSoundObjects != null && DriveEngineSoundObjects.Count > 0)
            {
                DriveEngineSoundObjects[DriveEngineSoundObjects.Count - 1].Stop(0.5f);
                DriveDirtSurfaceLoopSound.Stop(0.5f);
            }
        }

        /// <summary>
        /// Example for a shift to gear 2: the loop at index 1 stops, DriveEngineSounds[2] starts
        /// and is appended, and GearShiftSounds[1] plays and is appended. Volume and pitch come
        /// from the rpm at the moment of the shift. Indices that fall outside a list are skipped.
        /// </summary>
        public void UpdateEngineSoundAfterGearShift(GearShiftMessageChangedGear message)
        {

            int carGear = message.CarGear;
            if (carGear > GearMax)
            {
                carGear = GearMax;
            }
            float rpm = Model.EngineRPM;
            float volume = BASE_ENGINE_VOLUME + rpm.Remap(0, 1, 0, 0.2f);
            float pitch = rpm.Remap(0, 1, EnginePitchMin, EnginePitchMax);
            // Stop old engine sound

            int i = carGear - 1;
            if (i >= 0 && i < DriveEngineSoundObjects.Count)
            {
                AudioObject engineSound = DriveEngineSoundObjects[i];
                engineSound.Stop(0);
            }
            
            // Play new engine sound
            i = carGear;
            if (i >= 0 && i < DriveEngineSounds.Count)
            {
                AudioObject newEngineSound = AudioController.Play(DriveEngineSounds[i], transform, volume, 0, 0);
                newEngineSound.SetPitch(pitch);
                DriveEngineSoundObjects.Add(newEngineSound);
            }
            
            // Play new gear shift sound
            i = carGear - 1;
            if (i >= 0 && i < GearShiftSounds.Count)
            {
                AudioObject newGearShiftSound = AudioController.Play(GearShiftSounds[i], transform, 1, 0, 0);
                newGearShiftSound.SetPitch(pitch);
                DriveGearShiftSoundObjects.Add(newGearShiftSound);
            }
            

            // because every time this is called the gear has been changed,
            //the gravel hit sound can be played unreservedly here. Since the rpm of each gear has no difference, it is used directly here.
            if (GravelAferGearShiftSound != null)
            {
                GravelAferGearShiftSound.Play();
            }
            else
            {
                GravelAferGearShiftSound = AudioController.Play(
                GRAVEL_SOUND_AFTER_GEAR_SHIFT_ITEMNAME, null, 1, Random.Range(0.8f, 1.2f), 0);
            }
            

            if (DriveGearSwitchLatchSound != null)
            {
                DriveGearSwitchLatchSound.Play();
            }
            else
            {
                DriveGearSwitchLatchSound = AudioController.Play(
               DRIVE_GEARSWITCH_LATCH_ITEMNAME, transform, 1, 0, 0);
            }

        }

        /// <summary>
        /// When time is slowed below half speed, the loops are muted, not stopped, so normal speed
        /// brings them back. Example at rpm 0.5: volume 0.6 × modifier, pitch 1.0, dirt loop 0.4.
        /// </summary>
        public void UpdateEngineSounds()
        {
            if (Time.timeScale < 0.5f)
            {
                StopEngineNoise();
                return;
            }

            if (DriveEngineSoundObjects.Count == 0)
            {
                return;
            }

            float rpm = Model.EngineRPM;
            float volume = BASE_ENGINE_VOLUME + rpm.Remap(0, 1, 0, 0.2f);
            float pitch = rpm.Remap(0, 1, EnginePitchMin, EnginePitchMax);
            
            // Set current engine sound
            if (Model.EngineGear >= DriveEngineSoundObjects.Count)
            {
                throw new IndexOutOfRangeException(string.Format("Drive Engine Sound doesn't have sound at position {0}, max id is {1}!", Model.EngineGear, DriveEngineSoundObjects.Count - 1));
            }
            DriveEngineSoundObjects[Model.EngineGear].SetPitch(pitch);
            DriveEngineSoundObjects[Model.EngineGear].SetVolume(volume * EngineSoundVolumeModifier);
            DriveDirtSurfaceLoopSound.SetVolume(volume - 0.2f);
            // While the shift sound for the current gear is still playing, it follows the engine's
            // pitch and volume.
            if (Model.EngineGear > 0)
            {
                AudioObject prevGearSnd = DriveGearShiftSoundObjects[Model.EngineGear - 1];
                if (prevGearSnd != null && prevGearSnd.IsPlaying())
                {
                    DriveGearShiftSoundObjects[Model.EngineGear - 1].SetPitch(pitch);
                    DriveGearShiftSoundObjects[Model.EngineGear - 1].SetVolume(volume);
                }
            }
        }

        /// <summary>
        /// Sets the volumes to 0 but keeps the objects playing; UpdateEngineSounds raises them
        /// again once timeScale is 0.5 or more.
        /// </summary>
        private void StopEngineNoise()
        {
            if (DriveEngineSoundObjects.Count == 0)
            {
                return;
            }

            DriveEngineSoundObjects[Model.EngineGear].SetVolume(0);
            DriveDirtSurfaceLoopSound.SetVolume(0);
        }

        /// <summary>
        /// Each launch timing has its own start sound. An unknown value logs an error and plays
        /// nothing.
        /// </summary>
        public void PlayCountDownFinishSound(SteamLauncherTiming timing)
        {
            switch (timing)
            {
                case SteamLauncherTiming.Good:
                    AudioController.Play("Start_Good", transform, 1F, 0f, 0f);
                    break;
                case SteamLauncherTiming.Perfect:
                    AudioController.Play("Start_Perfect", transform, 1F, 0f, 0f);
                    break;
                case SteamLauncherTiming.Missed:
                    AudioController.Play("Start_Fail", transform, 1F, 0f, 0f);
                    break;
                default:
                    Feedback.Error(LOG_TAG, "Unhandled SteamLauncherTiming: " + timing.ToString());
                    break;
            }
        }

        /// <summary>
        /// Armour power-ups start their sounds on every call. The first call creates the three
        /// countdown loops. Later calls replay only the wheelspin and skid loops; the squeal loop
        /// is not replayed.
        /// </summary>
        public void PlayCountDownEngine()
        {
            foreach (IPowerupView powerup in Model.UnlockedPowerUpPerId.Values)
            {
                if (powerup.ArmourPoweruP)
                {
                    powerup.StartSoundEffects(this);
                }
            }

            if (CountDownEngineSound == null)
            {
                CountDownEngineSound = AudioController.Play(CountdownWheelspinLoopSound, transform, 1.0f, 0f, 0.5f);
                CountDownTyreSkidSound = AudioController.Play(CountdownTyreSkidLoopSound, transform, 1.0f, 0f, 0.5f);
                CountDownTyreSkidSqualSound = AudioController.Play(COUNTDOWN_TYRESKID_SQUEAL_ITEMNAME, transform, 1.0f, 0f, 0.5f);
            }
            else
            {
                CountDownEngineSound.Play();
                CountDownTyreSkidSound.Play();
            }
        }

        public void StopCountDownEngine()
        {
            if (CountDownEngineSound != null)
            {
                CountDownEngineSound.Stop();
                CountDownTyreSkidSound.Stop();
                CountDownTyreSkidSqualSound.Stop();
            }
        }

        /// <summary>
        /// The skid fades as rpm rises, and the squeal rises at twice the skid's rate. At rpm 0:
        /// engine 0.5, skid 0.4, squeal 0. At rpm 0.5: engine 0.6, skid 0.2, squeal 0.4. At rpm 1:
        /// engine 0.7, skid 0, squeal 0.8.
        /// </summary>
        public void AdjustCountDownEngineSounds(float engineRPM)
        {
            float pitch = engineRPM.Remap(0, 1, EnginePitchMin, EnginePitchMax);

            float volumeMax = 0.5f;
            float volume = volumeMax + engineRPM.Remap(0, 1, 0, 0.2f);
            if (CountDownEngineSound != null)
            {
                CountDownEngineSound.SetPitch(pitch);
                CountDownEngineSound.SetVolume(volume);
            }

            float volumeMaxTyreSkid = 0.4f;
            float volumeTyreSkid = volumeMaxTyreSkid - engineRPM.Remap(0, 1, 0, volumeMaxTyreSkid);
            if (CountDownTyreSkidSound != null)
            {
                CountDownTyreSkidSound.SetPitch(pitch);
                CountDownTyreSkidSound.SetVolume(volumeTyreSkid);
            }

            float volumeMaxTyreSkidSqual = 0.4f;
            //these volume comes from the counting down one.
            float volumeTyreSkidSqual = volumeMaxTyreSkidSqual - volumeTyreSkid + engineRPM.Remap(0, 1, 0, volumeMaxTyreSkidSqual);
            if (CountDownTyreSkidSqualSound != null)
            {
                CountDownTyreSkidSqualSound.SetPitch(pitch);
                CountDownTyreSkidSqualSound.SetVolume(volumeTyreSkidSqual);
            }
        }

        /// <summary>
        /// Starts the loop only while no FireLoop object is held. StopFireLoopSound stops the sound
        /// but keeps the reference.
        /// </summary>
        public void StartFireLoopSound()
        {
            if (FireLoop == null)
            {
                FireLoop = AudioController.Play("Fire_Loop", transform, 1, 2f, 0);
            }
        }

        public void StopFireLoopSound()
        {
            FireLoop.Stop();
        }

        /// <summary>
        /// Unscaled time is used, so slow motion does not delay the loop. After Offset, every call
        /// reaches StartFireLoopSound, which does nothing while FireLoop is held.
        /// </summary>
        private void TestIfFireLoopSoundShouldBePlayed()
        {
            if (PlayFireLoop)
            {
                PassedTime += Time.unscaledDeltaTime;
                if (PassedTime >= Offset)
                {
                    StartFireLoopSound();
                }
            }
        }

        /// <summary>
        /// The idle loop is created only once per view; later calls do nothing while the reference
        /// exists.
        /// </summary>
        public void PlayWinEngineIdle()
        {
            if (WinEngineIdleSnd == null)
            {
                WinEngineIdleSnd = AudioController.Play(WIN_ENGINE_IDLE, transform, 1.0f, 0f, 0f);
            }
        }

        public void StopEngineIdle()
        {
            WinEngineIdleSnd.Stop(0.2f);
        }

        /// <summary>
        /// The tag is lower-cased, and the case-sensitive Contains then matches only names that
        /// hold that lower-case form. The first match in list order is returned; otherwise a
        /// warning is logged and null returned.
        /// </summary>
        public GameObject GetParticleEffectContainingTag(string tag)
        {
            string loweredTag = tag.ToLower();

            foreach (GameObject psObj in ParticleSystenGroup)
            {
                if (psObj.name.Contains(loweredTag))
                {
                    return psObj;
                }
            }
            Feedback.Warning(LOG_TAG, "Could not find ParticleEffect named \"" + tag + "\" on " + AssetID + "!");
            return null;
        }

        /// <summary>
        /// Needs an exact match between the object name and the lower-cased argument, so only
        /// all-lower-case object names can be found.
        /// </summary>
        public GameObject GetParticleEffect(string name)
        {
            string loweredName = name.ToLower();

            foreach (GameObject psObj in ParticleSystenGroup)
            {
                if (psObj.name == loweredName)
                {
                    return psObj;
                }

            }
            Feedback.Warning(LOG_TAG, "Could not find ParticleEffect named \"" + name + "\" on " + AssetID + "!");
            return null;
        }

        /// <summary>
        /// Resetting before activating means an effect that is already showing is cleared and
        /// restarted, not left running mid-way.
        /// </summary>
        public void PlayParticleEffect(string psNameGiven)
        {
            GameObject go = GetParticleEffect(psNameGiven);
            if (go)
            {
                ResetParticleSystem(go);
                go.SetActive(true);
            }
        }

        private void ResetParticleSystemGroup()
        {
            foreach (GameObject psObj in ParticleSystenGroup)
            {
                ResetParticleSystem(psObj);
            }
        }

        /// <summary>
        /// Objects that are already inactive are skipped. Active ones have their particles cleared,
        /// their emission stopped (children included) and are then deactivated.
        /// </summary>
        private void ResetParticleSystem(GameObject psObj)
        {
            if (!psObj.activeSelf)
            {
                return;
            }

            var particleSystems = psObj.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in particleSystems)
            {
                ps.Clear();
                ps.Stop(true);
            }
            psObj.SetActive(false);
        }

        /// <summary>
        /// Enemy cars ignore crash-point requests. For all other requests, an
        /// ObjectDisposedException from the rig is logged as a warning and not passed on.
        /// </summary>
        public void SetEffectActivationAtLocation(string effectName, bool effectActivation, EffectLocationRig.EffectLocation location)
        {
            if (location == EffectLocationRig.EffectLocation.CrashPoint && Model.Role == CarProvider.CarRole.Enemy)
            {
                //we dont want to play the crash point for the AI. We don't want to play VFX and attract attention from the player.
                return;
            }
            else
            {
                try
                {
                    EffectLocationRig.SetEffectAtLocationActivation(effectName, effectActivation, location);
                }
                catch (ObjectDisposedException)
                {
                    Debug.LogWarning("The effect you are trying to play is already been released!");
                }
            }   
        }
    }
}
