/*
 * Preview tool for interactable spawning. RecalculateSpawnList measures the track between the
 * start and crash markers and has InteractableSpawner build a layout using the player car's timing
 * and one Turbo per power-up slot. It then places a marker and a timing bar for each interactable
 * as children of this object. PlaceGearShiftViz builds a separate TrackModel and
 * ActionMomentHandler to draw gear-shift debug nodes. While active, Update slides everything along
 * -z at the car's max speed, loops after one track length, and turns arrow keys into car-control
 * messages. CleanObjects destroys the markers and disposes the handler.
 */
using System;
using System.Collections.Generic;
using Crashers.PowerUps;
using System.Linq;
using UnityEngine;
using Zenject;
using Happy.Utils;
using Happy.Messages;

namespace Crashers
{
    public class InteractableSpawnDataSetupControl : MonoBehaviour
    {
        [Inject] private CarProvider CarProvider;
        [Inject] private IHappyMessengerHub MessageHub;
        [Inject] InteractableModel.Factory InteractableModelFactory;


        /// <summary>
        /// RecalculateSpawnList overwrites its TrackLength from the scene markers.
        /// </summary>
        public InteractableSpawnData SpawnData;
        public GameObject TrackStartPoint;
        public GameObject TrackCrashPoint;
        public GameObject PedVizTemplate;
        public GameObject TimingVizTemplate;
        public GameObject PowerupVizTemplate;
        public GameObject EmptySlotVizTemplate;
        public GameObject GearShiftVizTemplatePerfect;
        public GameObject GearShiftVizTemplateGood;
        public GameObject GearShiftVizTemplateEarly;

        [SerializeField, HideInInspector]
        public string FilePathJsonGearShiftBallancelData;

        public GearShiftBalanceData GearShiftBalanceData;
        public bool IsGearShiftBallancelDataNormalized;



        /// <summary>
        /// These lists stay null until the first CleanObjects call; RecalculateSpawnList calls it
        /// before adding to them.
        /// </summary>
        private List<GameObject> PedVizObjects;
        private List<GameObject> TimingVizObjects;
        private List<GameObject> PowerupVizObjects;
        private List<GameObject> EmptySlotVizObjects;
        private List<GameObject> GearShiftVizObjects;
        /// <summary>
        /// Gates Update; it is set only after the markers and CarTiming exist.
        /// </summary>
        private bool IsActive;
        /// <summary>
        /// Read by Update for the scroll speed, so it must be set before IsActive turns true.
        /// </summary>
        private CarTimingData CarTiming;
        ActionMomentHandler ActionMomentHandler;

        [ExposeMethodInEditor("Calculate", false)]
        public void RecalculateSpawnList()
        {
            var spawner = new InteractableSpawner();

            // Track length is the z distance between the markers; for example, a start at z 0 and
            // a crash point at z 500 give 500.
            SpawnData.TrackLength = TrackCrashPoint.transform.position.z - TrackStartPoint.transform.position.z;


            var playerCar = CarProvider.GetCar(CarProvider.CarRole.Player);

            CarTiming = playerCar.Timing;

            var view = CarProvider.GetCarViewOfRole(CarProvider.CarRole.Player);

            view.GetComponent<CarAnimation>().PreviewMode = true;

            var powerupsInfo = new List<PowerUpInfo>();

            // Slots are numbered from 1; a PowerupCount of 3 gives Turbo in slots 1, 2 and 3.
            for (int i = 0; i < SpawnData.PowerupCount; i++)
            {
                var info = new PowerUpInfo
                {
                    Id = "Turbo",
                    Slot = i + 1
                };
                powerupsInfo.Add(info);
            }

            var interactables = spawner.CreateSpawnList(SpawnData, CarTiming, powerupsInfo);

            // Must run before the loop below, because it creates the lists the markers are added
            // to and removes the markers from the previous run.
            CleanObjects();

            var startPos = TrackStartPoint.transform.position;

            // Each marker sits at the start point, shifted sideways in x and along the track in z,
            // and is parented here so that Update's translation moves all of them together.
            foreach (var interactable in interactables)
            {
                GameObject newObj;

                switch (interactable.Type)
                {
                    case InteractableType.None:
                        newObj = Instantiate(EmptySlotVizTemplate);
                        EmptySlotVizObjects.Add(newObj);
                        newObj.transform.position = startPos + new Vector3(interactable.PositionOffsetToSide, 0, interactable.PositionOffsetAlongTrack);
                        newObj.transform.SetParent(transform);
                        break;

                    case InteractableType.Pedestrian:
                    case InteractableType.EmptyPedestrian:
                        newObj = Instantiate(PedVizTemplate);
                        newObj.transform.position = startPos + new Vector3(interactable.PositionOffsetToSide, 0, interactable.PositionOffsetAlongTrack);
                        PedVizObjects.Add(newObj);
                        newObj.transform.SetParent(transform);
                        break;

                    case InteractableType.Turbo:
                        newObj = Instantiate(PowerupVizTemplate);
                        newObj.transform.position = startPos + new Vector3(interactable.PositionOffsetToSide, 0, interactable.PositionOffsetAlongTrack);
                        PowerupVizObjects.Add(newObj);
                        newObj.transform.SetParent(transform);
                        break;
                    case InteractableType.EmptyPowerup:
                        newObj = Instantiate(EmptySlotVizTemplate);
                        newObj.transform.position = startPos + new Vector3(interactable.PositionOffsetToSide, 0, interactable.PositionOffsetAlongTrack);
                        EmptySlotVizObjects.Add(newObj);
                        newObj.transform.SetParent(transform);
                        break;
                    // Any other type aborts the preview part-way, leaving the markers placed so
                    // far.
                    default:
                        throw new NotImplementedException("No viz for powerup type of " + interactable.Type);
                }

                // The bar is scaled to the action's length and centred on its span. With a bracket
                // offset of 100 and a length of 30, the centre is at 115, so the bar covers 100 to
                // 130 from the start.
                var timingObj = Instantiate(TimingVizTemplate);
                timingObj.transform.localScale = new Vector3(2, 1, interactable.ActionLengthOnTrack);
                timingObj.transform.position = startPos + new Vector3(interactable.PositionOffsetToSide, 0, interactable.BracketPositionOffsetAlongTrack + interactable.ActionLengthOnTrack / 2f);
                timingObj.transform.SetParent(transform);
                TimingVizObjects.Add(timingObj);
            }

            IsActive = true;

            PlaceGearShiftViz();

            // Puts the player car back at the start marker so that it lines up with the scrolled
            // layout.
            playerCar.Model.Position = TrackStartPoint.transform.position;
        }

        /// <summary>
        /// Returns with a warning if no balance data is set. Otherwise it builds a standalone
        /// TrackModel from the scene markers, clears any old debug nodes, and runs Setup before
        /// SpawnDebugNodes on a new handler.
        /// </summary>
        void PlaceGearShiftViz()
        {
            var balanceData = GearShiftBalanceData;

            if (balanceData == null)
            {
                Debug.LogWarning("Gear Shift Ballance Data not set.");
                return;
            }

            var trackModel = new TrackModel(InteractableModelFactory);
            trackModel.TrackCenter = Vector3.zero;
            trackModel.PlayerStartPos = TrackStartPoint.transform.position;
            trackModel.TriggerCrashStatePos = TrackCrashPoint.transform.position;
            trackModel.ActionMomentHandlerModel= new ActionMomentHandlerModel();

            if (ActionMomentHandler != null)
            {
                ActionMomentHandler.ClearDebugNodes();
            }

            ActionMomentHandler = new ActionMomentHandler(trackModel, balanceData, MessageHub);

            ActionMomentHandler.Setup();

            ActionMomentHandler.SpawnDebugNodes();
        }

        [ExposeMethodInEditor("Clean", false)]
        public void CleanObjects()
        {
            ClearGameObjectList(PedVizObjects);
            ClearGameObjectList(TimingVizObjects);
            ClearGameObjectList(PowerupVizObjects);
            ClearGameObjectList(EmptySlotVizObjects);
            ClearGameObjectList(GearShiftVizObjects);

            ResetTransform();
            IsActive = false;

            PedVizObjects = new List<GameObject>();
            TimingVizObjects = new List<GameObject>();
            PowerupVizObjects = new List<GameObject>();
            EmptySlotVizObjects = new List<GameObject>();
            GearShiftVizObjects = new List<GameObject>();


            if (ActionMomentHandler != null)
            {
                ActionMomentHandler.Dispose();
            }

            ActionMomentHandler = null;
        }

        /// <summary>
        /// Accepts null lists, because the fields are null before the first clean. DestroyImmediate
        /// removes each object at once, which also works outside play mode.
        /// </summary>
        private void ClearGameObjectList(List<GameObject> list)
        {
            if (list == null)
            {
                return;
            }

            for (int i = 0; i < list.Count; i++)
            {
                DestroyImmediate(list[i]);
            }

            list.Clear();
        }

        void Update()
        {
            if (IsActive)
            {
                // For example, a CarMaxSpeed of 50 and a frame of 0.02 s move the markers 1 unit.
                // The debug nodes are moved by the same offset through the handler.
                transform.Translate(new Vector3(0, 0, -CarTiming.CarMaxSpeed * Time.deltaTime));
                ActionMomentHandler?.TranslateDebugNodes(new Vector3(0, 0, -CarTiming.CarMaxSpeed * Time.deltaTime));

                // Once a full track length has scrolled past, for example to a local z of -500,
                // this object snaps back to zero so the preview loops.
                if (transform.localPosition.z <= -SpawnData.TrackLength)
                {
                    ResetTransform();
                }

                // Key-down and key-up edges publish pressed and released messages with this
                // component as the sender.
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    MessageHub.Publish(new CarControlPressedMessage(this, CarDirection.Right));
                }
                else if (Input.GetKeyUp(KeyCode.RightArrow))
                {
                    MessageHub.Publish(new CarControlReleasedMessage(this, CarDirection.Right));
                }

                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    MessageHub.Publish(new CarControlPressedMessage(this, CarDirection.Left));
                }
                else if (Input.GetKeyUp(KeyCode.LeftArrow))
                {
                    MessageHub.Publish(new CarControlReleasedMessage(this, CarDirection.Left));
                }
            }
        }

        void ResetTransform()
        {
            transform.localPosition = Vector3.zero;
        }
    }
}
