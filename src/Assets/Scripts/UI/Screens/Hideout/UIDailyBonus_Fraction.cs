/*
 * Drives the five-day daily bonus popup from UI_DailyBonus events. UpdateUI writes the day
 * numbers, the rewards for the current tier, the day states and the claim or close button from
 * DailyBonusData. When a claim starts, the claim button is disabled. When a claim succeeds, a
 * coroutine waits for the active day panel's claim animation and then replaces the claim button
 * with a highlighted close button. Handlers are attached in Start and removed in OnDestroy.
 */
using Foundation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Happy.Messages;
using Happy.UI;
using Zenject;

namespace Crashers.FractionReplacements
{
	public class UIDailyBonus_Fraction : MonoBehaviour
	{
		public UI_DailyBonus UI_DailyBonus;
		
		public UIDailyBonus_DayPanel_Fraction[] Days;
	
		public HappyButton ClaimButton;
		public HappyButton CloseButton;
		
		public bool AlignClaimButtonWithDayPanel = false;

		public void Start() 
		{
			// Disconnecting first keeps a repeated Start from adding each handler twice, since
			// removing a handler that is not attached does nothing.
			DisconnectEvents();
            ConnectEvents();
            
            // Update UI because we might miss a message dispatched earlier
            if (UI_DailyBonus.DailyBonusData != null) 
			{
				UpdateUI();
			}
			
			ClaimButton.Highlight( true );
		}
		
		public void OnDestroy()
		{
			DisconnectEvents();
		}
		
		private void ConnectEvents()
		{
			UI_DailyBonus.OnDailyBonusChanged += UpdateUI;
			UI_DailyBonus.OnStreakLost += ShowStreakLostPopup;
			UI_DailyBonus.OnDailyBonusClaimed += ShowClaimAnimation;
			UI_DailyBonus.OnDailyBonusClaimStarted += DisableClaimButton;
		}
		
		private void DisconnectEvents()
		{
			UI_DailyBonus.OnDailyBonusChanged -= UpdateUI;
			UI_DailyBonus.OnStreakLost -= ShowStreakLostPopup;
			UI_DailyBonus.OnDailyBonusClaimed -= ShowClaimAnimation;
			UI_DailyBonus.OnDailyBonusClaimStarted -= DisableClaimButton;
		}

		public void UpdateUI()
		{
			DailyBonusData dailyBonusData = UI_DailyBonus.DailyBonusData;
			
			UpdateDayNumbers();
			// Days and the reward list must each have at least five entries, because indexes 0 to
			// 4 are read without checks.
			UpdateRewards( UI_DailyBonus.GetRewardsForTier( dailyBonusData.Tier ) );
			UpdateDayStates( dailyBonusData );
			UpdateClaimButton( dailyBonusData );
			UpdateCloseButton( dailyBonusData );
		}
		
		private void UpdateDayNumbers()
		{
			for( int i = 0; i < 5; i++ )
			{
				Days[ i ].SetDay( i );
			}
		}
		
		private void UpdateRewards( List<DropTableData> rewards )
		{
			for( int i = 0; i < 5; i++ )
			{
				DropTableData reward = rewards[i];
				Days[ i ].SetReward( reward );
			}
		}
		
		/// <summary>
		/// data.Day must lie in 0 to 4. With Day 2, panels 0 and 1 are claimed, panel 2 is active,
		/// and panels 3 and 4 are future.
		/// </summary>
		private void UpdateDayStates( DailyBonusData data )
		{
			// Passed Earlier
			for( int i = 0; i < data.Day; i++ )
			{
				Days[ i ].SetClaimed();
			}
			
			// Today
			Days[ data.Day ].SetActive();
			
			// Future
			for( int i = data.Day + 1; i < 5; i++ )
			{
				Days[ i ].SetFuture();
			}
		}
		
		public void UpdateClaimButton( DailyBonusData data )
		{
			// It is the responsibility of the visual brand to text-localize the claim button

			if( AlignClaimButtonWithDayPanel )
			{
				// Only X follows today's panel; the button keeps its own Y.
				float claimButtonXPositionNormal = Days[data.Day].GetComponent<RectTransform>().anchoredPosition.x;
				float claimButtonYPosition = ClaimButton.GetComponent<RectTransform>().anchoredPosition.y;
				ClaimButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(claimButtonXPositionNormal, claimButtonYPosition);
			}

			// The claim and close buttons follow CanClaim in opposite ways, so exactly one of them
			// shows after UpdateUI.
			ClaimButton.gameObject.SetActive( data.CanClaim );
		}
			
		private void DisableClaimButton()
		{
			// Set when a claim starts so the button cannot be pressed again while the claim is in
			// progress; nothing in this class enables it again.
			ClaimButton.interactable = false;
		}
		
		public void UpdateCloseButton( DailyBonusData data )
		{
			CloseButton.gameObject.SetActive( !data.CanClaim );
		}
		
		private void ShowClaimAnimation(DailyBonusClaimMsg.Success message)
		{
			// The coroutine runs through TaskManager under an empty name and yields on the panel's
			// Task through WaitInCoroutine.
			TaskManager.StartRoutine( Co_ShowClaimAnimationAndClose(message), string.Empty );
		}
		
		private IEnumerator Co_ShowClaimAnimationAndClose(DailyBonusClaimMsg.Success message)
		{
			// for now, there's only one day panel that responds to a claim
			UIDailyBonus_DayPanel_Fraction activeDayPanel = Days[UI_DailyBonus.DailyBonusData.Day];
			
			// play claim animation
			yield return activeDayPanel.Claim(message.Reward).WaitInCoroutine();
			
			// animation finished, show continue button
			ClaimButton.gameObject.SetActive( false );
			CloseButton.gameObject.SetActive( true );
			CloseButton.Highlight( true );
		}
		
		public void ShowStreakLostPopup()
		{
		}
	}
}
