using UnityEngine;
using UnityEngine.Events;

public class UIRotateByValue_Fraction : MonoBehaviour {
	#region Public Data

	public AnimationType AnimationMode;
	public float LerpTime = 0.5f;				// Time in seconds it takes to fully lerp from the old value to the new one.
	public float SmoothDampTime = 0.2f;			// Time in seconds it takes SmoothDamp to fully follow the new value.

	public enum AnimationType {
		Instant,	// Instantly sets the new position.
		Lerp,		// Slowly lerps from the old value to the new one.
		SmoothDamp,	// Slowly lerps to the new value the closer it gets.
	}

	/// <summary>
	/// The rotation of this obj when the value is 0.
	/// </summary>
	public Vector3 MinRotation;

	/// <summary>
	/// The rotation of this obj when the value is 1.
	/// </summary>
	public Vector3 MaxRotation;

	/// <summary>
	/// This flag will determine if the lerps are allowed
	/// to go past or stay in the Min and Max Rotation vectors.
	/// </summary>
	public bool StayInBounds;

	float m_value;
	/// <summary>
	/// Gets or sets the value between 0 and 1, which represents the lerp from MinRotation to MaxRotation
	/// </summary>
	public float Value {
		get { return m_value; }
		set { m_value = value; }
	}

	/// <summary>
	/// Get the euler angles for the interpolated Current Value.
	/// </summary>
	Vector3 EulerForCurrentValue {
		get {
			// Value is not clamped, so values outside 0..1 extrapolate past the bounds. Example:
			// Min (0,0,0), Max (0,90,0) and Value 0.5 give (0,45,0); Value 1.5 gives (0,135,0).
			return MinRotation + (MaxRotation - MinRotation) * Value;
		}
	}

	/// <summary>
	/// Get the Rotation for the interpolated Current Value.
	/// </summary>
	Quaternion RotationForCurrentValue {
		get {
			return Quaternion.Euler(EulerForCurrentValue);
		}
	}

	#endregion


	#region Tracking Data

	float CurrentValue;

	float LastValue;
	float LerpT;
	Quaternion LerpStartValue;
	float LerpStartFraction;
	Vector3 Velocity;
	float ValueVelocity;

	#endregion


	#region Monobehaviour

	void OnEnable() {
		transform.rotation = RotationForCurrentValue;
	}

	void Update() {
		switch ( AnimationMode ) {
		case AnimationType.Instant:
			if ( LastValue != Value ) {
				CurrentValue = Value;
				LastValue = Value;

				transform.rotation = RotationForCurrentValue;
			}
			break;

		case AnimationType.Lerp:
			//Handle Animation without breaking out of bounds.
			if ( !StayInBounds ) {
				if ( LastValue != Value ) {
					LastValue = Value;
					// Starting from the current rotation lets a new Value retarget smoothly
					// mid-animation.
					LerpStartValue = transform.rotation;
					LerpT = 0;
				}

				if ( LerpT < 1f ) {
					// A LerpTime of 0 makes LerpT infinite, so the lerp finishes in one frame.
					LerpT += Time.deltaTime / LerpTime;

					// Quaternion.Lerp takes the shortest path between the two orientations, which
					// need not pass through the Min to Max range; the bounded branch interpolates
					// the fraction instead. LerpT may pass 1 on the last frame, and Lerp clamps
					// it.
					transform.rotation = Quaternion.Lerp( LerpStartValue, RotationForCurrentValue, LerpT );
				}
			}
			//Handle Animation keeping inside the bounds
			else {
				if ( LastValue != Value ) {
					LastValue = Value;
					LerpStartFraction = CurrentValue;
					LerpT = 0;
				}

				if ( LerpT < 1f ) {
					LerpT += Time.deltaTime / LerpTime;
					CurrentValue = Mathf.Lerp( LerpStartFraction, Value, LerpT );

					transform.rotation = Quaternion.Euler( MinRotation + (MaxRotation - MinRotation) * CurrentValue );
				}
			}
			break;

		case AnimationType.SmoothDamp:
			//Handle Animation without breaking out of bounds.
			if ( !StayInBounds ) {
				// Each axis takes its own shortest angle, so the path may leave the Min to Max
				// range.
				Vector3 currRot = transform.rotation.eulerAngles;
				Vector3 targetRot = EulerForCurrentValue;

				currRot.x = Mathf.SmoothDampAngle(
					currRot.x,
					targetRot.x,
					ref Velocity.x,
					SmoothDampTime );
				currRot.y = Mathf.SmoothDampAngle(
					currRot.y,
					targetRot.y,
					ref Velocity.y,
					SmoothDampTime );
				currRot.z = Mathf.SmoothDampAngle(
					currRot.z,
					targetRot.z,
					ref Velocity.z,
					SmoothDampTime );

				transform.rotation = Quaternion.Euler( currRot );
			}
			//Handle Animation keeping inside the bounds
			else {
				// Damping the fraction keeps the rotation on the Min to Max interpolation.
				CurrentValue = Mathf.SmoothDamp(
					CurrentValue,
					Value,
					ref ValueVelocity,
					SmoothDampTime );

				transform.rotation = Quaternion.Euler( MinRotation + (MaxRotation - MinRotation) * CurrentValue );
			}
			break;
		}
	}

	#endregion
}
