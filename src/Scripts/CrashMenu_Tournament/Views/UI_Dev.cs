/*
 * Developer popup made of tabs. Showing it hides every tab and then shows the default one, ShowTab
 * switches to a tab by index, and CloseDevUI closes the popup and pops the current game state.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Crashers.GameStates;
using Happy.Messages;
using Happy.Lives.Messages;
using Happy.Packages.Messages;
using Happy.ApplicationStates.Messages;
using Foundation;
using Happy.Feedback_;
using Assets.IUnified;

namespace Crashers.UI
{
	public class UI_Dev : UIPopupBase
	{
		private IList<IUITab> InterfacesDelegate;
		[Inject] IHappyMessengerHub MessengerHub;

		[SerializeField] private List<IUITabContainer> _availableTabs;
		
		public IList<IUITab> AvailableTabs
		{
			get
			{
				// Wrapped lazily; the lambda reads _availableTabs on every access, so a list set
				// later through the setter is still seen.
				if(InterfacesDelegate == null)
				{
					InterfacesDelegate = new IUnifiedContainers<IUITabContainer, IUITab>(() => _availableTabs); 
				}
				return InterfacesDelegate;
			}
			set 
			{ 
				// Converts the given tabs back into the serialized container list.
				_availableTabs = Assets.IUnified.CollectionExtensions.ToContainerList<IUITabContainer, IUITab>(value);
			}
		}

		[SerializeField] private IUITabContainer DefaultTab; 

        IUITab CurrentTab;

		[Inject] IGameStateMachine<GameStateId> GSM;

		public override void Show()
		{
			HideAllTabs();
			
            DefaultTab.Result.Show();
			base.Show();
		}

		public void ShowTab(int availableTabIndex)
		{
			HideAllTabs();
			AvailableTabs[availableTabIndex].Show(); 
		}

		private void HideAllTabs()
		{
			foreach(IUITab UITab in AvailableTabs)
			{
				UITab.Hide();
			}
		}

		public override Foundation.Task Hide ()
		{
			HideAllTabs();
			return base.Hide ();
		}

		public void CloseDevUI()
		{
			Close();
			// The popup is closed before the game state is popped.
			GSM.PopState();
		}		
	}
}
