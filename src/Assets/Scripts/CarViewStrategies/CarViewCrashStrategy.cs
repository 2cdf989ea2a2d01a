/*
 * Runs one car's view through a crash sequence using an internal state machine over
 * CarCrashStateId. The machine starts in PreCrash and may only move along a fixed table of allowed
 * transitions. Activate subscribes to the model's crash-state changes and enters Initialize, and
 * from then on the model mostly steers the machine while physics callbacks decide when the impact
 * happens. An impact between MinBoundsCollider colliders during WaitForCollision turns on gravity,
 * switches off the lights, computes damage from the shared ICrashDataProvider values and starts
 * the winner or loser kick, whose finish leads to End. Damage reaches car parts and blend-shape
 * deformation a few frames later, and Deactivate disables physics and unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Happy;
using Happy.MathUtility;
using Happy.Extensions;
using Happy.SimpleStateMachine;
using Feedback_ = Happy.Feedback_;
using _FloatExtensions = Happy.Extensions.FloatExtensions;

using Foundation;


using Crashers.GameStates;

namespace Crashers
{
	public class CarViewCrashStrategy : ICarViewStrategy
	{
		const string LOG_TAG = "CarCrashViewStrategy";
		const string MINBOUNDSCOLLIDER_TAG = "MinBoundsCollider";
		const string GROUND_TAG = "Ground1";

		/// <summary>
		/// Multipliers used only while DEBUG_MODE is set: car-part damage is scaled by 0 and
		/// blend-shape damage by 1, so only deformation remains.
		/// </summary>
		const float CARPART_DMG_FACTOR = 0f;
		const float BLENDSHAPE_DMG_FACTOR = 1f;

		private bool DEBUG_MODE;

		private CarView View;
		public BlendShapeDeformation BlendShapeDeformation;
		private SimpleStateMachine<CarCrashStateId> InternalStateMachine;
		private bool WheelsEnabled;
		private ICrashDataProvider CrashDataProvider;

		/// <summary>
		/// Starts the internal machine in PreCrash with the transition table below, handing the
		/// model, view, crash data provider and messenger hub to the state factory.
		/// </summary>
		public CarViewCrashStrategy (ICarModel model, CarView parentView, IGameStateMachine<GameStateId> gsm, ICrashDataProvider crashDataProvider, Happy.Messages.IHappyMessengerHub messengerHub)
		{
			Model = model;
			View = parentView;

			BlendShapeDeformation = new BlendShapeDeformation(View);
			this.CrashDataProvider = crashDataProvider;

			InternalStateMachine = new SimpleStateMachine<CarCrashStateId> (
				CarCrashStateId.PreCrash,
				new CarViewCrashStateFactory(Model, View, crashDataProvider, messengerHub),
				GetValidStateTransitions()
			);
		}

		public CarStrategyId Id {
			get { return CarStrategyId.Crash; }
		}

		private ICarModel Model { get; set; }

		public CarCrashStateId CurrentStateId {
			get {
				return InternalStateMachine.CurrentStateId;
			}
		}

		/// <summary>
		/// Main body velocity recorded at the end of each Update, after the current state has run
		/// its update.
		/// </summary>
		public Vector3 LastVelocity {
			get;
			set;
		}

		#region StateMachineHandling

		/// <summary>
		/// Normal path is PreCrash, Initialize, WaitForContact, WaitForCollision, then LoserKick,
		/// WinnerKick or Pose, then End. End, either kick and WaitForCollision may return to
		/// Initialize for another run, while Pose leads only to End.
		/// </summary>
		List<SimpleStateTransition<CarCrashStateId>> GetValidStateTransitions ()
		{
			List<SimpleStateTransition<CarCrashStateId>> validStateTransitions = new List<SimpleStateTransition<CarCrashStateId>> ();
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.PreCrash,CarCrashStateId.Initialize));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.Initialize,CarCrashStateId.WaitForContact));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.WaitForContact,CarCrashStateId.WaitForCollision));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.WaitForCollision,CarCrashStateId.LoserKick));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.WaitForCollision,CarCrashStateId.WinnerKick));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.WaitForCollision,CarCrashStateId.Pose));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.LoserKick,CarCrashStateId.End));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.WinnerKick,CarCrashStateId.End));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.Pose,CarCrashStateId.End));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.End,CarCrashStateId.Initialize));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.LoserKick,CarCrashStateId.Initialize));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.WinnerKick,CarCrashStateId.Initialize));
			validStateTransitions.Add (new SimpleStateTransition<CarCrashStateId> (CarCrashStateId.WaitForCollision,CarCrashStateId.Initialize));

			return validStateTransitions;
		}

		#endregion

		#region CarCrashStrategy


		/// <summary>
		/// Subscribes before entering Initialize, so crash-state changes the model raises from then
		/// on reach the internal machine.
		/// </summary>
		public void Activate ()
		{
			ConnectEvents ();

			InternalStateMachine.GoToState (CarCrashStateId.Initialize);
		}

		/// <summary>
		/// Removing the handler before adding it keeps a single subscription when Activate is
		/// called more than once.
		/// </summary>
		void ConnectEvents ()
		{
			Model.OnCrashStateIdChanged -= ChangeCrashState;
			Model.OnCrashStateIdChanged += ChangeCrashState;
		}

		/// <summary>
		/// Mirrors the model's crash state into the internal machine with two exceptions. End is
		/// never taken from the model, because it is reached through ChangeStateToEnd when a kick
		/// finishes. WaitForCollision is accepted only while the machine is in WaitForContact, so
		/// the model cannot move the car into it from any other state, such as a kick.
		/// </summary>
		void ChangeCrashState ()
		{
			if (Model.CurrentCrashStateId != CarCrashStateId.End) {
				if ((Model.CurrentCrashStateId == CarCrashStateId.WaitForCollision) && (InternalStateMachine.CurrentStateId != CarCrashStateId.WaitForContact)) {
					return;
				}
				InternalStateMachine.GoToState (Model.CurrentCrashStateId);
			}

		}

		/// <summary>
		/// Runs once per kick, because it unsubscribes itself from OnKickFinished before moving to
		/// End.
		/// </summary>
		private void ChangeStateToEnd ()
		{
			View.KickController.OnKickFinished -= ChangeStateToEnd;
			InternalStateMachine.GoToState (CarCrashStateId.End);
		}

		/// <summary>
		/// Picks the kick state from Model.IsWinner. The remove-then-add attaches the finished-kick
		/// handler exactly once.
		/// </summary>
		public void ChangeStateToKick ()
		{
			View.KickController.OnKickFinished -= ChangeStateToEnd;
			View.KickController.OnKickFinished += ChangeStateToEnd;

			if (!Model.IsWinner) {
				InternalStateMachine.GoToState (CarCrashStateId.LoserKick);
			} else {
				InternalStateMachine.GoToState (CarCrashStateId.WinnerKick);
			}

		}

		/// <summary>
		/// Updates the current state first, so LastVelocity holds the main body's velocity after
		/// that state's update.
		/// </summary>
		public void Update (float deltaTime)
		{
			InternalStateMachine.UpdateCurrentState ();
			LastVelocity = View.MainBody.Rigidbody.velocity;
		}

		/// <summary>
		/// Disables the main body and every car part, then stops listening to the model's
		/// crash-state changes.
		/// </summary>
		public void Deactivate ()
		{
			DisablePhysics ();
			DisconnectEvents ();
		}

		void DisablePhysics ()
		{
			View.MainBody.Disable ();
			foreach (CarPart from in View.CarParts) {
				from.Disable ();
			}
		}

		void DisconnectEvents ()
		{
			Model.OnCrashStateIdChanged -= ChangeCrashState;
		}

		/// <summary>
		/// Collisions are ignored in PreCrash, Initialize and End. In WaitForContact only a contact
		/// between MinBoundsCollider colliders counts: it forces the machine into WaitForCollision
		/// and is then handled as a normal impact. Any other contact in WaitForContact is dropped.
		/// </summary>
		public void OnCollisionEnter (Collision unityCollision)
		{
			if (IgnoreCollisionInCurrentState ()) {
				return;
			}

			CrashCollision collision = GetCrashCollision (unityCollision);

			if (IsQuickCollision (collision)) {
				InternalStateMachine.GoToState (CarCrashStateId.WaitForCollision);
				Feedback_.Feedback.Warning (LOG_TAG, "Quick Collision prevented!");
			}
			else if (InternalStateMachine.CurrentStateId == CarCrashStateId.WaitForContact) {
				// Don't start the collision algorithm if car isn't supposed to start the collision yet.
				return;
			}

			if (MinBoundsCollidersHit (collision)) {
				// The impact is applied only once. After ChangeStateToKick the machine is in a
				// kick state, so a later MinBounds contact is logged as an error instead.
				if (InternalStateMachine.CurrentStateId == CarCrashStateId.WaitForCollision) {

					View.MainBody.Rigidbody.useGravity = true;
					DisableCarLights ();

					// Damage is computed before ChangeStateToKick because CalculateCollisionForce
					// yields crash damage only while the state is still WaitForCollision.
					CalculateAndApplyForceToCar (collision, InternalStateMachine.CurrentStateId);

					ChangeStateToKick ();

					// Stores the first contact's other collider on the view.
					View.OtherCollider = unityCollision.contacts[0].otherCollider;
				}
				else {
					HandleUnexpectedCarCollision (collision);
				}
			}
		}

		bool IsQuickCollision (CrashCollision collision)
		{
			bool hitOtherCarDuringWaitForContact = (InternalStateMachine.CurrentStateId == CarCrashStateId.WaitForContact) && MinBoundsCollidersHit (collision);
			return hitOtherCarDuringWaitForContact;
		}

		CrashCollision GetCrashCollision (Collision unityCollision)
		{
			CrashCollision collision = new CrashCollision (unityCollision);

			return collision;
		}

		/// <summary>
		/// PreCrash, Initialize and End ignore every collision. The list is rebuilt on each call.
		/// </summary>
		bool IgnoreCollisionInCurrentState ()
		{
			List<CarCrashStateId> stateIdsToIgnoreCollisionIn = new List<CarCrashStateId> ();

			stateIdsToIgnoreCollisionIn.Add (CarCrashStateId.PreCrash);
			stateIdsToIgnoreCollisionIn.Add (CarCrashStateId.Initialize);
			stateIdsToIgnoreCollisionIn.Add (CarCrashStateId.End);

			return stateIdsToIgnoreCollisionIn.Contains (InternalStateMachine.CurrentStateId);
		}

		/// <summary>
		/// Computes two values from one collision: car-part damage with the winner reduction, and
		/// deformation damage without it, so a winning car's deformation follows the normal damage
		/// path. The deformation value is then remapped with the weight class's blend-shape in and
		/// out bounds, and both are applied through a delayed routine.
		/// </summary>
		public void CalculateAndApplyForceToCar (CrashCollision collision, CarCrashStateId currentCarCrashStateId)
		{
			float damageForceToCarParts = CalculateCollisionForce (collision, currentCarCrashStateId);
			float damageForceToDeformation = CalculateCollisionForce (collision, currentCarCrashStateId, false);

			WeightclassBalanceData balanceData = CrashDataProvider.DynamicCrashValues.WeightClassBalanceData;

			damageForceToDeformation = _FloatExtensions.Remap(damageForceToDeformation, balanceData.BlendshapeDamageInMin, balanceData.BlendshapeDamageInMax, balanceData.BlendshapeDamageOutMin, balanceData.BlendshapeDamageOutMax);

			if ( DEBUG_MODE ) {
				damageForceToCarParts *= CARPART_DMG_FACTOR;
				damageForceToDeformation *= BLENDSHAPE_DMG_FACTOR;
			}
			TaskManager.StartRoutine (Co_DelayedDamage (collision, damageForceToCarParts, damageForceToDeformation));
		}

		/// <summary>
		/// Waits four end-of-frame yields before applying damage, so by then the state has already
		/// switched to a kick. It uses the values computed at impact time.
		/// </summary>
		IEnumerator Co_DelayedDamage(CrashCollision collision, float carPartForce, float blendShapeForce) {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			DistributeForceToCarParts(collision.ContactPoint, carPartForce);
			DistributeForceToBlendShapes(collision, blendShapeForce);
		}

		public void DistributeForceToBlendShapes (CrashCollision collision, float blendShapeForce)
		{
			BlendShapeDeformation.Deform (collision, blendShapeForce);
		}

		void DisableCarLights ()
		{
			View.DisableLights ();
		}

		void HandleUnexpectedCarCollision (CrashCollision collision)
		{
			Feedback_.Feedback.Error (LOG_TAG, "Contact between {0} and {1} in state {2}", collision.ThisColliderName, collision.OtherColliderName, InternalStateMachine.CurrentStateId);
		}

		/// <summary>
		/// Substring match on both names, so any collider whose name contains MinBoundsCollider
		/// counts.
		/// </summary>
		bool MinBoundsCollidersHit (CrashCollision collision)
		{
			return collision.ThisColliderName.Contains (MINBOUNDSCOLLIDER_TAG) && collision.OtherColliderName.Contains (MINBOUNDSCOLLIDER_TAG);
		}

		/// <summary>
		/// Every car part receives the full collisionForce.
		/// </summary>
		public void DistributeForceToCarParts (Vector3 pointOfCollision, float collisionForce)
		{
			foreach (CarPart carPart in View.CarParts) {
				carPart.AddForce (collisionForce);
			}
		}

		/// <summary>
		/// Scales force by distance from the contact point using Remap from 0..View.MaxForceFallOff
		/// onto deformationForce..0. The clamp keeps the result between 0 and deformationForce.
		/// </summary>
		private float CalculateActualForceToCarPart (Vector3 collisionContactPoint, float deformationForce, CarPart carPart)
		{
			float distanceToCarPart = Vector3.Distance (carPart.Center, collisionContactPoint);

			return Mathf.Clamp (
				_FloatExtensions.Remap (distanceToCarPart, 0.0f, View.MaxForceFallOff, deformationForce, 0.0f),
				0.0f,
				deformationForce);
		}

		/// <summary>
		/// Damage comes only from impacts in WaitForCollision with something not named exactly
		/// Ground1. Ground contacts in other states go through CalculateGroundCollisionForce, and
		/// everything else yields 0.
		/// </summary>
		public float CalculateCollisionForce (CrashCollision collision, CarCrashStateId currentCrashState, bool reduceWinnerDamage = true)
		{
			float actualCollisionForce = 0.0f;

			if (currentCrashState == CarCrashStateId.WaitForCollision) {
				//normaler Crash: zwischen Autos und mit der Wand
				if (collision.OtherColliderName.Equals (GROUND_TAG)) {
					actualCollisionForce = 0.0f; // For now you do not receive damage when colliding with ground
				} else {
					actualCollisionForce = CalculateCrashCollisionForce (reduceWinnerDamage);
				}
			} else {
				if (collision.OtherColliderName.Equals (GROUND_TAG)) {
					actualCollisionForce = CalculateGroundCollisionForce (collision);
				} else {
					actualCollisionForce = 0.0f;
				}
		
		
			}
		
			return actualCollisionForce;
		}

		/// <summary>
		/// Loser-path example: CrashDamageValueNormalized 0.5 gives 50.
		/// AdditionalCrashDamageMultiplier 0.2 raises that to 60, which is remapped from 0..100
		/// onto 15..100 only when CrashIntensity is 0. The winner path starts from
		/// CrashWinnerDamagValueNormalized and always remaps 0..100 onto 0..20.
		/// </summary>
		float CalculateCrashCollisionForce (bool reduceWinnerDamage = true)
		{
			float force = 0.0f;

			if (Model.IsWinner && reduceWinnerDamage != false) {
				force = CrashDataProvider.DynamicCrashValues.CrashWinnerDamagValueNormalized * 100.0f;
				force += force * Model.Config.Stats.AdditionalCrashDamageMultiplier;
				force = force.Remap (0.0f, 100.0f, 0.0f, 20.0f);
				Feedback_.Feedback.Log (LOG_TAG, "Winner Damage: " + force);
			} else {
				// Normal Damage
				force = CrashDataProvider.DynamicCrashValues.CrashDamageValueNormalized * 100.0f;
				force += force * Model.Config.Stats.AdditionalCrashDamageMultiplier;
				// Needed for the damage curve, which was drawn for this initial component.
				// Can't put it in WeightClassBalanceData because it's not sorted by Intensity.
				if(CrashDataProvider.DynamicCrashValues.CrashIntensity == 0) {
					force = force.Remap (0.0f, 100.0f, 15.0f, 100.0f);
				}
				Feedback_.Feedback.Log (LOG_TAG, "Looser Damage: " + force);
			}

			return force;
		}

		float CalculateGroundCollisionForce (CrashCollision collision)
		{
			float force = 0.0f;
			return force;
		}


		/// <summary>
		/// For the winner, the chosen crash's WinnerDamageFactor is scaled by one minus the raw
		/// CrashDamageValue; for example, factor 0.8 and damage 0.25 give 0.6. The loser gets
		/// LoserDamageFactor unchanged. A crash must already be chosen on the provider.
		/// </summary>
		float GetCollisionForceModifier ()
		{
			float modifier = 1.0f;
			if (Model.IsWinner) {
				modifier = CrashDataProvider.GetCrashValuesOfChosenCrash ().WinnerDamageFactor;
        
				float currentNormalizedDmg = this.CrashDataProvider.DynamicCrashValues.CrashDamageValue;
				modifier = (1.0f - currentNormalizedDmg) * modifier;
			} else {
				modifier = CrashDataProvider.GetCrashValuesOfChosenCrash ().LoserDamageFactor;
			}

			return modifier;
		}
        
		/// <summary>
		/// Trigger contacts have no effect in this strategy.
		/// </summary>
		public void OnTriggerEnter (Collider collider)
		{
			return;
		}

		#endregion

	}
}
