/*
 * Drives the in-race HUD from a UI_Ingame model. PostInject wires the event handlers and sets the
 * car icons. Race-state and timing events fire animator triggers and sounds, and Update polls the
 * model each frame to redraw the countdown rev meter, the shift indicator, the impact-force bars
 * and the floating pedestrian cash label. Event handlers and per-frame code share a few fields,
 * such as the bonus-diff timers and forceImpactBarAnimation, which events set and Update consumes.
 * Setup, raised through UI_Ingame.OnSetup, colours the pips and subscribes to dialogue messages.
 * OnDestroy unhooks both.
 */
using Happy.UI;
using Happy.Sound;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Happy.Localization;

namespace Crashers
{
	public class UIIngame_Fraction :  MonoBehaviour
	{
		[SerializeField] private ImpactForceMeter ImpactForceMeter;
		[SerializeField] private HappySpriteSelector PlayerIFCarImage;
		[SerializeField] private HappySpriteSelector OpponentIFCarImage;

		public Animator  MainAnimator;

		public Animator leftLaneAnimator;
		public Animator rightLaneAnimator;

		public CanvasGroup RevMeterCanvasGroup;
		public HappyButton ButtonSkipIntro;
		public GameObject SteerLeftControls;
		public GameObject SteerRightControls;

		public Animator CountDownAnimator;

		/// <summary>
		/// Raw steam launcher values at which the indicator reads 0 and 1, used by
		/// SteamLauncherValueToSteamLauncherIndicatorValue.
		/// </summary>
		public float LaunchIndicatorStartRange;
		public float LaunchIndicatorEndRange;
		public UIRotateByValue_Fraction LaunchIndicatorNeedle;
		public HappyText PlayerImpactForceLabel;
		public HappyText PlayerSpeedText;
		public HappySlider PlayerImpactForceSlider;
		public HappySlider EnemyImpactForceSlider;

		public HappySlider PlayerImpactForceDiffSlider;
		public HappySlider EnemyImpactForceDiffSlider;

		public UIRotateByValue_Fraction ActionMomentNeedle;

		public Animator GearCroissantIndicator;

		public HappyText PlayerIF;
		public HappyText EnemyIF;

		public Animator BadStartFeedback;
		public Animator GoodStartFeedback;
		public Animator GreatStartFeedback;
		public Animator GoodShiftFeedback;
		public Animator GreatShiftFeedback;
		public Animator EarlyShiftFeedback;
		public Animator LateShiftFeedback;
		public Animator GetReadyFeedback;
		public Animator ShiftNowFeedback;

		public Animator BloodFXAnimator;
		public Animator DirtFXAnimator;

		public Animator OpponentActionMomentAnimator;

		/// <summary>
		/// Its alpha, driven by PedCashRewardAnimator, decides whether UpdatePedCashReward moves
		/// the label: while it is above zero the label follows the pedestrian and drifts upward.
		/// </summary>
		public CanvasGroup PedCashRewardTxt;
		/// <summary>
		/// Fetched lazily from PedCashRewardTxt on first use.
		/// </summary>
		private RectTransform PedCashRewardRect;
		public Animator PedCashRewardAnimator;
		public HappySpriteSelector OpponentCarImage;

		public GameObject DevPanel;

		/// <summary>
		/// Holds the rev meter pip animators; InitSteamLauncher and UpdateSteamLauncher treat the
		/// order of AnimatorIds as pip order, with index 0 as the lowest pip.
		/// </summary>
		public ExternalAnimatorDictionary LaunchFeedbackDictionaries;

		// Injected Vars
		[Inject] private UI_Ingame UI_Ingame;
		[Inject] private IDevSettings DevSettings;
		[Inject] private IAudioController AudioController;
		[Inject] private UserAccount UserAccount;

		#region Pedestrian Cash Reward Vars
		/// <summary>
		/// World position of the last pedestrian hit; its z is recomputed every frame from the
		/// camera.
		/// </summary>
		private Vector3 lastPedPos;
		/// <summary>
		/// Depth offset of that pedestrian from the camera at the moment of the hit.
		/// </summary>
		private float zDif;
		/// <summary>
		/// Upward drift of the cash label in reference pixels, reset on each new reward.
		/// </summary>
		private float yAdd = 0f;
		#endregion

		#region Injections

		[Inject] private Happy.Messages.IHappyMessengerHub MessengerHub;
		/// <summary>
		/// Set in Setup and released in OnDestroy.
		/// </summary>
		private Happy.Messages.HappyMessageSubscriptionToken DialogueToken;

		#endregion

		// Starting move blocking time after steam launch
		public float PostStartActionMomentInputBlockTime = 1.0f;

		/// <summary>
		/// Seconds the bonus-diff timers take to fall from 1 to 0 in UpdateImpactForceBar.
		/// </summary>
		public float ActionMomentDiffIndicatorTime = 0.5f;

		/// <summary>
		/// Running bonus totals, stored negated; each is paired with a timer that bonus events set
		/// to 1 and UpdateImpactForceBar runs down to 0.
		/// </summary>
		private float CurrentActionMomentDiff;
		private float CurrentActionMomentDiffIndicatorTime;

		private float CurrentAIActionMomentDiff;
		private float CurrentAIActionMomentDiffIndicatorTime;

		private float CurrentActionMomentBlockTime;

		/// <summary>
		/// Counts countdown light switches: values 0 to 3 select Three, Two, One and Go, higher
		/// values match no case, and nothing in this class resets it.
		/// </summary>
		private int LightStateIndex = 0;

		/// <summary>
		/// Last value from CalculateIndicator, compared each frame so work happens only when the
		/// band changes.
		/// </summary>
		private GearShiftDistanceIndicator CurrentActionMomentIndicator;

		[PostInject]
		private void PostInject()
		{
			// Removing before adding keeps handlers from being attached twice if this runs again;
			// removing a handler that is not attached does nothing.
			DisconnectEvents();
			ConnectEvents();
			// Lane steering buttons appear only when pedestrians are enabled.
			SteerLeftControls.SetActive(DevSettings.PedestriansEnabled);
			SteerRightControls.SetActive(DevSettings.PedestriansEnabled);

			// Each missing link logs and returns early, leaving the later icons unchanged; the
			// player icon is set before the race data is checked.
			if(UserAccount.CurrentCar == null)
			{
				Debug.LogError("CRAS-10071 CurrentCar " + UserAccount.CurrentCar);
				return;
			}
			PlayerIFCarImage.IconId = UserAccount.CurrentCar.AssetId + "_S";

			if(UserAccount.SelectedRaceData == null)
			{
				Debug.LogError("CRAS-10071 SelectedRaceData " + UserAccount.SelectedRaceData);
				return;
			}

			if(UserAccount.SelectedRaceData.Opponent == null)
			{
				Debug.LogError("CRAS-10071 Opponent " + UserAccount.SelectedRaceData.Opponent);
				return;
			}

			if(UserAccount.SelectedRaceData.Opponent.CarConfig == null)
			{
				Debug.LogError("CRAS-10071 CarConfig " + UserAccount.SelectedRaceData.Opponent.CarConfig);
				return;
			}
			OpponentIFCarImage.IconId = UserAccount.SelectedRaceData.Opponent.CarConfig.AssetId + "_S";
		}

		private void ConnectEvents()
		{
			UI_Ingame.OnRaceStateChanged += UI_Ingame_OnRaceStateChanged;
			UI_Ingame.OnSteamLauncherLaunched += UI_Ingame_OnSteamLauncherLaunched ;
			UI_Ingame.OnActionMomentTriggered += UI_Ingame_OnActionMomentTriggered;
			UI_Ingame.OnAIImpactForceBonus += UI_Ingame_OnAIImpactForceBonus;
			UI_Ingame.OnAIActionMomentTriggered += UI_Ingame_OnAIActionMomentTriggered;
			UI_Ingame.OnNextTrafficLightSwitchedOff += UI_Ingame_OnNextTrafficLightSwitchedOff;
			UI_Ingame.OnPedestrianHit += UI_Ingame_OnPedestrianHit;
			UI_Ingame.OnImpactForceBonus += UI_Ingame_OnImpactForceBonus;
			UI_Ingame.OnSetup += Setup;
			UI_Ingame.OnPedestrianCashReward += UI_Ingame_OnPedestrianCashReward;
		}

		private void DisconnectEvents()
		{
			UI_Ingame.OnRaceStateChanged -= UI_Ingame_OnRaceStateChanged;
			UI_Ingame.OnSteamLauncherLaunched -= UI_Ingame_OnSteamLauncherLaunched ;
			UI_Ingame.OnActionMomentTriggered -= UI_Ingame_OnActionMomentTriggered;
			UI_Ingame.OnAIImpactForceBonus -= UI_Ingame_OnAIImpactForceBonus;
			UI_Ingame.OnAIActionMomentTriggered -= UI_Ingame_OnAIActionMomentTriggered;
			UI_Ingame.OnNextTrafficLightSwitchedOff -= UI_Ingame_OnNextTrafficLightSwitchedOff;
			UI_Ingame.OnPedestrianHit -= UI_Ingame_OnPedestrianHit;
			UI_Ingame.OnImpactForceBonus -= UI_Ingame_OnImpactForceBonus;
			UI_Ingame.OnSetup -= Setup;
			UI_Ingame.OnPedestrianCashReward -= UI_Ingame_OnPedestrianCashReward;
		}

		private void OnDestroy()
		{
			DisconnectEvents();
			MessengerHub.Unsubscribe<DialogueShownMessage>(DialogueToken);
		}

		private void UI_Ingame_OnAIActionMomentTriggered (GearShiftTiming obj)
		{
		}

		private void UI_Ingame_OnImpactForceBonus(float arg1, ImpactForceSource arg2)
		{
			// Adds the new bonus, negated, to what remains of the previous one scaled by the
			// remaining timer: a previous -20 with the timer at 0.5 plus a bonus of 10 gives -10 +
			// -10 = -20. With the timer at 0 the old value drops out.
			CurrentActionMomentDiff = -arg1 + CurrentActionMomentDiff * CurrentActionMomentDiffIndicatorTime;
			CurrentActionMomentDiffIndicatorTime = 1;
		}

		/// <summary>
		/// Maps a world point to a 1920x1080 reference canvas: on a 1280x720 screen, a point
		/// projected to pixel (640, 360) becomes (960, 540). Depth is zeroed so the result can be
		/// used as an anchored position.
		/// </summary>
		private Vector3 getScreenPos(Vector3 worldPos){
			Vector3 pedScreenPos = Camera.main.WorldToScreenPoint(worldPos);
			pedScreenPos.x = pedScreenPos.x/Screen.width;
			pedScreenPos.y = pedScreenPos.y/Screen.height;
			pedScreenPos.x = pedScreenPos.x*1920;
			pedScreenPos.y = pedScreenPos.y*1080;
			pedScreenPos.z = 0;

			return pedScreenPos;
		}

		private void UI_Ingame_OnPedestrianCashReward(Vector3 screenPos)
		{
			// The parameter is used as a world position: it is projected below and its z is
			// compared with the camera's.
			lastPedPos = screenPos;
			// Keeping the depth offset lets UpdatePedCashReward hold the same distance to the
			// camera as the camera moves.
			zDif = lastPedPos.z - Camera.main.transform.position.z;
			yAdd = 0f;

			Vector3 pedScreenPos = getScreenPos(lastPedPos);

			if(PedCashRewardRect == null){
				PedCashRewardRect = PedCashRewardTxt.GetComponent<RectTransform>();
			}
			PedCashRewardRect.anchoredPosition = pedScreenPos;

			PedCashRewardAnimator.SetTrigger("PedHit");
		}

		private void UI_Ingame_OnPedestrianHit()
		{
			BloodFXAnimator.SetTrigger("In1");
		}

		private void Setup()
		{
			InitSteamLauncher();

			// Subscribed here, after setup, rather than in PostInject; the token is released in
			// OnDestroy.
			DialogueToken = MessengerHub.Subscribe<DialogueShownMessage>(highLightTutorial);

			// When the countdown animator's state behaviour reports its action finished, the
			// countdown object is hidden.
			StateEnteredFinishableAction feedback = CountDownAnimator.GetBehaviour<StateEnteredFinishableAction>();
			if (feedback != null) {
				feedback.FinishableAction = new FinishableAction ();
				feedback.FinishableAction.EventActionFinished += () => {
					CountDownAnimator.gameObject.SetActive(false);
				};
			}
		}

		private void highLightTutorial(DialogueShownMessage msg){
			// Each of the two tutorial prompts highlights one lane with a sped-up animator so the
			// highlight appears at once; any other dialogue returns both lanes to Normal at speed
			// 1.
			if(msg.TextId == "PedIntro_3a_CTA"){
				leftLaneAnimator.enabled = true;
				leftLaneAnimator.speed = 20f;
				leftLaneAnimator.SetTrigger("Highlighted");
			}else if(msg.TextId == "PedIntro_3_CTA") {
				rightLaneAnimator.enabled = true;
				rightLaneAnimator.speed = 20f;
				rightLaneAnimator.SetTrigger("Highlighted");
			}else if(rightLaneAnimator != null && leftLaneAnimator != null){
				rightLaneAnimator.SetTrigger("Normal");
				leftLaneAnimator.SetTrigger("Normal");
				rightLaneAnimator.speed = 1f;
				leftLaneAnimator.speed = 1f;
			}
		}

		private float SteamLauncherValueToSteamLauncherIndicatorValue( float value )
		{
			// Normalises a raw launcher value so that LaunchIndicatorStartRange maps to 0 and
			// LaunchIndicatorEndRange maps to 1; equal range ends divide by zero.
			return (value - LaunchIndicatorStartRange) / (LaunchIndicatorEndRange - LaunchIndicatorStartRange);
		}

		float ConvertRange(float value, float oldRangeMin, float oldRangeMax, float newRangeMin, float newRangeMax)
		{
			// Returns the fraction of the old range covered by value, times the new range's width:
			// value 5 in 0..10 mapped to 100..200 gives 50.
			float newSingle = (newRangeMax - newRangeMin) * ( (value - oldRangeMin) / (oldRangeMax - oldRangeMin) );
			return newSingle;
		}

		void UI_Ingame_OnNextTrafficLightSwitchedOff()
		{
			switch( LightStateIndex )
			{
				case 0:
					CountDownAnimator.SetBool("Three",true);
					AudioController.Play("AN_Count_Three");
					break;
				case 1:
					CountDownAnimator.SetBool("Two",true);
					AudioController.Play("AN_Count_Two");
					break;
				case 2:
					CountDownAnimator.SetBool("One",true);
					AudioController.Play("AN_Count_One");
					break;
				case 3:
					CountDownAnimator.SetBool("Go",true);
					AudioController.Play("AN_Count_Go");
					// Reaching Go clears the failed-tutorial-start flag, which
					// UpdateImpactForceBar passes on to the impact force meter.
					UserAccount.FailedTutorialStart = false;
					break;
			}

			LightStateIndex ++;
		}

		void UI_Ingame_OnActionMomentTriggered(GearShiftTiming obj)
		{
			// Good and Perfect shifts make the impact bar animate on the next frame even if its
			// value has not changed; Early and Late share the bad-shift sound.
			switch( obj )
			{
				case GearShiftTiming.Good:
					this.forceImpactBarAnimation = true;
					ShowFeedbackMessage(GoodShiftFeedback);
					AudioController.Play("GearShift_Good");
					AudioController.Play("GearShift_Wheelburn");
					break;
				case GearShiftTiming.Early:
					ShowFeedbackMessage(EarlyShiftFeedback);
					AudioController.Play("GearShift_Bad");
					break;
				case GearShiftTiming.Late:	
					ShowFeedbackMessage(LateShiftFeedback);
					AudioController.Play("GearShift_Bad");
					break;
				case GearShiftTiming.Perfect:
					this.forceImpactBarAnimation = true;
					ShowFeedbackMessage(GreatShiftFeedback);
					AudioController.Play("GearShift_Perfect");
					AudioController.Play("GearShift_Wheelburn");
					break;
			}
		}

		void UI_Ingame_OnAIImpactForceBonus(float amount, ImpactForceSource source)
		{
			// Same carry-over as the player bonus: the AI bonus is negated and added to what
			// remains of the previous one.
			CurrentAIActionMomentDiff = -amount + CurrentAIActionMomentDiffIndicatorTime * CurrentAIActionMomentDiff;
			CurrentAIActionMomentDiffIndicatorTime = 1;
			this.forceImpactBarAnimation = true;
		}

		void UI_Ingame_OnSteamLauncherLaunched(SteamLauncherTiming obj)
		{
			switch( obj )
			{
				case SteamLauncherTiming.Good:
					ShowFeedbackMessage(GoodStartFeedback);
					break;
				case SteamLauncherTiming.Missed:
					ShowFeedbackMessage(BadStartFeedback);
					break;
				case SteamLauncherTiming.Perfect:
					DirtFXAnimator.SetTrigger("In");
					ShowFeedbackMessage(GreatStartFeedback);
					break;
			}
			// Refreshes the opponent icon at launch; this needs UI_Ingame.ActiveOpponent and its
			// CarConfig to be set.
			OpponentCarImage.IconId = UI_Ingame.ActiveOpponent.CarConfig.AssetId + "_S";

			// Fades the rev meter in fixed-step ticks: at 0.03 alpha per call it takes 34 calls to
			// go from 1 to 0, about 0.68 s with a 0.02 s step.
			InvokeRepeating("FadeOutRevMeter",0f,Time.fixedDeltaTime);
		}

		private void FadeOutRevMeter()
		{
			RevMeterCanvasGroup.alpha -= 0.03f;
			if(RevMeterCanvasGroup.alpha <= 0f){
				RevMeterCanvasGroup.alpha = 0f;
				// CancelInvoke with no arguments stops every invoke on this component, which ends
				// the repeating fade.
				CancelInvoke();
			}
		}

		void UI_Ingame_OnRaceStateChanged(RaceStateId obj)
		{
			switch( obj )
			{
				case RaceStateId.CarPorn:
					UI_Ingame.timerToSkip = 0.3f;
					break;
				case RaceStateId.CountDown:
					ShowSteamCatapult();
					break;
				case RaceStateId.Drive:
					CountDownAnimator.SetBool("Go",true);
					// Starts the post-launch input block window that UpdateActionMoment counts
					// down.
					CurrentActionMomentBlockTime = PostStartActionMomentInputBlockTime;
					if( DevSettings.ActionMomentsEnabled )
					{
						ShowActionMoment();
					}else{
						HideActionMoment();
					}
					break;
				case RaceStateId.Crash:
					ShowCrash();
					break;
			}
		}

		private void ShowFeedbackMessage( Animator popup )
		{
			popup.SetTrigger("In");
		}

		private void Update()
		{
			// Without a track, none of the per-frame HUD updates run.
			if( !UI_Ingame.TrackPresent )
				return;

			UpdateCrossiantLogic();
			UpdateImpactForceBar();
			UpdateSteamLauncher();
			UpdateActionMoment();
			UpdateSpeedUI();
			UpdatePedCashReward();
		}

		private void UpdatePedCashReward(){
			// The label moves only while it is visible; Camera.main is checked because it can be
			// null.
			if(PedCashRewardTxt.alpha > 0 && Camera.main != null){
				// Moves the stored point with the camera in depth so the label keeps the same
				// apparent distance.
				lastPedPos.z = Camera.main.transform.position.z + zDif;

				if(PedCashRewardRect == null){
					PedCashRewardRect = PedCashRewardTxt.GetComponent<RectTransform>();
				}

				Vector3 pedScreenPos = getScreenPos(lastPedPos);

				// Drift speed falls with the square of alpha, from 400 reference pixels per second
				// at alpha 1 to 100 at alpha 0.5, so the label slows as it fades.
				yAdd += PedCashRewardTxt.alpha*PedCashRewardTxt.alpha*400*Time.deltaTime;
				pedScreenPos.y += yAdd;
				PedCashRewardRect.anchoredPosition = pedScreenPos;
			}
		}

		/// <summary>
		/// Timing seen on the previous frame; the animator bools are written only when the timing
		/// changes.
		/// </summary>
		GearShiftTiming oldActionMomentTiming = GearShiftTiming.None;

		private void UpdateCrossiantLogic(){
			GearShiftTiming timing = UI_Ingame.ActionMomentTiming;
			// With no upcoming action moment, the indicator shows off whatever the model's timing
			// is.
			if( ! UI_Ingame.HasNextActionMoment )
				timing = GearShiftTiming.None;

			if( timing != oldActionMomentTiming ) {
				switch( timing )
				{
					// Exactly one of the four bools is true in each case; Early and Late both
					// light red.
					case GearShiftTiming.None:
						GearCroissantIndicator.SetBool("CroissantOff",true);
						GearCroissantIndicator.SetBool("CroissantRedOn",false);
						GearCroissantIndicator.SetBool("CroissantYellowOn",false);
						GearCroissantIndicator.SetBool("CroissantGreenOn",false);
						break;
					case GearShiftTiming.Early:
						GearCroissantIndicator.SetBool("CroissantOff",false);
						GearCroissantIndicator.SetBool("CroissantRedOn",true);
						GearCroissantIndicator.SetBool("CroissantYellowOn",false);
						GearCroissantIndicator.SetBool("CroissantGreenOn",false);
						break;
					case GearShiftTiming.Good:
						GearCroissantIndicator.SetBool("CroissantOff",false);
						GearCroissantIndicator.SetBool("CroissantRedOn",false);
						GearCroissantIndicator.SetBool("CroissantYellowOn",true);
						GearCroissantIndicator.SetBool("CroissantGreenOn",false);
						break;
					case GearShiftTiming.Perfect:
						GearCroissantIndicator.SetBool("CroissantOff",false);
						GearCroissantIndicator.SetBool("CroissantRedOn",false);
						GearCroissantIndicator.SetBool("CroissantYellowOn",false);
						GearCroissantIndicator.SetBool("CroissantGreenOn",true);
						break;
					case GearShiftTiming.Late:
						GearCroissantIndicator.SetBool("CroissantOff",false);
						GearCroissantIndicator.SetBool("CroissantRedOn",true);
						GearCroissantIndicator.SetBool("CroissantYellowOn",false);
						GearCroissantIndicator.SetBool("CroissantGreenOn",false);
						break;
				}
			}

			// Stores the model's timing as read, before the None override above.
			oldActionMomentTiming = UI_Ingame.ActionMomentTiming;
		}

		/// <summary>
		/// This frame's meter value and a one-frame flag set by shift and AI bonus events; together
		/// they skip ImpactForceMeter.SetValue when nothing changed.
		/// </summary>
		private float previousImpactForceMeterValue;
		private bool forceImpactBarAnimation = false;

		private void UpdateImpactForceBar ()
		{
			if( CurrentActionMomentDiffIndicatorTime > 0 )
			{
				// The timer falls from 1 to 0 in ActionMomentDiffIndicatorTime seconds and is
				// clamped at 0.
				CurrentActionMomentDiffIndicatorTime -= Time.deltaTime / ActionMomentDiffIndicatorTime;
				if( CurrentActionMomentDiffIndicatorTime < 0 )
				{
					CurrentActionMomentDiffIndicatorTime = 0;
				}
			}

			if( CurrentAIActionMomentDiffIndicatorTime > 0 )
			{
				CurrentAIActionMomentDiffIndicatorTime -= Time.deltaTime / ActionMomentDiffIndicatorTime;
				if( CurrentAIActionMomentDiffIndicatorTime < 0 )
				{
					CurrentAIActionMomentDiffIndicatorTime = 0;
				}
			}

			float maxIF = UI_Ingame.MaxForce;
			float playerIF = UI_Ingame.PlayerImpactForce;
			float enemyIF = UI_Ingame.EnemyImpactForce;

			// The bars show each force as a fraction of MaxForce; with MaxForce at 0 the division
			// gives Infinity or NaN.
			PlayerImpactForceDiffSlider.value = UI_Ingame.PlayerImpactForce / maxIF;
			EnemyImpactForceDiffSlider.value = UI_Ingame.EnemyImpactForce / maxIF;

			PlayerImpactForceSlider.value = playerIF / maxIF ;
			EnemyImpactForceSlider.value = enemyIF / maxIF ;

			PlayerIF.text = Mathf.Round(playerIF).ToString() + " IF";
			EnemyIF.text = Mathf.Round(enemyIF).ToString() + " IF";

			// Player share of the total force: 30 against 10 gives 0.75, and with both at 0 the
			// meter stays at the midpoint 0.5.
			float impactForceMeter = 0.5f;

			if (playerIF + enemyIF > 0) {
				impactForceMeter = playerIF / (playerIF + enemyIF);
			}

			if (impactForceMeter != previousImpactForceMeterValue || forceImpactBarAnimation) {
				// The third argument is true unless the player failed the tutorial start.
				ImpactForceMeter.SetValue(impactForceMeter, forceImpactBarAnimation,!UserAccount.FailedTutorialStart);
			}

			// Clears the one-frame request after use.
			forceImpactBarAnimation = false;
			previousImpactForceMeterValue = impactForceMeter;
		}

		private void InitSteamLauncher()
		{
			PowerupLauncher powerupLauncher = UI_Ingame.PowerupLauncher;
			// The default launcher and LaunchImprovement mark pip 8 green and pip 10 red;
			// LaunchImprovement also adds pip 7 to the green pips.
			if( powerupLauncher == PowerupLauncher.None || powerupLauncher == PowerupLauncher.LaunchImprovement )
			{
				LaunchFeedbackDictionaries.GetAnimator("Pip8").gameObject.GetComponent<RevMeterGapHandler>().SetGreen();
				LaunchFeedbackDictionaries.GetAnimator("Pip10").gameObject.GetComponent<RevMeterGapHandler>().SetRed();
			}

			if( powerupLauncher == PowerupLauncher.LaunchImprovement )
			{
				LaunchFeedbackDictionaries.GetAnimator("Pip7").gameObject.GetComponent<RevMeterGapHandler>().SetGreen();
			}else if( powerupLauncher == PowerupLauncher.LaunchPerfectAuto ){
				for(int i = 0; i < 5; i ++){
					string aniId = LaunchFeedbackDictionaries.AnimatorIds[i];
					Animator ani = LaunchFeedbackDictionaries.GetAnimator(aniId);
					ani.gameObject.SetActive( true );
				}
				for(int i = 0; i < 10; i ++){
					string aniId = LaunchFeedbackDictionaries.AnimatorIds[i];
					Animator ani = LaunchFeedbackDictionaries.GetAnimator(aniId);
					ani.transform.gameObject.GetComponent<RevMeterGapHandler>().SetGreen();
				}
			}
		}

		private void UpdateSteamLauncher()
		{
			if( UI_Ingame.RaceState != RaceStateId.CountDown )
			{
				return;
			}

			LaunchIndicatorNeedle.AnimationMode = UIRotateByValue_Fraction.AnimationType.SmoothDamp;
			LaunchIndicatorNeedle.SmoothDampTime = 0.025f;
			LaunchIndicatorNeedle.Value =  UI_Ingame.SteamLauncherValue;

			// Lights pips up to the needle value: 0.37 gives num 4, so pips 0 to 3 are on and pip
			// 3 loops; a value of 0 still lights pip 0.
			int num = (int)(LaunchIndicatorNeedle.Value*10)+1;
			for(int i = 0; i < LaunchFeedbackDictionaries.Animators.Count; i ++){
				Animator ani = LaunchFeedbackDictionaries.Animators[i];
				// Inactive pips are skipped; Animators and AnimatorIds are indexed in step.
				if(ani.gameObject.activeInHierarchy){
					LaunchFeedbackDictionaries.GetAnimator(LaunchFeedbackDictionaries.AnimatorIds[i]).SetBool("PipOn",i < num );
					LaunchFeedbackDictionaries.GetAnimator(LaunchFeedbackDictionaries.AnimatorIds[i]).SetBool("Loop",i == num-1 );
				}
			}
		}

		private GearShiftDistanceIndicator CalculateIndicator()
		{
			GearShiftDistanceIndicator newActionMomentIndicator;
			float currentActionMomentDistance = UI_Ingame.ActionMomentDistanceIndicator;
			// The checks run in order: no next moment comes before Perfect timing, which comes
			// before the distance bands.
			if (!UI_Ingame.HasNextActionMoment) {
				return GearShiftDistanceIndicator.None;
			}

			if (UI_Ingame.ActionMomentTiming == GearShiftTiming.Perfect) {
				return GearShiftDistanceIndicator.Perfect;
			}

			// Distance bands: 1 or more is Missed, up to 0.25 is None, up to 0.5 is Far, up to
			// 0.75 is Close, up to 0.85 is Closer, and anything else is ShiftNow; for example 0.8
			// gives Closer and 0.9 gives ShiftNow.
			if (currentActionMomentDistance >= 1f) {
				newActionMomentIndicator = GearShiftDistanceIndicator.Missed;
			} else if (currentActionMomentDistance <= 0.25f) {
				newActionMomentIndicator = GearShiftDistanceIndicator.None;
			} else if (currentActionMomentDistance <= 0.5f){
				newActionMomentIndicator = GearShiftDistanceIndicator.Far;
			} else if (currentActionMomentDistance <= 0.75f){
				newActionMomentIndicator = GearShiftDistanceIndicator.Close;
			} else if (currentActionMomentDistance <= 0.85){
				newActionMomentIndicator = GearShiftDistanceIndicator.Closer;
			} else {
				newActionMomentIndicator = GearShiftDistanceIndicator.ShiftNow;
			}

			return newActionMomentIndicator;
		}

		private void UpdateActionMoment()
		{
			// Runs only in Drive and counts down the block window started on entering Drive.
			if( UI_Ingame.RaceState != RaceStateId.Drive )
			{
				return;
			}

			if( CurrentActionMomentBlockTime > 0 )
			{
				CurrentActionMomentBlockTime -= Time.deltaTime;
			}

			GearShiftDistanceIndicator oldActionMomentIndicator = CurrentActionMomentIndicator;

			CurrentActionMomentIndicator = CalculateIndicator();

			if (oldActionMomentIndicator == CurrentActionMomentIndicator) {
				return;
			}

			if ( CurrentActionMomentIndicator == GearShiftDistanceIndicator.Far) {
			} else if ( CurrentActionMomentIndicator == GearShiftDistanceIndicator.ShiftNow) {
			}
		}

		private void UpdateSpeedUI()
		{
		}

		public void ShowSteamCatapult()
		{
			// Entering the countdown hides the intro skip button and starts the burnout animation.
			ButtonSkipIntro.gameObject.SetActive(false);
			MainAnimator.SetBool("Burnout",true);
		}

		public void HideSteamCatapult()
		{
			MainAnimator.SetBool("Burnout",false);
		}

		public void ShowActionMoment()
		{
			MainAnimator.SetBool("GearShift",true);
		}

		public void HideActionMoment()
		{
			MainAnimator.SetBool("GearShift",false);
		}

		public void ShowCrash()
		{
			MainAnimator.SetBool("Crash",true);
		}

		public void UseSkipButton()
		{
			UI_Ingame.Skip();
		}

		public void UseActionMomentButton()
		{
			UI_Ingame.TriggerActionMoment();
		}

		/// <summary>
		/// Steering buttons pass their direction straight to the model on press and on release.
		/// </summary>
		public void CarControlPressedMove(int direction) {
			UI_Ingame.CarPressedMove (direction);
		}

		public void CarControlReleasedMove(int direction) {
			UI_Ingame.CarReleasedMove (direction);
		}

		public void IncreaseAcceleration()
		{
			UI_Ingame.IncreaseAcceleration();
		}

		public void DecreaseAcceleration()
		{
			UI_Ingame.DecreaseAcceleration();
		}

		/// <summary>
		/// During the countdown the gas button holds steam; in Drive a press does nothing, and the
		/// action moment fires on release in ReleaseHackyGasButton.
		/// </summary>
		public void PressHackyGasButton()
		{
			switch( UI_Ingame.RaceState )
			{
				case RaceStateId.CountDown:
					UI_Ingame.PressSteam();
					break;
				case RaceStateId.Drive:
					break;
			}
		}

		public void ReleaseHackyGasButton()
		{
			switch( UI_Ingame.RaceState )
			{
				case RaceStateId.CountDown:
					UI_Ingame.ReleaseSteam();
					break;
				case RaceStateId.Drive:
					UseActionMomentButton();
					break;
			}
		}
	}
}
