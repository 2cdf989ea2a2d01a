/*
 * Restarts the game from a static call by creating a temporary MonoBehaviour on a new root
 * GameObject. That object resets TaskManager and destroys every root object except those holding a
 * GameSparksUnity, IFacebook or TaskManager component, and except itself. It then loads scene
 * index 0. Children go with their destroyed roots.
 */
#define FEEDBACK_LOG_ENABLED

namespace Crashers
{
    using UnityEngine.SceneManagement;
	using System.Collections.Generic;
	using UnityEngine;
	using Facebook.Unity;
	using Foundation;

	public class RestartManager
	{
		public static void RestartGame()
		{
			// A MonoBehaviour is needed so that Destroy can be called on the other objects.
			GameRestarter restarter = new GameObject ().AddComponent<GameRestarter>();
			restarter.RestartGame ();
		}

		private class GameRestarter : MonoBehaviour {

			public void RestartGame()
			{
				Debug.Log ("restarting ...");
				TaskManager.Reset ();

				List<GameObject> goToDelete = new List<GameObject>();
				GameObject[] rootGObject = GameObject.FindObjectsOfType<GameObject>();
				foreach (GameObject gObject in rootGObject)
				{
					// Only roots are collected, because destroying a root also removes its
					// children.
					if (gObject.transform.parent == null && IsDestructible (gObject))
					{
						goToDelete.Add (gObject);
					}
				}
				// The restarter's own new object is also a root with no protected component, so it
				// has to be taken out of the list by hand.
				goToDelete.Remove (gameObject);
				while (goToDelete.Count > 0)
				{
					Destroy (goToDelete [0]);
					goToDelete.RemoveAt (0);
				}
				// Loads build index 0, the first scene in the build settings.
				SceneManager.LoadScene (0);
				Debug.Log ("restarted");
			}

			private bool IsDestructible (GameObject gameObject)
			{
				//protect Singleton objects
				if (gameObject.GetComponent<GameSparksUnity> () != null)
					return false;
				if (gameObject.GetComponent<IFacebook> () != null)
					return false;
				if (gameObject.GetComponent<TaskManager>() != null)
					return false;

				return true;
			}
		}
	}
}
