// Stand-in for Unity (UnityEngine), for the stand-ins of outside SDKs: the hidden object an SDK keeps its state,
// listeners and test hook on (it survives scene loads; UnityEngine.StandIn.Player.Reset, which destroys every object,
// starts the SDK afresh), and its callbacks, answered on a later frame as the SDKs' own are.
using System;
using System.Collections;

namespace UnityEngine.StandIn
{
	public static class SdkObject
	{
		// The SDK's object kept in instance, or, once that is destroyed or was never made, a new hidden one named so.
		public static T Get<T>(ref T instance, string name) where T : MonoBehaviour
		{
			if (instance == null)
			{
				GameObject go = new GameObject(name);
				go.hideFlags = HideFlags.HideInHierarchy;
				Object.DontDestroyOnLoad(go);
				instance = go.AddComponent<T>();
			}
			return instance;
		}

		// The action on the SDK's object, on the next frame.
		public static void Later<T>(T sdk, Action<T> action) where T : MonoBehaviour
		{
			sdk.StartCoroutine(NextFrame(() => action(sdk)));
		}

		static IEnumerator NextFrame(Action action)
		{
			yield return null;
			action();
		}
	}
}
