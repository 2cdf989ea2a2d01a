/*
 * Connects a TrackModel's crash events to the in-race crash-result screen. Setup stores the track
 * and rebinds its OnCrashResult and OnCrashCompleted events to ShowResult and HideEarly. ShowCrash
 * records the winner flag and the crash intensity, then raises OnShowCrashResultScreen. HideEarly
 * raises the hide action, publishes CrashResultFinishedMsg, unbinds the track and stops the
 * Everyplay recording. The name and impact-force getters read through Track, so Setup must run
 * before they are used.
 */
using System;
using UnityEngine;
using Happy.Feedback_;
using Happy.UI;
using Happy.Popups;
using Happy.Core;
using System.Diagnostics;
using Happy.Sound;
using Foundation;
using Happy.UI.Popup;
using Happy.Messages;
using Happy.Localization;
using Zenject;

namespace Crashers
{
	public class UI_Race : UIScreen
	{
		private TrackModel Track;

		[Inject] private IHappyMessengerHub MessengerHub;
		[Inject] IEveryplayHandler EveryplayHandler;

		public Sprite EveryplayThumbnail
		{
			get
			{
				return EveryplayHandler.GetThumbnail();
			}
		}

		public bool EveryplayAvailable
		{
			get
			{
				return EveryplayHandler.IsSupported && EveryplayHandler.AllowEveryplayService;
			}
		}

		[FractionFunction]
		public void ShareEveryplayVideo()
		{
			EveryplayHandler.StartSharingModal();
		}

		void Start()
		{

		}
		#region CrashResultScreen

		/// <summary>
		/// The actions start as empty lambdas, so Invoke runs safely when nothing has subscribed.
		/// </summary>
		public Action OnShowCrashResultScreen = () => { };
		public Action OnShowCrashResultScreenResult = () => { };
		public Action OnHideCrashResultScreen = () => { };

		private bool _playerHasWon;
		public bool PlayerWon
		{
			get
			{
				return _playerHasWon;
			}
		}

		private int _crashIntensity;
		public int CrashIntensity
		{
			get
			{
				return _crashIntensity;
			}
		}

		public int CrashUIIntensity
		{
			get
			{
				// Shifts the stored intensity up by one, so a stored 0 is reported as 1.
				return _crashIntensity + 1;
			}
		}
		#endregion

		public override void Show()
		{
		}

		public void Setup(TrackModel track)
		{
			Track = track;
			// Unsubscribing from the new track before subscribing means calling Setup twice with
			// the same track still leaves one handler per event.
			DisconnectEvents();
			ConnectEvents();
		}

		private void ConnectEvents()
		{
			Track.OnCrashResult += ShowResult;
			Track.OnCrashCompleted += HideEarly;
		}

		private void DisconnectEvents()
		{
			// Track stays null until Setup runs, for example when the object is destroyed first,
			// so this logs and returns.
			if (Track == null)
			{
				Feedback.Log("RaceUI", "Trying to disconnect events before initial setup!");
				return;
			}
			Track.OnCrashResult -= ShowResult;
			Track.OnCrashCompleted -= HideEarly;
		}

		private void OnDestroy()
		{
			DisconnectEvents();
		}

		public void ShowCrash()
		{
			if(Track == null)
			{
				Feedback.Log("RaceUI", "Trying to show RaceUI before initial setup!");
				return;
			}
			// The winner flag and intensity are read at this moment and kept until the next
			// ShowCrash.
			ShowCrash(Track.PlayerCar.Model.IsWinner, Track.DynamicCrashValues.CrashIntensity);		
		}

		private void ShowCrash(bool playerHasWon, int crashIntensity)
		{
			_playerHasWon = playerHasWon;
			_crashIntensity = crashIntensity;
			OnShowCrashResultScreen.Invoke();
		}

		public void ShowResult()
		{
			OnShowCrashResultScreenResult.Invoke();
		}

		public void HideEarly()
		{
			UnityEngine.Debug.Log("Button clicked");
			OnHideCrashResultScreen.Invoke();
			MessengerHub.Publish(new CrashResultFinishedMsg(this));


			// After this, a later OnCrashCompleted from the same track is not handled again until
			// Setup rebinds it.
			DisconnectEvents();
			EveryplayHandler.StopRecording();
		}
		#region Getter_Setter

		public string PlayerName
		{
			get { return Track.PlayerCar.Model.Config.CarId; }
		}

		public string OpponentName
		{
			get { return Track.EnemyCar.Model.Config.CarId; }
		}

		public int PlayerImpactForce
		{
			// If the force has a fractional part, the int cast truncates it rather than rounding.
			get { return (int) Track.PlayerCar.Model.ImpactForceTotal; }
		}

		public int OpponetnImpactForce
		{
			get { return (int) Track.EnemyCar.Model.ImpactForceTotal; }
		}

		#endregion
	}
}
