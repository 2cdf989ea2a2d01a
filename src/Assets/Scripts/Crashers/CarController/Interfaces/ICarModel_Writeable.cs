/*
 * Extends the read-only car model with setters, so code holding this interface can change speed,
 * position, pivots, configuration, role and engine values. Each property marked new hides the
 * get-only ICarModel member of the same name and adds a setter. One public property in an
 * implementing class can satisfy both declarations. Status effects and active power-ups have no
 * properties here and change only through the methods at the end.
 */
using System.Collections.Generic;
using Crashers.PowerUps;

using UnityEngine;

namespace Crashers
{
	public interface ICarModel_Writeable : ICarModel
	{
		new float CurrentGearShiftPosition { get; set; }
		
		new float SpeedBase { get; set; }

		new float SpeedDelta { get; set; }

		new float AccelerationBase { get; set; }
		
		new float ImpactForceBase { get; set; }

		new float ArmorBase { get; set; }

		new float PowerBase { get; set; }

		new Vector3 Size { get; set; }

		new bool IsWinner { get; set; }
		
		new CarStrategyId ActiveStrategyId { get; set; }

		new CarCrashStateId CurrentCrashStateId { get; set; }

		new Vector3 Position { get; set; }

		new float TargetX { get; set; }

		new Vector3 TrackCrashPoint { get; set; }

		new Vector3 StartPosition { get; set; }

		new Vector3 Direction { get; set; }

		new Vector3 BoundsCenterDirection { get; set; }

		new Vector3 CrashPointLocalPosition { get; set; }
		
		new Transform CarTransform { get; set; }

		new Transform CarPivot { get; set; }

		new Transform FrontPivot { get; set; }

		new Transform BackPivot { get; set; }

		new Transform BodyPivot { get; set; }

		new float HandlingBase { get; set; }

		new CarConfig Config { get; set; }

		new CarConfig PreviewConfig { get; set; }

		new bool AIEnabled { get; set; }

		new ICarModel PlayerCarModel { get; set; }
		
		new ICarModel OppositeCarModel { get; set; }

		new bool WheelsEnabled { get; set; }

		new CarProvider.CarRole Role { get; set; }

		new float CurrentWheelOverdriveMultiplicator { get; set; }

		new SteamLauncherTiming OverdriveEfficiency { get; set; }
		
		new WeightClass WeightClass { get; set; }

		new float EngineRPM { get; set; }

		new int EngineGear { get; set; }

		/// <summary>
		/// Declared without new because ICarModel has no ImpactForce member, so code holding only
		/// ICarModel sees ImpactForceTotal and the related values instead.
		/// </summary>
		float ImpactForce { get; set; }

		new AnimationCurve GearShiftCurve { get; set; }

		new bool CrashPointReachedNextFrame { get; set; }

		void IncreaseImpactForce(float impactForce);
		
		void Update();

		void RemoveEffect(IStatusEffect statusEffect);

		void AddEffect(IStatusEffect effect);

		List<IStatusEffect> GetActiveEffects();

		/// <summary>
		/// Adding takes a string id while removing takes an IPowerUp object, so callers need
		/// different handles for the two calls.
		/// </summary>
		void AddActivePowerUp(string powerUpId);
		
		void RemoveActivePowerUp(IPowerUp powerUpId);

		void Reset();
	}
}
