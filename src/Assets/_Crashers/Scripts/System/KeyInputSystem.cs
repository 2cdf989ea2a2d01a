/*
 * Sends the Escape key to the most recently registered back button handler, which sits at index 0,
 * unless a tutorial is running.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class KeyInputSystem : ITickable
	{
		List<BackButtonLogic> m_backButtonStack = new List<BackButtonLogic>();

	    public KeyInputSystem()
	    {
	    }

		public void RegisterBackButtonLogic( BackButtonLogic logicToRegister )
		{
			m_backButtonStack.Insert(0, logicToRegister);
		}

		public void UnregisterBackButtonLogic( BackButtonLogic logicToUnregister )
		{
			// List.Remove drops only the first match, so a handler registered twice needs two
			// unregister calls.
			m_backButtonStack.Remove(logicToUnregister);
		}
		
		public void Tick()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && TutorialEntry.IsAnyTutorialRunning() == false && m_backButtonStack.Count > 0)
			{
				m_backButtonStack[0].Execute();
			}
		}
	}
}
