/*
 * Works out which face of a box a set of contact points hit, and turns those points into a
 * normalized force profile across that face. GetImpactedHitArea sums the points' offsets from the
 * object origin, picks the nearest of six local axis directions, and casts that index to Side.
 * GetHitForces places the points into precision buckets across the collider's x or z extent and
 * fills gaps between filled buckets. It then smooths the empty buckets from their neighbours and
 * scales the result by the largest raw bucket count. ActiveHitForces is the working buffer for
 * these steps and is replaced on each call.
 */
using UnityEngine;
using Happy.Extensions;
using System.Collections.Generic;
using UnityEngine.Rendering;
using Crashers.GameStates;

namespace Crashers
{
    public class HitBox : MonoBehaviour
    {
        /// <summary>
        /// The first six values must keep the order of GetReferenceDirections, because the index is
        /// cast directly to Side. RoofFront and RoofBack are never returned, as the index is at
        /// most 5, and GetBalanceBetweenPoints yields 0 for them.
        /// </summary>
        public enum Side
        {
            Front,
            Back,
            Top,
            Left,
            Right,
            Bottom,
            RoofFront,
            RoofBack,
        }

        public BoxCollider AttachedCollider;

        private float[] ActiveHitForces;

        /// <summary>
        /// An empty list gives a zero direction, which is exactly 1 away from every unit reference;
        /// the strict comparison keeps index 0, so the result is Front.
        /// </summary>
        public Side GetImpactedHitArea(List<Vector3> contactPoints)
        {
            var mainDirection = GetMainDirection(contactPoints);

            var referenceDirections = GetReferenceDirections();

            var distanceToReference = EvaluateDistanceToReference(mainDirection, referenceDirections);

            var foundIndex = GetIndexOfMinimalDistance(distanceToReference);

            return ConvertIndexToSide(foundIndex);
        }

        /// <summary>
        /// The offsets are summed, not averaged. This does not change the pick: the reference
        /// nearest to the sum is the one with the largest dot product with it.
        /// </summary>
        private Vector3 GetMainDirection(List<Vector3> contactPoints)
        {
            var mainDirection = Vector3.zero;

            foreach (var contactPoint in contactPoints)
            {
                mainDirection += contactPoint - transform.position;
            }

            return mainDirection;
        }

        private List<Vector3> GetReferenceDirections()
        {
            // Order: Front, Back, Top, Left (negative right), Right, Bottom.
            var referenceDirections = new List<Vector3> {
                transform.forward,
                transform.forward * -1f,
                transform.up,
                transform.right * -1f,
                transform.right,
                transform.up * -1f};
            return referenceDirections;
        }

        private List<float> EvaluateDistanceToReference(Vector3 direction, List<Vector3> directionList)
        {
            var distanceToReference = new List<float>();

            foreach (var referenceDirection in directionList)
            {
                distanceToReference.Add((referenceDirection - direction).magnitude);
            }
            return distanceToReference;
        }

        private int GetIndexOfMinimalDistance(List<float> distanceToReference)
        {
            var minimalDistance = Mathf.Infinity;
            var foundIndex = 0;
            for (var i = 0; i < distanceToReference.Count; i++)
            {
                // The strict comparison means a tie keeps the earlier index.
                if (minimalDistance > distanceToReference[i])
                {
                    minimalDistance = distanceToReference[i];
                    foundIndex = i;
                }
            }
            return foundIndex;
        }

        private Side ConvertIndexToSide(int foundIndex)
        {
            return (Side)foundIndex;
        }

        /// <summary>
        /// The normalizing maximum is the largest raw bucket count, taken before filling and
        /// smoothing change the buckets.
        /// </summary>
        public List<float> GetHitForces(int precision, List<Vector3> collisionPoints, Side side)
        {
            ActiveHitForces = new float[ precision];
            float maxBinForce = 0f;
            maxBinForce = GetCollisionsPerBucket(collisionPoints, side);
            FillBetweenCollisionEdges();
            SmoothActiveHitForces();
            NormalizeActiveHitForces(maxBinForce);
            return new List<float>(ActiveHitForces);
        }

        private float GetCollisionsPerBucket(List<Vector3> collisionPoints, Side side)
        {
            float maxBinForce = 0f;
            int precision = ActiveHitForces.Length;
            foreach (var point in collisionPoints)
            {
                var percentage = GetBalanceBetweenPoints(point, side);
                var precisionStep = 1f / precision;

                // Example: precision 4 gives a step of 0.25, so a percentage of 0.6 falls in
                // bucket floor(2.4) = 2; a percentage of 1.0 gives 4, which is clamped to 3, and
                // points outside the range are clamped the same way.
                var bucketIndex = Mathf.FloorToInt(percentage / precisionStep);
                var arrayIndex = Mathf.Clamp(bucketIndex, 0, precision - 1);

                ActiveHitForces[arrayIndex] += 1f;
                maxBinForce = Mathf.Max(ActiveHitForces[arrayIndex], maxBinForce);
            }
            return maxBinForce;
        }

        private float GetBalanceBetweenPoints(Vector3 point, Side side)
        {
            var percentage = 0f;
            var pointLocalSpace = transform.InverseTransformPoint(point);

            // Front, Back, Top and Bottom hits are spread across the local x extent, Left and
            // Right hits across the local z extent.
            switch (side)
            {
                case Side.Top:
                case Side.Back:
                case Side.Front:
                case Side.Bottom:
                    percentage = RemapOnXAxis(pointLocalSpace);
                    break;
                case Side.Left:
                case Side.Right:
                    percentage = RemapOnZAxis(pointLocalSpace);
                    break;
            }
            return percentage;
        }

        private float RemapOnXAxis(Vector3 point)
        {
            // Measured from the local origin using half the collider size; the collider's center
            // offset is not used.
            return point.x.Remap(-AttachedCollider.size.x / 2, AttachedCollider.size.x / 2, 0f, 1f);
        }

        private float RemapOnZAxis(Vector3 point)
        {
            return point.z.Remap(-AttachedCollider.size.z / 2, AttachedCollider.size.z / 2, 0f, 1f);
        }

        /// <summary>
        /// Filled buckets are taken in pairs as the start and end of an interval, and the gap
        /// between each pair is filled from the start value towards the end value. Example: with
        /// filled buckets 0, 2, 5 and 8, buckets 0 to 1 and 5 to 7 are rewritten, buckets 3 and 4
        /// stay empty, and an unpaired last start is left alone.
        /// </summary>
        private void FillBetweenCollisionEdges()
        {
            var insideCrashInterval = false;
            var lastKnownStartIndex = 0;

            for (var i = 0; i < ActiveHitForces.Length; i++)
            {
                if (ActiveHitForces[i] > 0.0f)
                {
                    insideCrashInterval = !insideCrashInterval;

                    if (insideCrashInterval)
                    {
                        lastKnownStartIndex = i;
                    }
                    else
                    {
                        for (var j = lastKnownStartIndex; j < i; j++)
                        {
                            ActiveHitForces[j] = ((float)j).Remap(lastKnownStartIndex, i, ActiveHitForces[lastKnownStartIndex], ActiveHitForces[i]);
                        }
                    }
                }
            }
        }

        private void SmoothActiveHitForces()
        {
            var furtherSmoothed = new float[ActiveHitForces.Length];

            for (var i = 0; i < ActiveHitForces.Length; i++)
            {
                var localToCheck = ActiveHitForces[i];

                if (localToCheck > 0.0f)
                {
                    furtherSmoothed[i] = localToCheck;
                }
                else
                {
                    var leftValue = 0.0f;
                    var rightValue = 0.0f;

                    if (i > 0)
                    {
                        leftValue = ActiveHitForces[i - 1];
                    }

                    if (i < ActiveHitForces.Length - 1)
                    {
                        rightValue = ActiveHitForces[i + 1];
                    }

                    // An empty bucket gets a third of the sum of its neighbours, read from the
                    // unsmoothed array; neighbours 3 and 0 give 1, and a missing edge neighbour
                    // counts as 0.
                    localToCheck = (leftValue + rightValue) / 3.0f;

                    furtherSmoothed[i] = localToCheck;
                }
            }
            ActiveHitForces = furtherSmoothed;
        }

        private void NormalizeActiveHitForces(float maxHitCount)
        {
            for (var i = 0; i < ActiveHitForces.Length; i++)
            {
                // Each bucket is mapped from the range 0 to the largest raw bucket count onto 0 to
                // 1.
                ActiveHitForces[i] = ActiveHitForces[i].Remap(0f, maxHitCount, 0f, 1f);
            }
        }
    }
}
