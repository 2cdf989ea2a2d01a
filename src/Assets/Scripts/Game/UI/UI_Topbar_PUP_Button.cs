/*
 * Shows one icon per power-up category in the top bar. An icon is gold when the account has at
 * least one active power-up of that category and silver otherwise. Init runs after injection,
 * subscribes to successful power-up purchase messages and draws the first state; each such message
 * redraws it. OnDestroy unsubscribes using the stored token.
 */
using System;
using System.Collections.Generic;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class UI_Topbar_PUP_Button : MonoBehaviour
	{
		[Inject] IHappyMessengerHub MessageHub;
		[Inject] UserAccount UserAccount;

		public HappySpriteSelector[] CategorySelector;

		private HappyMessageSubscriptionToken PowerupUpdateSubscription;

		// Order: Silver, Gold
		private string[,] ICON_IDS = new string[,] { 
			{"DW_Powerup_Category_Impact_Silver", "DW_Powerup_Category_Impact_Gold"},
			{"DW_Powerup_Category_Ped_Silver", "DW_Powerup_Category_Ped_Gold"},
			{"DW_Powerup_Category_Drive_Silver", "DW_Powerup_Category_Drive_Gold"} };

		private void ConnetEvents()
		{
			PowerupUpdateSubscription = MessageHub.Subscribe<BuyPowerUpMsg.Success>(SetUI);
		}

		private void DisconnetEvents()
		{
			MessageHub.Unsubscribe<BuyPowerUpMsg.Success>(PowerupUpdateSubscription);
		}

		private void OnDestroy()
		{
			DisconnetEvents();
		}

		[PostInject]
		private void Init()
		{
			ConnetEvents();
			SetUI(null);
		}

		/// <summary>
		/// The message argument isn't used; state comes from UserAccount.ActivePowerUps. Selector
		/// index i matches category i + 1 and row i of ICON_IDS, which has rows for categories 1 to
		/// 3. E.g. active power-ups in categories 1, 1 and 3 make the first and third icons gold
		/// and the second silver.
		/// </summary>
		public void SetUI(BuyPowerUpMsg.Success obj)
		{
			if(UserAccount == null)
			{
				return;
			}

			// Counts are collected per category, but only whether a category is present is used
			// below.
			var count = new Dictionary<int, int>();
			foreach(var currentPowerup in UserAccount.ActivePowerUps)
			{
				if(count.ContainsKey(currentPowerup.Category))
				{
					count[currentPowerup.Category]++;
				}
				else
				{
					count[currentPowerup.Category] = 1;
				}
			}

			for(int i = 0; i < CategorySelector.Length; ++i)
			{
				var curCategory = i + 1;
				if(count.ContainsKey(curCategory))
				{
					CategorySelector[i].SetInstant(ICON_IDS[i, 1]);
				}
				else
				{
					CategorySelector[i].SetInstant(ICON_IDS[i, 0]);
				}
			}
		}
	}
}
