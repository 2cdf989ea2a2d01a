/*
 * Asset of camera shake tuning: position and rotation intensity, transition and shake time, and
 * per-axis scales. Range only limits the inspector sliders.
 */
using System;
using UnityEngine;

namespace Crashers
{
	public class CameraShakeSettings : ScriptableObject
	{
		[Range(0.0f, 1.0f)]
		public float positionIntensity;
		[Range(0.0f, 1.0f)]
		public float rotationIntensity;
		[Range(0.0f, 1.0f)]
		public float transitionTime;
		public float shakeTime;
		[Range(0.0f, 1.0f)]
		public float xScale = 1.0f;
		[Range(0.0f, 1.0f)]
		public float yScale = 1.0f;
	}
}
