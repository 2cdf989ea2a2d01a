// Stand-in for Unity Test Tools (UnityTest): the component that marks an integration test in a scene.
using UnityEngine;

namespace UnityTest
{
	public class TestComponent : MonoBehaviour
	{
	}
}
