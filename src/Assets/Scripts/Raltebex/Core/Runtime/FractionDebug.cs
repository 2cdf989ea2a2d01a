/*
 * Exposes a script function that pauses the Unity editor at the end of the current frame through
 * Debug.Break.
 */
using UnityEngine;

namespace Raltebex
{
	public static class DebugFunctions
	{
		[FractionFunctionAttribute(Category = "Debug")]
		public static void PauseEditor()
		{
            Debug.Break();
		}
	}
}
