/*
 * Supplies time, frame delta and fixed delta as floats.
 */
using UnityEngine;

namespace Crashers
{
	public interface ITimeProvider
	{
		float Time { get; }

		float DeltaTime { get; }

		float FixedDeltaTime { get; }
	}
}
