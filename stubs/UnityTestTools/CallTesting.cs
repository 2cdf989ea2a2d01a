// Stand-in for Unity Test Tools (UnityTest): a component that, once enabled, ends the scene's test with its method.
using UnityEngine;

namespace UnityTest
{
	public class CallTesting : MonoBehaviour
	{
		public enum Method
		{
			Pass,
			Fail
		}

		public Method methodToCall;

		void Update()
		{
			if (methodToCall == Method.Pass)
			{
				IntegrationTest.Pass();
			}
			else
			{
				IntegrationTest.Fail();
			}
			enabled = false;
		}
	}
}
