/*
 * Base component holding the script behaviour, serialized but hidden from the inspector.
 */
using UnityEngine;

namespace Raltebex
{
	public abstract class RuntimeBase : MonoBehaviour
	{
		[HideInInspector] public FractionObject ScriptBehaviour;
	}
}
