/*
 * Read-only view of a race car's state: speed, acceleration, impact force, armour, power and
 * handling, several as base and total pairs, plus position, pivots, configuration, role, opponent
 * link, engine and active power-ups. Events signal strategy and crash state changes and power-up
 * activation. ICarModel_Writeable hides most members with settable versions; here only
 * AdditionalImpactForcePerSecond and ImpactForceSpeed have setters.
 */
using System;
using System.Collections.Generic;
using Crashers.PowerUps;

using UnityEngine;

namespace Crashers
{
	public interface ICarModel
	{
		event Action OnStrategyIdChanged;

		event Action OnCrashStateIdChanged;
		
		event Action<IPowerUp> OnPowerupActivated;
		event Action<IPowerUp> OnPowerupDeActivated;
		
		float SpeedTotal { get; }

		float SpeedBase { get; }

		float SpeedDelta { get; }

		float AccelerationTotal { get; }

		float AccelerationBase { get; }

		float WeightDividend { get; }
		
		float ImpactForceTotal { get; }

		float ImpactForceBase { get; }

		float ImpactForceBaseTotal { get; }
		
		float ImpactForceMaxStatic { get; }

		float AdditionalImpactForcePerSecond { get; set; }

		float ImpactForceSpeed { get; set; }

		Vector3 StartPosition { get; }
		Vector3 TrackCrashPoint { get; }
		
		float ArmorTotal { get; }

		float ArmorBase { get; }

		float PowerTotal { get; }
		
		float PowerBase { get; }
		
		float CurrentGearShiftPosition { get; }

		Vector3 Size { get; }

		bool IsWinner { get; }
		
		CarStrategyId ActiveStrategyId { get; }

		CarCrashStateId CurrentCrashStateId { get; }

		Vector3 Position { get; }

		float TargetX { get; }
		
		Vector3 Direction { get; }

		Vector3 BoundsCenterDirection { get; }
		
		/// <summary>
		/// BoundsCenter, FrontCenterGlobalPosition and Rotation have no setter in
		/// ICarModel_Writeable either.
		/// </summary>
		Vector3 BoundsCenter { get; }

		Vector3 FrontCenterGlobalPosition { get; }

		Vector3 CrashPointLocalPosition { get; }

		/// <summary>
		/// Has no writable counterpart; only the local crash point position is settable through
		/// ICarModel_Writeable.
		/// </summary>
		Vector3 CrashPointGlobalPosition { get; }
		
		Transform CarTransform { get; }
		
		Transform CarPivot { get; }

		Transform FrontPivot { get; }

		Transform BackPivot { get; }

		Transform BodyPivot { get; }
		
		Quaternion Rotation { get; }

		float MaxAccelerationSpeedMultiplier { get; }
		
		float MaxAccelerationSpeed { get; }
		
		float MaxAccelerationMultiplier { get; }
		
		float MaxAcceleration { get; }

		float HandlingTotal { get; }

		float HandlingBase { get; }


        float ImpactForceMaxRace { get; }

        CarConfig Config { get; }

		CarConfig PreviewConfig { get; }

		bool AIEnabled { get; }

		ICarModel PlayerCarModel { get; }	// always points to the player car model

		ICarModel OppositeCarModel { get; }

		bool WheelsEnabled { get; }

		CarProvider.CarRole Role { get; }

		float CurrentWheelOverdriveMultiplicator { get; }

		SteamLauncherTiming OverdriveEfficiency { get; }

		bool CrashPointReachedNextFrame { get; }

		WeightClass WeightClass { get; }

		float EngineRPM { get; }

		int EngineGear { get; }

		AnimationCurve GearShiftCurve { get; }

		bool HasUnlockedPowerUp(string powerUpId);

		bool HasActivePowerUp(IPowerUp powerUpId);

		/// <summary>
		/// ICarModel_Writeable adds and removes entries through AddActivePowerUp and
		/// RemoveActivePowerUp rather than through a setter.
		/// </summary>
		List<IPowerUp> ActivePowerUps { get; }
		
		Dictionary<string, IPowerupView> UnlockedPowerUpPerId { get; }
	}
}
