/*
 * Lets a back-key press click a chosen button. Instances register themselves with the injected
 * KeyInputSystem. AUTOMATIC ones register right after injection and unregister when destroyed.
 */
using UnityEngine;
using Happy.UI;
using Zenject;

namespace Crashers
{
	public class BackButtonLogic : MonoBehaviour
	{
		[SerializeField]
		private HappyButton m_buttonToTrigger;

		[SerializeField]
		private BackButtonRegistrationType m_registrationType;

		[Inject]
		private KeyInputSystem KeyInputSystem;

		public void Register()
		{
			KeyInputSystem.RegisterBackButtonLogic (this);
		}

		public void Unregister()
		{
			KeyInputSystem.UnregisterBackButtonLogic (this);
		}

		public void Execute()
		{
			if (m_buttonToTrigger == null) 
			{
				return;
			}

			// Does nothing without a button, and clicks only while the button reports itself
			// interactable.
			if (m_buttonToTrigger.IsInteractable ()) 
			{
				m_buttonToTrigger.onClick.Invoke ();
			}
		}

		[PostInject]
		private void Initialize()
		{
			if (m_registrationType == BackButtonRegistrationType.AUTOMATIC) 
			{	
				Register ();
			}
		}

		private void OnDestroy()
		{
			if (m_registrationType == BackButtonRegistrationType.AUTOMATIC) 
			{	
				Unregister ();
			}
		}
	}
}
