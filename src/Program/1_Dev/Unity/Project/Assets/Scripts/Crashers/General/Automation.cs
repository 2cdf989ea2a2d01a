/*
 * Replays scripted UI play-throughs in a development build: JSON scripts bundled as resources are
 * loaded once, and the chosen script's actions are played back by sending synthetic pointer events
 * to elements on the active UI screens. Update initialises, then holds each run behind four server
 * gates (progress, currency, garage list, next-car check), each published once through the
 * messenger hub and opened by its reply handler. ProcessActions then runs one step per frame, lets
 * a matching conditional action replace the main step, and advances through ActionCompleted. Batch
 * scripts form a stack that chooses the next child script when one ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Crashers;
using Happy;
using Happy.UI;
using Happy.AutoBuildSystem;
using Happy.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenject;

/// <summary>
/// Awake sets Instance only when the dev UI setting is on; otherwise the whole GameObject is
/// destroyed, so Instance stays null.
/// </summary>
public class Automation : MonoBehaviour
{
	// Statics
	private static Automation _instance = null;
	/// <summary>
	/// Null until Awake accepts the component and again after Cleanup, so callers must null-check
	/// it.
	/// </summary>
	public static Automation Instance { get { return _instance; } }

	// Dependencies
	[Inject] private IHappyMessengerHub MessengerHub;
	/// <summary>
	/// Supplied by Zenject; Initialise does nothing while MessengerHub is unset, so automation only
	/// starts after injection has run.
	/// </summary>
	[Inject] private UserAccount UserAccount;

	// Connectors
	public Automation_UI AutomationUI = null;

	// State
	[HideInInspector] private bool Initialised = false;
	/// <summary>
	/// -1 means the initial wait has not started; WaitForAutomation replaces it with the duration
	/// on its first call and counts it down, and StartAutomation sets it to 0 to skip the rest.
	/// </summary>
	private float InteractionWaitTime = -1.0f;
	private float InteractionWaitTime_Duration = 5.0f; // wait 5 seconds after initialising before first action
	/// <summary>
	/// Set while the menu is open so the initial countdown stops; ToggleUI clears it for any other
	/// state.
	/// </summary>
	private bool InteractionWaitTime_Paused = false;

	/// <summary>
	/// Checked in Update after the gates, so pausing stops actions but not the gate messages.
	/// </summary>
	private bool Paused = false;

	// Event System
	private EventSystem EventSystemCache = null;
	/// <summary>
	/// One synthetic left-button pointer event, built in Initialise and reused for every simulated
	/// press and click.
	/// </summary>
	private PointerEventData ClickEventData = null;

	// Automation scripts
	[HideInInspector] public List<AutomationScript> Scripts = new List<AutomationScript>();
	/// <summary>
	/// Stack of running batch scripts; the last entry is the innermost batch and is the one
	/// NextBatchScript advances.
	/// </summary>
	private List<BatchScriptRuntimeDetails> BatchScriptDetails = new List<BatchScriptRuntimeDetails>();

	// Automation actions
	private int ScriptIndex_Current = -1;
	private float ScriptStartTime = -1.0f;

	/// <summary>
	/// Points at the current script's own action list, assigned by StartScript.
	/// </summary>
	[HideInInspector] public List<AutomationAction> Actions = new List<AutomationAction>();
	[HideInInspector] public List<ConditionalAction> ConditionalActions = new List<ConditionalAction>();

	/// <summary>
	/// Indices of actions that threw; the main-list index is recorded even when the failing step
	/// came from a conditional action.
	/// </summary>
	[HideInInspector] public List<int> ActionErrors = new List<int>();

	/// <summary>
	/// -1, or any value at or past Actions.Count, means the script is finished (see Finished);
	/// StopCurrentScript uses -1.
	/// </summary>
	private int ActionIndex_Current = -1;
	/// <summary>
	/// -1 when no conditional action runs; otherwise an index into ConditionalActions, whose entry
	/// keeps its own step index.
	/// </summary>
	private int ConditionalActionIndex_Current = -1;

	/// <summary>
	/// Time of the last frame that had an action to run; a finished script is only closed 15
	/// seconds after this, which leaves room for late conditional actions.
	/// </summary>
	private float LastActionProcessedTime = -1.0f;
	/// <summary>
	/// Per-track countdown for Wait actions: slot 0 for the main list, slot 1 for a conditional
	/// action; -1 marks a wait not yet started.
	/// </summary>
	private float[] WaitTime_Current = new float[] {-1.0f, -1.0f};

	// Loops
	private int[] ActionLoop_StartIndex = new int[2];
	/// <summary>
	/// Loops use the same two slots, so each track holds one loop at a time and a LoopStart inside
	/// a running loop overwrites it.
	/// </summary>
	private int[] ActionLoop_CurrentCount = new int[2];
	private int[] ActionLoop_TargetCount = new int[2];

	// Currency Awards
	private float CurrencyWaitTime = 0.0f;
	/// <summary>
	/// Each gate group below follows one pattern: a timer grows by scaled delta time, one request
	/// is sent when it passes its threshold, and the reply handler sets the done flag and drops
	/// both tokens.
	/// </summary>
	private bool CurrencyAwarded = false;
	private bool CurrencyMessageSent = false;
	/// <summary>
	/// Overwritten from the script's CurrencyToAward before the only place they are sent, so these
	/// starting values never reach the grant.
	/// </summary>
	private int CurrencyToAward_Soft = 50000;
	private int CurrencyToAward_Hard = 5000;
	private HappyMessageSubscriptionToken CurrencyAwardSuccessToken;
	private HappyMessageSubscriptionToken CurrencyAwardFailureToken;

	// Progress
	private float ProgressWaitTime = 0.0f;
	private bool ProgressInitialised = false;
	private bool ProgressMessageSent = false;
	private HappyMessageSubscriptionToken ProgressToken;
	private HappyMessageSubscriptionToken ProgressFubardToken;

	/// <summary>
	/// Filled from the UI by StartAutomation; when non-empty it takes precedence over the script's
	/// ProgressStatus.
	/// </summary>
	[HideInInspector] public string ProgressOverride;

	// Garage Status
	private float GarageStatusWaitTime = 0.0f;
	private bool GarageStatusRefreshed = false;
	private bool GarageStatusRefreshMessageSent = false;
	/// <summary>
	/// Set by the last garage reply; Offers holds only dealer-visible cars, in CarDealerPriority
	/// order.
	/// </summary>
	private List<CarConfig> GarageStatus_Configs = null;
	private List<UI_CarDealer.CarOffer> GarageStatus_Offers = null;
	private HappyMessageSubscriptionToken GarageStatusToken;
	private HappyMessageSubscriptionToken GarageStatusFubardToken;
	private float NextCarLockedWaitTime = 0.0f;
	private bool NextCarLockedChecked = false;
	private bool NextCarLockedMessageSent = false;
	private HappyMessageSubscriptionToken NextCarLockedToken;
	private HappyMessageSubscriptionToken NextCarLockedFubardToken;
	/// <summary>
	/// Stays true unless the next-car check fails with the confirmation-required message;
	/// CanBuyNextCar needs it false.
	/// </summary>
	private bool NextCarLocked = true;

	// Constants
	private class ButtonCheckData
	{
		/// <summary>
		/// Components found under one element id; any of them is null when the element lacks it or
		/// the id is not found.
		/// </summary>
		public HappyButton			check_happy_button;
		public Button 				check_button;
		public EventTrigger			check_trigger;
		public bool					expected;
		
		public ButtonCheckData( bool pExpected )
		{
			check_happy_button = null;
			check_button = null;
			check_trigger = null;
			expected = pExpected;
		}
	}
	/// <summary>
	/// Flags combine; ButtonCheck treats both set as active-and-interactable and neither set as no
	/// match.
	/// </summary>
	[System.FlagsAttribute]
	private enum ButtonCheckType
	{
		Active		= 1 << 0,
		Interactable = 1 << 1
	};
	/// <summary>
	/// Order defines progression: the next car is the entry after the current car's id, and
	/// SelectNextCar uses that same index into the dealer's purchasable car list.
	/// </summary>
	public static readonly string[] CarLookup = new string[]
	{
		"Hawk",
		"Eagle",
		"SquadCar",
		"Annihilator",
		"Hawk2",
		"Eagle2",
		"Tashita",
		"Cleaver",
		"Degoryan",
		"Razor",
		"VolksWerker",
		"TowMeister",
		"APC",
		"Lumberer",
		"Twister",
		"Plow"
	};

	void Awake()
	{
		// With the dev UI setting off, the component removes its own GameObject before
		// registering.
		Settings settings = SettingsLoader.LoadSettings( "Settings" );
		if ( settings.DevUIEnabled == false ) { Cleanup(); return; }

		_instance = this;
	}

	/// <summary>
	/// Also used when script loading fails, so a broken script set disables automation entirely.
	/// </summary>
	void Cleanup()
	{
		_instance = null;
		GameObject.Destroy( this.gameObject );
	}

	/// <summary>
	/// Writes to both the Unity console and the on-screen log.
	/// </summary>
	void LogMessage( string pMessage )
	{
		Debug.Log( pMessage );
		AutomationUI.LogMessage( pMessage );
	}

	
	/// <summary>
	/// Called from Update every frame until it succeeds: it waits for Instance and the injected
	/// hub, then loads scripts, merges imports and builds the UI once.
	/// </summary>
	private void Initialise()
	{
		// Early outs
		if (_instance == null || Initialised == true || MessengerHub == null ) return;

		// Read the JSON files into the scripts list
		try
		{
			// Every text asset in the resources folder is parsed as one AutomationScript; any load
			// or parse exception aborts and destroys the component.
			TextAsset[] scriptResources = Resources.LoadAll<TextAsset>( "AutomationScripts" );	

			for( int s=0; s<scriptResources.Length; ++s )
			{
				AutomationScript automationScript = JsonConvert.DeserializeObject<AutomationScript>( scriptResources[s].text );
				Scripts.Add( automationScript );
			}

			// Unload all scripts now we're done with them.
			for( int s=0; s<scriptResources.Length; ++s )
			{
				// The parsed objects hold the data, so the text assets can be released.
				Resources.UnloadAsset( scriptResources[s] );
			}
		}
		catch ( System.Exception e )
		{
			LogMessage( "Automation: Reading scripts failed: " + e.ToString() );
			Cleanup();
			return;
		}

		// Sort the scripts - type, index
		Scripts.Sort();

		// Process imports
		for( int s=0; s<Scripts.Count; ++s )
		{
			// Imported conditional actions are appended by reference, so scripts sharing one also
			// share its step index. Imports run in sorted order, so a script only inherits
			// another's imports if that one was processed earlier.
			if( Scripts[s].ImportConditionalActions == null ) continue;

			for( int i=0; i<Scripts[s].ImportConditionalActions.Count; ++i )
			{
				if( Scripts[s].ConditionalActions == null )
				{
					// Created on demand so an import works even when the script declares no
					// conditional actions itself.
					Scripts[s].ConditionalActions = new List<ConditionalAction>();
				}

				int import_index = FindScriptIndexFromName( Scripts[s].ImportConditionalActions[i] );
				// An unknown import name is skipped without logging.
				if( import_index == -1 ) continue;

				Scripts[s].ConditionalActions.AddRange( Scripts[import_index].ConditionalActions );
			}
		}

		// Generate the UI list
		AutomationUI.SetupDropdown();
		// Both UI setup calls need the sorted Scripts list filled first.
		AutomationUI.SetupBatchEntries();

		// Fetch the Event System
		EventSystemCache = GameObject.FindObjectOfType<EventSystem>();

		// Create click data
		ClickEventData = new PointerEventData( EventSystemCache );
		// Only the button is set; the same data object goes to every simulated event.
		ClickEventData.button = PointerEventData.InputButton.Left;

		// Mark as initialised
		Initialised= true;
	}

	/// <summary>
	/// Other code polls this to know whether automation still wants to hold off. Example: the first
	/// call sets the wait to 5 and returns true; once about 5 s of unscaled time has passed it
	/// falls through, and with a script chosen it still returns true until all four server gates
	/// are done.
	/// </summary>
	public bool WaitForAutomation()
	{
		// Check if this is the first time we're being called
		if ( InteractionWaitTime == -1.0f ) { InteractionWaitTime = InteractionWaitTime_Duration; return true; }

		// Paused by the menu being open
		if ( InteractionWaitTime_Paused == true ) return true;

		// Check if we're currently waiting Initial wait
		if ( InteractionWaitTime > 0.0f )
		{
			// Unscaled so a slowed or paused timescale does not stretch the wait.
			InteractionWaitTime -= Time.unscaledDeltaTime;
			return true;
		}
		else if( ScriptIndex_Current != -1 )
		{
			// Same order in which ProcessMessages opens the gates.
			if( ProgressInitialised == false ) return true;
			if( CurrencyAwarded == false ) return true;
			if( GarageStatusRefreshed == false ) return true;
			if( NextCarLockedChecked == false ) return true;
		}

		// We are complete
		return false;
	}

	public void Pause()
	{
		Paused = true;
		// Pause only stops ProcessActions; Update still runs the message gates.
		LogMessage( "Automation: Pausing automation." );
	}

	public void Unpause()
	{	
		Paused = false;
		LogMessage( "Automation: Resuming automation." );
	}

	public void ChangeLogZoomLevel()
	{
		AutomationUI.IncrementLogZoomLevel();
	}

	public void SetUIState( int pState )
	{
		// Integer overload for UI event bindings that cannot pass the enum directly.
		ToggleUI( (Automation_UI.VisibleStates)pState );
	}

	public void ToggleUI( Automation_UI.VisibleStates pState )
	{
		// The menu opens only while the initial wait counts down: the value is -1 before
		// WaitForAutomation's first call and 0 after StartAutomation, and both block it.
		if ( InteractionWaitTime <= 0.0f && pState == Automation_UI.VisibleStates.Menu ) return;

		AutomationUI.ToggleUI( pState );

		// Pause the initial wait while the menu is open
		InteractionWaitTime_Paused = pState == Automation_UI.VisibleStates.Menu;
	}  

	/// <summary>
	/// Reads the batch and progress override inputs before the UI closes, zeroes the initial wait
	/// so the menu stays shut, then starts the chosen script.
	/// </summary>
	public void StartAutomation()
	{
		// Fetch setup information
		AutomationUI.ReadBatchEntryValues();
		AutomationUI.ReadProgressOverrideValue();

		// Close the UI
		ToggleUI( Automation_UI.VisibleStates.Off );

		// Stop the initial wait
		InteractionWaitTime = 0.0f;

		// Fetch the script from the Dropdown
		ScriptIndex_Current = FindScriptIndexFromDropdown( AutomationUI.GetScriptDropdownValue() );
		StartScript();
	}

	/// <summary>
	/// The dropdown counts only scripts that are not Unlisted. Example: sorted Scripts [A, B
	/// Unlisted, C]; dropdown 1 skips B and returns 2. Out of range gives -1.
	/// </summary>
	public int FindScriptIndexFromDropdown( int pDropdown_index )
	{
		int dropdownIterator = 0;
		// Not batch scripts, etc.
		for( int s=0; s<Scripts.Count; ++s )
		{
			if( Scripts[s].Type == AutomationScript.ScriptType.Unlisted ) continue;

			if( pDropdown_index == dropdownIterator ) return s;

			dropdownIterator++;
		}

		return -1;
	}

	/// <summary>
	/// First exact, case-sensitive name match; -1 if none.
	/// </summary>
	int FindScriptIndexFromName( string pName )
	{
		for( int s=0; s<Scripts.Count; ++s )
		{
			if( pName == Scripts[s].Name ) return s;
		}

		return -1;
	}

	// Happy Messages
	void CurrencyAwardSuccess( CheatCurrencyMsg.Success msg )
	{
		LogMessage( "Automation: Currency awarding message returned - Success" );
		// A success opens the currency gate; both tokens are dropped so neither handler fires for
		// later replies.
		CurrencyAwarded = true;
		MessengerHub.Unsubscribe<CheatCurrencyMsg.Success>( CurrencyAwardSuccessToken );
		MessengerHub.Unsubscribe<CheatCurrencyMsg.Failure>( CurrencyAwardFailureToken );
	}

	void CurrencyAwardFailure( CheatCurrencyMsg.Failure msg )
	{
		LogMessage( "Automation: Currency awarding message returned - Failure" );
		// A failure leaves the gate closed, and since CurrencyMessageSent stays set,
		// ProcessMessages sends no second request.
		CurrencyAwarded = false;
		MessengerHub.Unsubscribe<CheatCurrencyMsg.Success>( CurrencyAwardSuccessToken );
		MessengerHub.Unsubscribe<CheatCurrencyMsg.Failure>( CurrencyAwardFailureToken );
	}

	void ProgressWiped( ResetDummyUserMsg.Success msg )
	{
		LogMessage( "Automation: Progress wipe message returned - Success" );
		// Reset and set-progress replies open the same gate; ProgressToken and ProgressFubardToken
		// hold whichever pair was subscribed.
		ProgressInitialised = true;
		MessengerHub.Unsubscribe<ResetDummyUserMsg.Success>( ProgressToken );
		MessengerHub.Unsubscribe<ResetDummyUserMsg.Failure>( ProgressFubardToken );
	}

	void ProgressWipeFubard( ResetDummyUserMsg.Failure msg )
	{
		LogMessage( "Automation: Progress wipe message returned - Failed" );
		ProgressInitialised = false;
		MessengerHub.Unsubscribe<ResetDummyUserMsg.Success>( ProgressToken );
		MessengerHub.Unsubscribe<ResetDummyUserMsg.Failure>( ProgressFubardToken );
	}

	void ProgressSet( CheatProgressMsg.Success msg )
	{
		LogMessage( "Automation: Progress status message returned - Success" );
		ProgressInitialised = true;
		MessengerHub.Unsubscribe<CheatProgressMsg.Success>( ProgressToken );
		MessengerHub.Unsubscribe<CheatProgressMsg.Failure>( ProgressFubardToken );
	}

	void ProgressSetFubard( CheatProgressMsg.Failure msg )
	{
		LogMessage( "Automation: Progress status message returned - Failed" );
		ProgressInitialised = false;
		MessengerHub.Unsubscribe<CheatProgressMsg.Success>( ProgressToken );
		MessengerHub.Unsubscribe<CheatProgressMsg.Failure>( ProgressFubardToken );
	}

	/// <summary>
	/// Re-arms the garage gate so ProcessMessages fetches a fresh car list before actions continue.
	/// </summary>
	void RefreshGarageStatus()
	{
		GarageStatusWaitTime = 0.0f;
		GarageStatusRefreshed = false;
		GarageStatusRefreshMessageSent = false;
	}

	void GarageStatusSet( GetListOfAvailableCarsMsg.Success msg )
	{
		LogMessage( "Automation: Garage status message returned - Success" );
		GarageStatusRefreshed = true;

		// The sort reorders the list received in the message, which is then kept as the configs.
		GarageStatus_Configs = msg.ListOfAvailableCars;
		GarageStatus_Configs.Sort( ( CarConfig a, CarConfig b ) => { return a.CarDealerPriority.CompareTo( b.CarDealerPriority );} );
		GarageStatus_Offers = new List<UI_CarDealer.CarOffer>( GarageStatus_Configs.Count);
		for( int index=0; index<GarageStatus_Configs.Count; ++index )
		{
			CarConfig car = GarageStatus_Configs[index];
			// Cars hidden from the dealer get no offer, so a CanBuyNextCar check on them finds
			// nothing and stays false.
			if( car.CarDealerVisibility == false ) continue;

			// CanAfford is strict: a balance of 1000 against a cost of 1000 counts as not
			// affordable. Account values are read when the reply arrives.
			UI_CarDealer.CarOffer newOffer = new UI_CarDealer.CarOffer()
			{
				Car = car,
				Locked = !car.Unlocked,
				Purchased = UserAccount.OwnedCars.ContainsKey( car.CarId ),
				CanAfford = ( UserAccount.Currency.SoftCurrency > car.Costs.SoftCurrency )
			};

			GarageStatus_Offers.Add( newOffer );
		}


		MessengerHub.Unsubscribe<GetListOfAvailableCarsMsg.Success>( GarageStatusToken );
		MessengerHub.Unsubscribe<GetListOfAvailableCarsMsg.Failure>( GarageStatusFubardToken );
	}

	void GarageStatusSetFubard( GetListOfAvailableCarsMsg.Failure msg )
	{
		LogMessage( "Automation: Garage status message returned - Failed" );
		GarageStatusRefreshed = false;
		MessengerHub.Unsubscribe<GetListOfAvailableCarsMsg.Success>( GarageStatusToken );
		MessengerHub.Unsubscribe<GetListOfAvailableCarsMsg.Failure>( GarageStatusFubardToken );
	}

	void CheckNextCarLocked()
	{
		// NextCarLocked is reset to true so an earlier result cannot allow a purchase before the
		// new reply arrives.
		NextCarLockedWaitTime = 0.0f;
		NextCarLocked = true;
		NextCarLockedChecked = false;
		NextCarLockedMessageSent = false;
	}

	void NextCarLockedCheckSuccess( BuyCarMsg.Success msg )
	{
		LogMessage( "Automation: Next car locked message returned - Success" );
		// Success marks the check done but leaves NextCarLocked true.
		NextCarLockedChecked = true;

		MessengerHub.Unsubscribe<BuyCarMsg.Success>( NextCarLockedToken );
		MessengerHub.Unsubscribe<BuyCarMsg.Failure>( NextCarLockedFubardToken );
	}

	void NextCarLockedCheckFailure( BuyCarMsg.Failure msg )
	{
		LogMessage( "Automation: Next car locked message returned - Failed" );
		NextCarLockedChecked = true;
		// Only the confirmation-required failure means the car is available; any other failure
		// text keeps it locked.
		NextCarLocked = msg.Message != "CAR_PURCHASE_CONFIRMATION_REQUIRED";

		MessengerHub.Unsubscribe<BuyCarMsg.Success>( NextCarLockedToken );
		MessengerHub.Unsubscribe<BuyCarMsg.Failure>( NextCarLockedFubardToken );
	}


	/// <summary>
	/// Each frame: wait for Instance and the backend client, spend one frame on initialisation,
	/// stop if no script is selected. Gates run before the pause check so server setup goes on
	/// while paused.
	/// </summary>
	private void Update()
	{
		if ( _instance == null ) return;
		if ( GameSparks.Core.GS.Available == false ) return;

		// Initialise automation
		if (Initialised == false )
		{
			Initialise();
			// Returning here delays the first script step by at least one frame after
			// initialising.
			return;
		}

		if( ScriptIndex_Current == -1 ) return;

		// Process blocking messages
		if( ProcessMessages() == true ) return;

		// If we've been paused don't process
		if( Paused == true ) return;

		// Process automation
		ProcessActions();
	}


	/// <summary>
	/// Returns true while any gate is open, which blocks actions that frame. Gates open strictly in
	/// order: progress, currency, garage list, next-car check. Timers use scaled delta time, so the
	/// 5 s and 2 s delays follow the game's time scale. Nothing here resets the progress and
	/// currency flags, so those run once per component lifetime.
	/// </summary>
	private bool ProcessMessages()
	{
		// Handle initial progress setup
		if( ProgressInitialised == false )
		{
			ProgressWaitTime += Time.deltaTime;

			if( ProgressMessageSent == false && ProgressWaitTime >= 5.0f )
			{
				LogMessage( "Automation: Handling progress status messages..." );
				// Priority: UI override, then the script's "clean" keyword (user reset), then any
				// other non-empty status sent as a progress cheat, else the gate opens with no
				// request.
				if( string.IsNullOrEmpty( ProgressOverride ) == false )
				{
					ProgressToken = MessengerHub.Subscribe<CheatProgressMsg.Success>( ProgressSet );
					ProgressFubardToken = MessengerHub.Subscribe<CheatProgressMsg.Failure>( ProgressSetFubard );

					MessengerHub.Publish( new CheatProgressMsg( this, ProgressOverride ) );
				}
				else if( Scripts[ ScriptIndex_Current ].ProgressStatus == "clean" )
				{
					ProgressToken = MessengerHub.Subscribe<ResetDummyUserMsg.Success>( ProgressWiped );
					ProgressFubardToken = MessengerHub.Subscribe<ResetDummyUserMsg.Failure>( ProgressWipeFubard );

					MessengerHub.Publish( new ResetDummyUserMsg( this ) );
				}
				else if( string.IsNullOrEmpty( Scripts[ ScriptIndex_Current ].ProgressStatus ) == false )
				{
					ProgressToken = MessengerHub.Subscribe<CheatProgressMsg.Success>( ProgressSet );
					ProgressFubardToken = MessengerHub.Subscribe<CheatProgressMsg.Failure>( ProgressSetFubard );

					MessengerHub.Publish( new CheatProgressMsg( this, Scripts[ ScriptIndex_Current ].ProgressStatus ) );
				}
				else
				{
					ProgressInitialised = true;
				}
				ProgressMessageSent = true;
			}
			return true;
		}

		// Handle initial currency checking
		if( CurrencyAwarded == false )
		{
			CurrencyWaitTime += Time.deltaTime;

			if( CurrencyMessageSent == false && CurrencyWaitTime >= 5.0f )
			{
				// CurrencyToAward is read as [soft, hard], so the script must supply at least two
				// entries.
				CurrencyToAward_Soft = Scripts[ ScriptIndex_Current ].CurrencyToAward[ 0 ];
				CurrencyToAward_Hard = Scripts[ ScriptIndex_Current ].CurrencyToAward[ 1 ];

				LogMessage( "Automation: Handling currency awarding messages..." );
				// If either amount is non-zero both are sent in one grant; both zero opens the
				// gate at once.
				if( CurrencyToAward_Soft != 0 || CurrencyToAward_Hard != 0 )
				{
					CurrencyAwardSuccessToken = MessengerHub.Subscribe<CheatCurrencyMsg.Success>( CurrencyAwardSuccess );
					CurrencyAwardFailureToken = MessengerHub.Subscribe<CheatCurrencyMsg.Failure>( CurrencyAwardFailure );

					Currency currency_to_award = new Currency( CurrencyToAward_Soft, CurrencyToAward_Hard );
					MessengerHub.Publish( new CheatCurrencyMsg( this, currency_to_award, "Add" ) );
				}
				else
				{
					CurrencyAwarded = true;
				}
				CurrencyMessageSent = true;
			}
			return true;
		}

		// Handle initial garage status checking
		if( GarageStatusRefreshed == false )
		{
			GarageStatusWaitTime += Time.deltaTime;
			// This gate always runs before the first script because GarageStatusRefreshed starts
			// false.
			if( GarageStatusRefreshMessageSent == false && GarageStatusWaitTime >= 2.0f )
			{
				LogMessage( "Automation: Handling garage status messages..." );
				GarageStatusToken = MessengerHub.Subscribe<GetListOfAvailableCarsMsg.Success>( GarageStatusSet );
				GarageStatusFubardToken = MessengerHub.Subscribe<GetListOfAvailableCarsMsg.Failure>( GarageStatusSetFubard );

				MessengerHub.Publish( new GetListOfAvailableCarsMsg( this ) );
				GarageStatusRefreshMessageSent = true;
			}
			return true;
		}
		
		// Handle initial next car locked checking
		if( NextCarLockedChecked == false )
		{
			NextCarLockedWaitTime += Time.deltaTime;
			if( NextCarLockedMessageSent == false && NextCarLockedWaitTime >= 2.0f )
			{
				LogMessage( "Automation: Handling garage status messages..." );
				// With no current car, an id missing from CarLookup or the last car, the id is
				// empty and no request is sent, leaving NextCarLocked as it was.
				string nextCarId = GetNextCarID();
				if( string.IsNullOrEmpty( nextCarId ) == false )
				{
					NextCarLockedToken = MessengerHub.Subscribe<BuyCarMsg.Success>( NextCarLockedCheckSuccess );
					NextCarLockedFubardToken = MessengerHub.Subscribe<BuyCarMsg.Failure>( NextCarLockedCheckFailure );

					// Only the kind of reply and its message text are used, by the two handlers
					// above.
					MessengerHub.Publish( new BuyCarMsg( this, nextCarId, CurrencyId.SoftCurrency, false ) );
				}
				else
				{
					NextCarLockedChecked = true;
				}
				NextCarLockedMessageSent = true;
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Covers both a stopped script (-1) and one that ran past its last action.
	/// </summary>
	bool Finished()
	{
		return ActionIndex_Current < 0 || ActionIndex_Current >= Actions.Count;
	}

	void StopCurrentScript()
	{
		ActionIndex_Current = -1;
	}

	/// <summary>
	/// An optional failure is only logged and recorded, so it retries next frame. A required one
	/// abandons the running conditional action or, with none, stops the main script, which then
	/// closes through the 15-second fallback.
	/// </summary>
	void HandleError( AutomationAction pAction )
	{
		LogMessage( "Automation: Broken action list." );
		ActionErrors.Add( ActionIndex_Current );
		if( pAction.Optional == false )
		{
			ConditionalAction conditionalAction = GetCurrentConditionalAction();
			if( conditionalAction != null )
			{
				ConditionalActionIndex_Current = -1;
			}
			else
			{
				ActionIndex_Current = -1;
			}
		}
	}

	AutomationAction GetCurrentAction()
	{
		if( ActionIndex_Current < 0 || ActionIndex_Current >= Actions.Count ) return null;

		return Actions[ ActionIndex_Current ];
	}

	ConditionalAction GetCurrentConditionalAction()
	{
		if( ConditionalActionIndex_Current < 0 || ConditionalActionIndex_Current >= ConditionalActions.Count ) return null;

		return ConditionalActions[ ConditionalActionIndex_Current ];
	}

	/// <summary>
	/// An unknown id leaves the refs unchanged, which is why callers set them to null first.
	/// </summary>
	void _FindButtonFromScreen( UIScreenBase pScreen, string pButton_name, ref HappyButton rHappy_button, ref Button rGeneric_button, ref EventTrigger rEvent_trigger)
	{
		UnityEngine.UI.Graphic ui_element = pScreen.GetScreenElementById( pButton_name );
		if( ui_element == null ) return;
					rHappy_button = ui_element.GetComponent<HappyButton>();
					rGeneric_button = ui_element.GetComponent<Button>();
					rEvent_trigger = ui_element.GetComponent<EventTrigger>();		
	}
	/// <summary>
	/// With no screen, a required click returns false without advancing and so waits for its
	/// screen; an optional one is skipped. Once the screen exists the action advances whether or
	/// not anything was clicked, unless an exception occurs. ProcessActions ignores the return
	/// value.
	/// </summary>
	bool _ProcessAction_Click( AutomationAction pAction, UIScreenBase pScreen )
	{
		if( pScreen == null )
		{
			if( pAction.Optional == true )
			{
				LogMessage( "Automation: Skipping optional action." );
				ActionCompleted();
			}
			return false;
		}

		LogMessage( "Automation: " + pAction.Type + " Screen: " + pAction.ScreenName + " Button: " + pAction.ButtonName );
		try
		{			
			// Fetch button
			HappyButton happy_button = null;
			Button button = null;
			EventTrigger trigger = null;
			_FindButtonFromScreen( pScreen, pAction.ButtonName, ref happy_button, ref button, ref trigger );

			switch( pAction.Type )
			{
				// Prefers an EventTrigger, then HappyButton, then Button, and sends down followed
				// by up in the same frame.
				case AutomationAction.ActionType.PointerDown:
				{
					// Click the button
					if( trigger != null && trigger.isActiveAndEnabled == true )
					{
						trigger.OnPointerDown( ClickEventData );
						trigger.OnPointerUp( ClickEventData );
					}
					else if( happy_button != null && happy_button.IsActive() == true )
					{
						happy_button.OnPointerDown( ClickEventData );
						happy_button.OnPointerUp( ClickEventData );
					}
					else if( button != null && button.IsActive() == true )
					{
						button.OnPointerDown( ClickEventData );
						button.OnPointerUp( ClickEventData );
					}
					else
					{
						pAction.Attempts++;
					}
					break;
				}
				// Click ignores EventTriggers and uses OnPointerClick; any other type reaching
				// here takes this path too.
				case AutomationAction.ActionType.Click:
				default:
				{
					// Click the button
					if( happy_button != null && happy_button.IsActive() == true )
					{
						happy_button.OnPointerClick( ClickEventData );
					}
					else if( button != null && button.IsActive() == true )
					{
						button.OnPointerClick( ClickEventData );
					}
					else
					{
						pAction.Attempts++;
					}
					break;
				}
			}

			ActionCompleted();
		}
		catch
		{
			HandleError( pAction );
		}

		return true;
	}

	/// <summary>
	/// Writes a fixed string into every HappyInputField on the screen whose GameObject name equals
	/// ButtonName; no match still completes the action.
	/// </summary>
	bool _ProcessAction_Input( AutomationAction pAction, UIScreenBase pScreen )
	{
		if( pScreen == null )
		{
			if( pAction.Optional == true )
			{
				LogMessage( "Automation: Skipping optional action." );
				ActionCompleted();
			}
			return false;
		}

		LogMessage( "Automation: " + pAction.Type + " Screen: " + pAction.ScreenName + " Button: " + pAction.ButtonName );
		try
		{
			HappyInputField[] inputFields = pScreen.GetComponentsInChildren<HappyInputField>();
			for( int da=0; da<inputFields.Length; ++da )
			{
				// Fetch button
				if( inputFields[da].name != pAction.ButtonName ) continue;
				inputFields[da].text = "AUTOMATON_1";
			}

			ActionCompleted();
		}
		catch
		{
			HandleError( pAction );
		}

		return true;
	}

	/// <summary>
	/// Counts down only on frames where the named screen exists and the named button is active and
	/// interactable; other frames neither count nor reset. Example: WaitTime 3, no criteria: the
	/// first frame stores 3, each frame subtracts unscaled delta, and the frame it reaches 0 or
	/// below advances and resets the slot to -1.
	/// </summary>
	bool _ProcessAction_Wait( AutomationAction pAction, UIScreenBase pScreen )
	{
		// Check screen name criteria
		if( pAction.ScreenName != null && pAction.ScreenName != string.Empty && pScreen == null )
		{
			return false;
		}

		bool has_button_criteria = pAction.ButtonName != null && pAction.ButtonName != string.Empty;
		bool is_valid_screen = pScreen != null;

		// Check button criteria
		bool button_criteria_fulfilled = false;
		if( has_button_criteria == true && is_valid_screen == true )
		{
			button_criteria_fulfilled = ButtonCheck( pScreen, pAction.ButtonName, true, ButtonCheckType.Active | ButtonCheckType.Interactable );
			if( button_criteria_fulfilled == false )
			{
				return false;
			}
		}

		// We're waiting for something.
		ConditionalAction conditionalAction = GetCurrentConditionalAction();
		// Separate slots let a conditional wait run without disturbing a main-list wait already in
		// progress.
		int actionType = conditionalAction == null ? 0 : 1;
		if( WaitTime_Current[ actionType ] == -1.0f )
		{
			LogMessage( "Automation: " + pAction.Type + " Screen: " + pAction.ScreenName + " Wait: Waiting for " + pAction.WaitTime );
			WaitTime_Current[ actionType ] = pAction.WaitTime;
		}

		WaitTime_Current[ actionType ] -= Time.unscaledDeltaTime;
		if ( WaitTime_Current[ actionType ] <= 0.0f )
		{
			LogMessage( "Automation: " + pAction.Type + " Screen: " + pAction.ScreenName + " Wait: Finished waiting" );
			ActionCompleted();
			WaitTime_Current[ actionType ] = -1.0f;
		}

		return true;
	}

	/// <summary>
	/// Example: current "Eagle" at 1 gives 2; the last entry, an id not in the table, or no current
	/// car gives -1.
	/// </summary>
	int GetNextCarIndex()
	{
		CarConfig currentCar = UserAccount.CurrentCar;
		if( currentCar == null ) return -1;

		int carIndex = 0;
		for( carIndex=0; carIndex<CarLookup.Length; ++carIndex )
		{
			if( CarLookup[carIndex] != currentCar.CarId ) continue;

			break;
		}
		if( carIndex == CarLookup.Length ) return -1;

		int nextCarIndex = carIndex+1;
		if( nextCarIndex == CarLookup.Length ) return -1;

		return nextCarIndex;
	}

	string GetNextCarID()
	{
		int nextCarIndex = GetNextCarIndex();
		if( nextCarIndex == -1 ) return string.Empty;

		return CarLookup[ nextCarIndex ];
	}

	/// <summary>
	/// Every failure return leaves the action unadvanced, so it retries each frame; only the
	/// missing-screen case honours Optional.
	/// </summary>
	bool _ProcessAction_SelectNextCar( AutomationAction pAction, UIScreenBase pScreen )
	{
		if( pScreen == null )
		{
			if( pAction.Optional == true )
			{
				LogMessage( "Automation: Skipping optional action." );
				ActionCompleted();
			}
			return false;
		}

		LogMessage( "Automation: Select next car" );
		int nextCarIndex = GetNextCarIndex();
		if( nextCarIndex == -1 ) return false;

		// Old indexes came in groups of four.
		// Don't bother updating it just yet, just add some UI shifting.
		switch( nextCarIndex )
		{
			// At these indices the dealer page is shifted once with Right_BTN before the car is
			// selected, both in the same frame.
			case 4:
			case 8:
			case 12:
			case 16:
			{
				// Fetch button
				UnityEngine.UI.Graphic ui_element = pScreen.GetScreenElementById( "Right_BTN" );
				// Comparing to false uses Unity's object truth test, so a destroyed element also
				// counts as missing.
				HappyButton happy_button = ui_element == false ? null : ui_element.GetComponent<HappyButton>();
				if( happy_button == null ) return false;

				// Click the button
				happy_button.OnPointerClick( ClickEventData );
				break;
			}
		}

		// Fetch car offers
		UICarDealer_Fraction carDealer = pScreen.GetComponent<UICarDealer_Fraction>();
		if( carDealer == null ) return false;

		// The dealer list is indexed with the CarLookup position, so the two orders must agree.
		if( nextCarIndex >= carDealer.PurchasableCarUIs.Length ) return false;

		// Fetch the car
		UICarDealer_PurchasableCar_Fraction purchasableCar = carDealer.PurchasableCarUIs[ nextCarIndex ];
		if( purchasableCar == null ) return false;

		// Fetch button
		HappyButton carButton = purchasableCar.GetComponent<HappyButton>();
		if( carButton == null ) return false;

		// Click the button
		carButton.OnPointerClick( ClickEventData );
		ActionCompleted();
	
		return true;
	}

	/// <summary>
	/// Advances the running conditional action's own index, otherwise the main index; the other
	/// track is left alone.
	/// </summary>
	void ActionCompleted()
	{
		if( ConditionalActionIndex_Current != -1 )
		{
			ConditionalAction conditionalAction = GetCurrentConditionalAction();
			conditionalAction.ActionIndex_Current++;
		}
		else
		{
			ActionIndex_Current++;
		}
	}

	/// <summary>
	/// Records the step after LoopStart as the loop's first body step for the current track.
	/// </summary>
	void StartLoop( AutomationAction pAction )
	{
		ConditionalAction conditionalAction = GetCurrentConditionalAction();
		int actionType = conditionalAction == null ? 0 : 1;
		int actionIndex = conditionalAction == null ? ActionIndex_Current : conditionalAction.ActionIndex_Current;

		LogMessage( "Automation: Starting loop" );
		ActionLoop_StartIndex[ actionType ] = actionIndex+1;
		ActionLoop_CurrentCount[ actionType ] = 0;
		ActionLoop_TargetCount[ actionType ] = pAction.LoopCount;
	}

	/// <summary>
	/// Counts one finished pass and jumps back while below LoopCount, without advancing past
	/// LoopEnd. Example: LoopCount 3 runs the body three times: passes 1 and 2 jump back, pass 3
	/// ends. LoopCount 0 or 1 runs it once.
	/// </summary>
	bool EndLoop( AutomationAction pAction )
	{
		ConditionalAction conditionalAction = GetCurrentConditionalAction();
		int actionType = conditionalAction == null ? 0 : 1;

		ActionLoop_CurrentCount[ actionType ]++;
		if( ActionLoop_CurrentCount[ actionType ] < ActionLoop_TargetCount[ actionType ] )
		{
			LogMessage( "Automation: Looping" );
			if( conditionalAction != null )
			{
				conditionalAction.ActionIndex_Current = ActionLoop_StartIndex[ actionType ];
			}
			else
			{
				ActionIndex_Current = ActionLoop_StartIndex[ actionType ];
			}
			return false;
		}

		LogMessage( "Automation: Ending loop" );
		// Only the target is cleared; start index and count stay until the next StartLoop.
		ActionLoop_TargetCount[ actionType ] = 0;
		return true;
	}

	/// <summary>
	/// Walks up from the element: the first non-interactable CanvasGroup gives false, and a group
	/// with ignoreParentGroups stops the walk with true. A null transform returns true at once.
	/// </summary>
	bool IterativeParentInteractableCheck( Transform pTransform )
	{
		bool result = true;

		Transform parentTransform = pTransform;
		while( parentTransform != null )
		{
			CanvasGroup canvasGroup = parentTransform.GetComponent<CanvasGroup>();
			if( canvasGroup != null )
			{
				if( canvasGroup.interactable == false )
				{
					result = false;
					break;
				}
				else if ( canvasGroup.ignoreParentGroups == true )
				{
					break;
				}
			}

			parentTransform = parentTransform.transform.parent;
		}

		return result;
	}

	/// <summary>
	/// Uses the first interactable component in HappyButton, Button, EventTrigger order, then
	/// requires the CanvasGroup walk above to pass from that element.
	/// </summary>
	bool _ButtonInteractableCheck( ButtonCheckData pData )
	{
		bool button_interactable = false;

		Transform check_transform = null;
		if ( pData.check_happy_button != null && pData.check_happy_button.IsInteractable() == true )
		{
			check_transform = pData.check_happy_button.transform;
			button_interactable = true;
		}
		else if ( pData.check_button != null && pData.check_button.IsInteractable() == true )
		{
			check_transform = pData.check_button.transform;
			button_interactable = true;
		}
		else if ( pData.check_trigger != null && pData.check_trigger.isActiveAndEnabled == true )
		{
			check_transform = pData.check_trigger.transform;
			button_interactable = true;
		}

		bool canvasgroup_interactable = IterativeParentInteractableCheck( check_transform );
		if ( canvasgroup_interactable == false ) button_interactable = false;

		return button_interactable;
	}

	/// <summary>
	/// An active HappyButton whose animation state is "Disabled" counts as inactive, and the
	/// else-if chain then skips any Button on the same element.
	/// </summary>
	bool _ButtonActiveCheck( ButtonCheckData pData )
	{			
		bool button_active = false;
		
		if ( pData.check_happy_button != null && pData.check_happy_button.IsActive() == true )
		{
			if( pData.check_happy_button.GetAnimationSelectedState != "Disabled" )
			{
				button_active = true;
			}
		}
		else if ( pData.check_button != null && pData.check_button.IsActive() == true )
		{
			button_active = true;
		}
		else if ( pData.check_trigger != null && pData.check_trigger.isActiveAndEnabled == true )
		{
			button_active = true;
		}

		return button_active;
	}

	/// <summary>
	/// Returns whether the chosen checks equal pExpected, so pExpected false asks for a button that
	/// fails them. A missing or destroyed screen returns false whatever pExpected is.
	/// </summary>
	bool ButtonCheck( UIScreenBase pScreen, string pButton_name, bool pExpected, ButtonCheckType pButtonCheckFlags )
	{
		if( pScreen == false ) return false;

		/* Get button related components */
		ButtonCheckData data = new ButtonCheckData( pExpected );
		_FindButtonFromScreen( pScreen, pButton_name, ref data.check_happy_button, ref data.check_button, ref data.check_trigger );
		
		bool button_match = false;
		if( pButtonCheckFlags.HasFlag( ButtonCheckType.Active ) && pButtonCheckFlags.HasFlag( ButtonCheckType.Interactable ) )
		{
			/* Check for active state */
			button_match = _ButtonActiveCheck( data ) && _ButtonInteractableCheck( data );
		}
		else if( pButtonCheckFlags.HasFlag( ButtonCheckType.Active ) )
		{
			/* Check only for active state */
			button_match = _ButtonActiveCheck( data );
		}
		else if( pButtonCheckFlags.HasFlag( ButtonCheckType.Interactable ) )
		{
			/* Check only for interactable state */
			button_match = _ButtonInteractableCheck( data );
		}

		/* Check for criteria */
		return button_match == pExpected;
	}
	/// <summary>
	/// A running conditional action supplies its next step until its list ends; it is then cleared
	/// and all conditional actions are scanned in order, starting the first whose conditions all
	/// hold. This runs every frame, even after the main list ends.
	/// </summary>
	void CheckForConditionalAction( UIScreenBase[] pScreens, ref AutomationAction rAction )
	{
		if( Scripts[ScriptIndex_Current].ConditionalActions == null ) return;

		// Check to see if we've a conditional action already in progress
		ConditionalAction conditionalAction = GetCurrentConditionalAction();
		if( conditionalAction != null )
		{
			// If the index is valid, return the action
			if( conditionalAction.ActionIndex_Current < conditionalAction.Actions.Count )
			{
				rAction = conditionalAction.Actions[ conditionalAction.ActionIndex_Current ];
				return;
			}
			else
			{
				// Otherwise finish the action
				LogMessage( "Automation: Conditional action finished." );
				// After clearing, the scan below may restart this same action at once if its
				// conditions still hold.
				ConditionalActionIndex_Current = -1;
			}
		}

		// Comparison
		for( int ca = 0; ca < Scripts[ScriptIndex_Current].ConditionalActions.Count; ++ca )
		{
			// Check if conditional action meets the conditions
			int conditionsFulfilled = 0;
			// Set by a ScreenNameMatch condition and read by later conditions of the same action,
			// so the screen condition must come first.
			UIScreenBase screen = null;
			ConditionalAction ca_check = Scripts[ScriptIndex_Current].ConditionalActions[ ca ];
			for( int c = 0; c < ca_check.Conditions.Count; ++c )
			{
				bool conditionMet = false;
				ConditionalActionCondition condition = ca_check.Conditions[ c ];
				switch( condition.Type )
				{
					case ConditionalActionCondition.ConditionType.ScreenNameMatch:
					{
						for ( int s=0; s<pScreens.Length; ++s )
						{
							// Matches by GameObject name; the first match in the array is used.
							if( pScreens[s].name == condition.Value )
							{
								screen = pScreens[s];
								conditionMet = true;
								break;
							}
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.ButtonIsActive:
					{
						// continue skips to the next condition without counting this one, so the
						// action cannot start; the log only appears when this is the first
						// condition.
						if ( screen == null )
						{
							if( c == 0 ) LogMessage( "Automation: ButtonIsActive conditions require a previous screen condition." );
							continue;
						}
						else
						{
							conditionMet = ButtonCheck( screen, condition.Value, condition.Expected, ButtonCheckType.Active );
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.ButtonIsInteractable:
					{
						if ( screen == null )
						{
							if( c == 0 ) LogMessage( "Automation: ButtonIsInteractable conditions require a previous screen condition." );
							continue;
						}
						else
						{
							conditionMet = ButtonCheck( screen, condition.Value, condition.Expected, ButtonCheckType.Interactable );
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.CanvasGroupIsActive:
					{
						if ( screen == null )
						{
							if( c == 0 ) LogMessage( "Automation: ElementIsActive conditions require a previous screen condition." );
							continue;
						}
						else
						{
							UnityEngine.UI.Graphic ui_element = screen.GetScreenElementById( condition.Value );
							CanvasGroup canvasGroup = ui_element == null ? null : ui_element.GetComponent<CanvasGroup>();
							// Needs the element active, a CanvasGroup on it and alpha above zero.
							bool groupActive = ui_element != null && ui_element.IsActive() == true && canvasGroup != null && canvasGroup.alpha > 0.0f;
							if( groupActive == condition.Expected )
							{
								conditionMet = true;
							}
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.ElementIsActive:
					{
						if ( screen == null )
						{
							if( c == 0 ) LogMessage( "Automation: ElementIsActive conditions require a previous screen condition." );
							continue;
						}
						else
						{
							UnityEngine.UI.Graphic ui_element = screen.GetScreenElementById( condition.Value );
							bool active = ui_element != null && ui_element.IsActive();
							if( active == condition.Expected )
							{
								conditionMet = true;
							}
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.ActionsRemaining:
					{
						int actions_remaining = Actions.Count - ActionIndex_Current;
						// Parses as (text equals Value) == Expected. Example: 3 actions left
						// counting the current one, Value "0", Expected false: "3" == "0" is
						// false, false == false, so met.
						if( actions_remaining.ToString() == condition.Value == condition.Expected )
						{
							conditionMet = true;
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.UpgradesRemaining:
					{
						CarConfig carConfig = UserAccount.CurrentCar;
						if ( carConfig != null && carConfig.AvailableUpgrades != null )
						{
							int upgradesRemaining = carConfig.AvailableUpgrades.Count;
							if( upgradesRemaining.ToString() == condition.Value == condition.Expected )
							{
								conditionMet = true;
							}
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.ScriptFinished:
					{
						// Compared as the lowercase strings "true" or "false".
						string scriptFinished = Finished() == false ? "false" : "true";
						if( scriptFinished == condition.Value == condition.Expected )
						{
							conditionMet = true;
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.CanBuyNextCar:
					{
						bool canBuyNextCar = false;
						int nextCarIndex = GetNextCarIndex();
						if( nextCarIndex != -1 )
						{
							string nextCarId = CarLookup[ nextCarIndex ];
							// Offers are set by now, since the garage gate only opens in
							// GarageStatusSet, which fills them.
							for( int offerIndex = 0; offerIndex<GarageStatus_Offers.Count; ++offerIndex )
							{
								UI_CarDealer.CarOffer offer = GarageStatus_Offers[ offerIndex ];
								if( offer.Car.CarId != nextCarId ) continue;

								// Needs unlocked, not owned, affordable at the last refresh, and
								// NextCarLocked cleared by the next-car check.
								canBuyNextCar = offer.Locked == false && offer.Purchased == false && offer.CanAfford == true && NextCarLocked == false;
								break;
							}
						}

						string canBuyNextCarString = canBuyNextCar == false ? "false" : "true";
						if( canBuyNextCarString == condition.Value == condition.Expected )
						{
							conditionMet = true;
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.SelectedGarageIndex:
					{
						if ( screen == null )
						{
							if( c == 0 ) LogMessage( "Automation: SelectedGarageIndex conditions require a previous screen condition." );
							continue;
						}
						else
						{
							UICarDealer_Fraction carDealer = screen.GetComponent<UICarDealer_Fraction>();
							// A screen without the dealer component leaves this condition
							// uncounted.
							if( carDealer == null ) continue;

							if( carDealer.SelectedCarIndex.ToString() == condition.Value == condition.Expected )
							{
								conditionMet = true;
							}
						}
						break;
					}
					case ConditionalActionCondition.ConditionType.RepairCheck:
					{
						// Convert.ToInt32 throws on non-numeric text, which propagates out of
						// Update. Example: Value "40", Expected true, health 30: 30 <= 40 is true,
						// so met.
						int repairHealth = System.Convert.ToInt32( condition.Value );
						if( UserAccount.PlayerHealth.UpdatedCurrentHealth <= repairHealth == condition.Expected )
						{
							conditionMet = true;
						}
						break;
					}
					default:
					{
						// Unknown types are never met, so an action containing one cannot start.
						LogMessage( "Automation: Unknown condition type." );
						break;
					}
				}

				if( conditionMet == true )
				{
					conditionsFulfilled++;
				}
			}

			// Conditions met
			if( conditionsFulfilled == ca_check.Conditions.Count )
			{
				// An action with no conditions matches every scan, since 0 equals 0. The action
				// starts at step 0, which replaces the main step this frame.
				LogMessage( "Automation: Conditional action started - " + ca_check.Comment );
				ConditionalActionIndex_Current = ca;
				ca_check.ActionIndex_Current = 0;
				rAction = ca_check.Actions[ ca_check.ActionIndex_Current ];
				return;
			}
		}
	}

	int GetScriptIndexByName( string pName )
	{
		int scriptIndex = -1;
		for( int s=0; s<Scripts.Count; ++s )
		{
			if( Scripts[s].Name != pName ) continue;

			scriptIndex = s;
			break;
		}
		return scriptIndex;
	}

	/// <summary>
	/// Resolves batches down to a playable script, then points Actions and ConditionalActions at it
	/// and starts at step 0.
	/// </summary>
	void StartScript()
	{
		if( ScriptIndex_Current == -1 ) return;

		// A batch child that is itself a batch is pushed too, giving nested batches.
		while( Scripts[ ScriptIndex_Current ].Type == AutomationScript.ScriptType.Batch )
		{
			StartBatchScript( ScriptIndex_Current );
			ScriptIndex_Current = NextBatchScript();
		}

		ScriptStartTime = Time.unscaledTime;

		Actions = Scripts[ ScriptIndex_Current ].Actions;
		ConditionalActions = Scripts[ ScriptIndex_Current ].ConditionalActions;
		ActionIndex_Current = 0;
		ConditionalActionIndex_Current = -1;

		// If any conditional action uses CanBuyNextCar, the garage and next-car gates are re-armed
		// so fresh data arrives before the first step.
		if( ConditionalActions != null )
		{
			for( int ca=0; ca<ConditionalActions.Count; ++ca )
			{
				for( int c=0; c<ConditionalActions[ ca ].Conditions.Count; ++c )
				{
					if( ConditionalActions[ ca ].Conditions[ c ].Type != ConditionalActionCondition.ConditionType.CanBuyNextCar ) continue;

					RefreshGarageStatus();
					CheckNextCarLocked();
					// The break leaves only this action's conditions; re-arming again for a later
					// action just resets the same flags.
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only Index is set; the counters keep BatchScriptRuntimeDetails' starting values.
	/// </summary>
	void StartBatchScript( int pIndex )
	{
		BatchScriptRuntimeDetails details = new BatchScriptRuntimeDetails();
		details.Index = pIndex;
		BatchScriptDetails.Add( details );
	}

	void EndBatchScript()
	{
		// Pops the innermost batch.
		BatchScriptDetails.RemoveAt( BatchScriptDetails.Count-1 );
	}

	BatchScriptRuntimeDetails GetCurrentBatchScript()
	{
		if( BatchScriptDetails.Count <= 0 ) return null;

		return BatchScriptDetails[ BatchScriptDetails.Count-1 ];
	}

	/// <summary>
	/// Each call adds one to LoopCount; when it exceeds the current entry's LoopCount the iterator
	/// moves on with LoopCount 1. Example: entries A(2), B(1), on A with LoopCount 1: next call
	/// gives 2, A again; the following gives 3, so B runs with 1. Exhausted batches are popped and
	/// the parent advanced recursively. No batch running gives -1.
	/// </summary>
	int NextBatchScript()
	{
		BatchScriptRuntimeDetails runtimeDetails = GetCurrentBatchScript();
		if( runtimeDetails == null || runtimeDetails.Index == -1 ) return -1;

		AutomationScript batchScript = Scripts[ runtimeDetails.Index ];

		runtimeDetails.LoopCount++;
		while( runtimeDetails.LoopCount > batchScript.BatchScripts[ runtimeDetails.Iterator ].LoopCount )
		{
			runtimeDetails.Iterator++;
			runtimeDetails.LoopCount = 1;
			if( runtimeDetails.Iterator >= batchScript.BatchScripts.Count ) break;
		}

		if( runtimeDetails.Iterator >= batchScript.BatchScripts.Count )
		{
			EndBatchScript();
			runtimeDetails = GetCurrentBatchScript();
			if( runtimeDetails == null || runtimeDetails.Index == -1 ) return -1;
			return NextBatchScript();
		}

		LogMessage( "Automation: New batch script: " + batchScript.BatchScripts[ runtimeDetails.Iterator ].Name );
		// A child name with no matching script gives -1, which ProcessActions treats as the end of
		// the run.
		int newScriptIndex = GetScriptIndexByName( batchScript.BatchScripts[ runtimeDetails.Iterator ].Name );
		return newScriptIndex;
	}

	/// <summary>
	/// A null action closes the script only after 15 s without work, during which conditional
	/// actions may still start. The action targets the first screen whose GameObject name equals
	/// ScreenName.
	/// </summary>
	void ProcessActions()
	{
		// Fetch current action
		AutomationAction action = GetCurrentAction();

		// Check for fallback finishing
		if( action == null && Time.unscaledTime - LastActionProcessedTime >= 15.0f )
		{
			// Logs elapsed minutes, then moves to the next batch child or stops when
			// NextBatchScript returns -1.
			LogMessage( "Automation: No actions remaining. Script finished. Time Taken (minutes): " + ( ( Time.unscaledTime - ScriptStartTime ) / 60.0f ) );
			LogMessage( "Automation: Log progress for:  " + DebugCanvas.GameSparksUserName );

			ScriptIndex_Current = NextBatchScript();
			if( ScriptIndex_Current != -1 )
			{
				StartScript();
			}
			return;
		}

		// Fetch all the active screens
		UIScreenBase screen = null;
		// A scene-wide search every frame; conditional actions see the same array.
		UIScreenBase[] screens = GameObject.FindObjectsOfType<UIScreenBase>();

		// Check for a conditional action
		CheckForConditionalAction( screens, ref action );
		if( action == null ) return;

		// Updated only when there is a step to run, which is what the 15-second fallback measures.
		LastActionProcessedTime = Time.unscaledTime;

		// Fetch the screen to apply the action to
		for( int s=0; s<screens.Length; ++s )
		{
			if( screens[ s ].name != action.ScreenName ) continue;
			
			screen = screens[ s ];
			break;
		}

		// Process the action
		switch( action.Type )
		{
			case AutomationAction.ActionType.Click:
			case AutomationAction.ActionType.PointerDown:
			{
				_ProcessAction_Click( action, screen );
				break;
			}
			case AutomationAction.ActionType.Input:
			{
				_ProcessAction_Input( action, screen );
				break;
			}
			case AutomationAction.ActionType.Wait:
			{
				_ProcessAction_Wait( action, screen );
				break;
			}
			case AutomationAction.ActionType.LoopStart:
			{
				StartLoop( action );
				// Advances at once so the next frame runs the first body step.
				ActionCompleted();
				break;
			}
			case AutomationAction.ActionType.LoopEnd:
			{
				bool loop_complete = EndLoop( action );
				// A repeating loop has already moved the index in EndLoop, so no advance.
				if( loop_complete == true ) ActionCompleted();
				break;
			}
			case AutomationAction.ActionType.RaceCheat:
			{
				LogMessage( "Automation: Applying race cheat:  " + action.CheatType );
				// Stored globally for race code to read; the action completes at once.
				RaceCheatData.CurrentRaceCheat = action.CheatType;
				ActionCompleted();
				break;
			}
			case AutomationAction.ActionType.LogProgress:
			{
				LogMessage( "Automation: Log progress for:  " + DebugCanvas.GameSparksUserName );
				ActionCompleted();
				break;
			}
			case AutomationAction.ActionType.StopScript:
			{
				LogMessage( "Automation: Stopping script" );
				// Advances first, then sets the main index to -1, so the script closes through the
				// 15-second fallback.
				ActionCompleted();
				StopCurrentScript();
				break;
			}
			case AutomationAction.ActionType.SelectNextCar:
			{
				_ProcessAction_SelectNextCar( action, screen );
				break;
			}
			default:
			{
				// Unknown types never advance, so the script stays on this step every frame.
				LogMessage( "Automation: Unknown action type");
				break;
			}
		}
	}
}
