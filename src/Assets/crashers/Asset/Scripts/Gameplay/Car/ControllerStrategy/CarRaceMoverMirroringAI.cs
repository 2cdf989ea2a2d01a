/*
 * Moves an AI car by copying the opposite car on each Move call. It copies base speed first, then
 * a position reflected in x and z with a crash-point offset, then the local rotations of the four
 * pivots and the car transform, then the negated direction. The car has no motion of its own, so
 * its placement follows whatever state the opposite car holds at that moment.
 */
using Zenject;
using UnityEngine;
using Happy.Extensions;
using Happy.Timing;

namespace Crashers
{
    public class CarRaceMoverMirroringAI : ICarRaceMover
    {
        private ICarModel_Writeable CarModel;

		public CarRaceMoverMirroringAI(ICarModel_Writeable carModel)
        {
            CarModel = carModel;
        }

        public void Move(float deltaTime)
        {
            MirrorSpeed();

            MirrorPosition();
            MirrorRotation();
            MirrorDirection();
        }

        private void MirrorRotation()
        {
            CarModel.CarPivot.localRotation = CarModel.OppositeCarModel.CarPivot.localRotation;
            CarModel.FrontPivot.localRotation = CarModel.OppositeCarModel.FrontPivot.localRotation;
            CarModel.BackPivot.localRotation = CarModel.OppositeCarModel.BackPivot.localRotation;
            CarModel.BodyPivot.localRotation = CarModel.OppositeCarModel.BodyPivot.localRotation;
            CarModel.CarTransform.localRotation = CarModel.OppositeCarModel.CarTransform.localRotation;
        }

        private void MirrorDirection()
        {
            CarModel.Direction = CarModel.OppositeCarModel.Direction * -1;
        }

        private void MirrorPosition()
        {
            ICarModel opponentCar = CarModel.OppositeCarModel;

            Vector3 opponentPosition = opponentCar.Position;
            float opponentStartToCrashDistance = Mathf.Abs(opponentCar.CrashPointGlobalPosition.z - opponentPosition.z);
            float carStartToCrashDistance = Mathf.Abs(CarModel.CrashPointGlobalPosition.z - CarModel.Position.z);
            // This is the difference between the two cars' distances to their own crash points.
            // For example, the opponent 40 away and this car 30 away gives 10, so the new z is the
            // opponent's negated z minus 10.
            float carDistanceToOldCarPosition = opponentStartToCrashDistance - carStartToCrashDistance;

            // X and z are negated while y is kept, so the car sits opposite its opponent across
            // the origin.
            CarModel.Position = new Vector3(opponentPosition.x * -1, opponentPosition.y, opponentPosition.z * -1 - carDistanceToOldCarPosition);
        }

        private void MirrorSpeed()
        {
            CarModel.SpeedBase = CarModel.OppositeCarModel.SpeedBase;
        }

        public void Dispose()
        {
            // Disposing syncs the car to its opponent one final time. Move ignores deltaTime, so
            // passing zero has no effect.
            Move(0);
        }
    }
}
