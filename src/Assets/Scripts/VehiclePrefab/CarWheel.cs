/*
 * Wheel car part whose rough box collider follows its broken state. Breaking turns the collider
 * off and resetting turns it on, and enabling a broken wheel turns it back on before the base part
 * is enabled. Each LateUpdate it also feeds scroll speeds to its renderer's material.
 */
using UnityEngine;

namespace Crashers
{
	public sealed class CarWheel : CarPart
	{

		public bool scrolling_tex;
		[Range (-200, 200)]
		public float scrollingXRate;
		[Range (-200, 200)]
		public float scrollingYRate;
		public BoxCollider RoughWheelCollider;
		public float WheelRadius;
		private bool isPowered;
		private Quaternion rotation;
		private Renderer renderer;

		public bool IsPowered {
			get
			{
				return isPowered;
			}
		}

		public override void Setup ()
		{
			// A wheel counts as powered only when its object name contains Rear, and this is set
			// before the base setup runs.
			isPowered = name.Contains ("Rear");
			
			base.Setup ();
			renderer = GetComponent<Renderer> ();
		}

		public void ActivateCollider ()
		{
			RoughWheelCollider.enabled = true;
		}

		public void DeactivateCollider ()
		{
			RoughWheelCollider.enabled = false;
		}

		public override void Enable (Rigidbody parent)
		{
			if (IsBroken) {
				ActivateCollider ();
			}
			base.Enable (parent);
		}

		public override void BreakCarPart ()
		{
			if (RoughWheelCollider.enabled) {
				DeactivateCollider ();
			}
			base.BreakCarPart ();
		}

		public override void ResetElement ()
		{
			ActivateCollider ();
			base.ResetElement ();
		}


		void Awake ()
		{
			rotation = transform.parent.rotation;
		}

		void LateUpdate ()
		{
			// Nothing happens without a Renderer. A scrolling, unbroken wheel uses scrollingYRate
			// when it is non-zero. Otherwise it uses the parent's local X angle as the Y speed and
			// takes the parent rotation's y and w with x and z zeroed. All other wheels get both
			// speeds set to 0.
			if (renderer) {
				if (scrolling_tex && !IsBroken) {
					if (scrollingYRate != 0) {
						renderer.material.SetFloat ("_YScrollSpeed", scrollingYRate);
					} else {
						
						renderer.material.SetFloat ("_YScrollSpeed", transform.parent.localEulerAngles.x);
						rotation = transform.parent.rotation;
						rotation.x = 0f;
						rotation.y = transform.parent.rotation.y;
						rotation.z = 0;
						transform.rotation = rotation;
					}
				} else {
					renderer.material.SetFloat ("_XScrollSpeed", 0);
					renderer.material.SetFloat ("_YScrollSpeed", 0);
				}
			}
		}
	}
}
