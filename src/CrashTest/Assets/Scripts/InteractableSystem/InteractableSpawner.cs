using System;
using System.Collections.Generic;
using UnityEngine;
using Feedback = Happy.Feedback_.Feedback;

namespace Crashers
{
    /// <summary>
    /// Lays out the interactables of a race from the spawn settings: the track between the blocked stretches at its start
    /// and at the crash point is cut into action brackets (their length between the min and max distance between actions,
    /// shaped along the track by the distance distribution curve); each bracket holds a pedestrian group or, by the
    /// proportions, an empty action (a pedestrian standing aside); PowerupCount power-up brackets are spread evenly in
    /// between, holding the given power-ups in order (empty once they run out). A pedestrian or power-up stands where
    /// the car is fully on its lane when the player swerves at the bracket's start. The same seed gives the same layout.
    /// </summary>
    public class InteractableSpawner : IInteractableSpawner
    {
        private const string LOG_TAG = "InteractableSpawner";

        private System.Random Random;

        public List<InteractableData> CreateSpawnList(InteractableSpawnData spawnData, CarTimingData carTiming, List<PowerUpInfo> unlockedPowerUps)
        {
            Random = new System.Random(spawnData.RandomSeed);

            var interactables = new List<InteractableData>();
            float laneDistance = carTiming.MoveToLaneTime * carTiming.CarMaxSpeed;
            float bracketsLength = spawnData.TrackLengthAvailableForBrackets;
            float position = spawnData.BlockedDistanceFromStart;
            float actionsLength = 0f;
            int powerupsPlaced = 0;

            while (true)
            {
                if (powerupsPlaced < spawnData.PowerupCount && actionsLength >= bracketsLength * (powerupsPlaced + 1) / (spawnData.PowerupCount + 1))
                {
                    interactables.Add(CreatePowerup(spawnData, position, laneDistance, powerupsPlaced < unlockedPowerUps.Count ? unlockedPowerUps[powerupsPlaced] : null));
                    position += spawnData.PowerupBracketDistance;
                    powerupsPlaced++;
                    continue;
                }

                float progress = bracketsLength > 0f ? actionsLength / bracketsLength : 1f;
                float curve = spawnData.DistanceDistribution != null ? spawnData.DistanceDistribution.Evaluate(progress) : 0f;
                float distance = spawnData.MinDistanceBetweeenActions + spawnData.DistanceDifferenceBetweenActions * curve;
                if (distance <= 0f || actionsLength + distance > bracketsLength)
                {
                    break;
                }

                if (Random.Next(spawnData.PedestrianProportion + spawnData.EmptyActionsProportion) < spawnData.PedestrianProportion)
                {
                    interactables.AddRange(CreatePedestrianGroup(spawnData, position, laneDistance));
                }
                else
                {
                    interactables.Add(CreateInteractable(InteractableType.EmptyPedestrian, spawnData, position, laneDistance, distance));
                }
                position += distance;
                actionsLength += distance;
            }

            for (; powerupsPlaced < spawnData.PowerupCount; powerupsPlaced++)
            {
                interactables.Add(CreatePowerup(spawnData, position, laneDistance, powerupsPlaced < unlockedPowerUps.Count ? unlockedPowerUps[powerupsPlaced] : null));
                position += spawnData.PowerupBracketDistance;
            }

            Feedback.Log(LOG_TAG, "Spawn list of {0} interactables on a track of {1}", interactables.Count, spawnData.TrackLength);
            return interactables;
        }

        private List<InteractableData> CreatePedestrianGroup(InteractableSpawnData spawnData, float bracketPosition, float laneDistance)
        {
            int count = Random.Next(spawnData.PedestrianMinCountPerGroup, Mathf.Max(spawnData.PedestrianMinCountPerGroup, spawnData.PedestrianMaxCountPerGroup) + 1);
            float actionLength = count > 1 ? spawnData.PedGroupLengthOnTrack : spawnData.SinglePedLengthOnTrack;
            var group = new List<InteractableData>();
            float side = RandomSide() * spawnData.PedestrianSideOffset;
            float jump = 0f;

            for (int i = 0; i < count; i++)
            {
                InteractableData pedestrian = CreateInteractable(InteractableType.Pedestrian, spawnData, bracketPosition, laneDistance, actionLength);
                pedestrian.PositionOffsetToSide = side;
                pedestrian.PositionOffsetAlongTrack += jump;
                group.Add(pedestrian);
                jump += Mathf.Lerp(spawnData.PedestrianMinJumpDistance, spawnData.PedestrianMaxJumpDistance, (float)Random.NextDouble());
            }
            return group;
        }

        private InteractableData CreatePowerup(InteractableSpawnData spawnData, float bracketPosition, float laneDistance, PowerUpInfo powerUp)
        {
            InteractableType type = InteractableType.EmptyPowerup;
            if (powerUp != null && !Enum.TryParse(powerUp.Id, out type))
            {
                Feedback.Warning(LOG_TAG, "No interactable for power-up " + powerUp.Id);
                type = InteractableType.EmptyPowerup;
            }
            return CreateInteractable(type, spawnData, bracketPosition, laneDistance, spawnData.PowerupBracketDistance);
        }

        private InteractableData CreateInteractable(InteractableType type, InteractableSpawnData spawnData, float bracketPosition, float laneDistance, float actionLength)
        {
            var interactable = new InteractableData();
            interactable.Type = type;
            interactable.BracketPositionOffsetAlongTrack = bracketPosition;
            interactable.ActionLengthOnTrack = actionLength;
            interactable.PositionOffsetAlongTrack = bracketPosition + laneDistance;
            interactable.PositionOffsetToSide = RandomSide() * spawnData.PedestrianSideOffset;
            return interactable;
        }

        private float RandomSide()
        {
            return Random.Next(2) == 0 ? -1f : 1f;
        }
    }
}
