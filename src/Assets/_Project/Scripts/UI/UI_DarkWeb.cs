/*
 * Hosts dark web tabs from a serialized container list, showing one page at a time by enum index
 * and hiding every tab when the screen hides.
 */
namespace Crashers
{
	using System.Collections.Generic;
	using Assets.IUnified;
	using UI;
	using UI.DarkWeb;
	using UnityEngine;
	using Foundation;
	using Zenject;
	using Happy.Messages;

	public class UI_DarkWeb : UIScreen
	{
		private IList<IUITab> InterfacesDelegate;

		[SerializeField]
		private List<IUITabContainer> _darkWebPages;

		private IUITab CurrentPage;
		
		[Inject] private IAudioController AudioController = default;
		[Inject] private IHappyMessengerHub MessageHub = default;
		[Inject] private UserAccount UserAccount = default;

		/// <summary>
		/// The adapter is built on first access and exposes the serialized containers as IUITab;
		/// the setter converts a tab list back into containers.
		/// </summary>
		private IList<IUITab> DarkWebPages
		{
			get
			{
				if (InterfacesDelegate == null)
				{
					InterfacesDelegate = new IUnifiedContainers<IUITabContainer, IUITab>(() => _darkWebPages);
				}
				return InterfacesDelegate;
			}
			set => _darkWebPages = value.ToContainerList<IUITabContainer, IUITab>();
		}

		[FractionFunction]
		public void ShowPage(DarkWebPages page)
		{
			// On the first call no page is tracked yet, so every tab is hidden; later calls hide
			// only the previous page.
			if (CurrentPage != null)
			{
				CurrentPage.Hide();
			}
			else
			{
				HideTabs();
			}
			// The enum value is used as the list index, so the inspector order must match
			// DarkWebPages.
			CurrentPage = DarkWebPages[(int)page];
			CurrentPage.Show();
		}
		[FractionFunction]
		public PowerUpsBro GetPowerUpsBroPage()
		{
			var page = Crashers.DarkWebPages.Powerups;
			// as yields null if the tab at that index is of another type.
			return DarkWebPages[(int)page] as PowerUpsBro;
		}
		[FractionFunction]
		public SelloutBiz GetSelloutBizPage()
		{
			var page = Crashers.DarkWebPages.Sponsors;
			return DarkWebPages[(int)page] as SelloutBiz;
		}
		public override void Show()
		{
			base.Show();
		}

		public override Task Hide()
		{
			// CurrentPage is kept here, so the next ShowPage hides only that page.
			HideTabs();
			return base.Hide();
		}

		public void GoBack()
		{
			MessageHub.Publish(new GotoLastGSMState(this, LoadingScreenId.None));
		}

		private void HideTabs()
		{
			foreach (var page in DarkWebPages)
			{
				page.Hide();
			}
		}
	}
}
