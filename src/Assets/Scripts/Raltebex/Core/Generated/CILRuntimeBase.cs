/*
 * Concrete runtime component; the empty menu path hides it from Add Component.
 */
using UnityEngine;

namespace Raltebex
{
	[AddComponentMenu("")]
	public class CILRuntimeBase : RuntimeBase
	{
	}
}
