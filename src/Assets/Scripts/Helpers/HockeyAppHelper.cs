using UnityEngine;

public class HockeyAppHelper : MonoBehaviour {

	/**
	*	 Hockey App IDs, Secrets etc.
	**/
	static HockeyAppHelper _this;


	[SerializeField]
	/** IDs, Secrets should never get pushed to git, if something should be added, contact GameSparks Manager **/
	string AndroidAppId = string.Empty;
	
	[SerializeField]
	/** IDs, Secrets should never get pushed to git, if something should be added, contact GameSparks Manager **/
	string AndroidSecret = string.Empty;
	
	[SerializeField]
	/** IDs, Secrets should never get pushed to git, if something should be added, contact GameSparks Manager **/
	string IOSAppId = string.Empty;
	
	[SerializeField]
	/** IDs, Secrets should never get pushed to git, if something should be added, contact GameSparks Manager **/
	string IOSSecret = string.Empty;
	
	[SerializeField]
	string PackageID = "com.examplestudio.crashers";

	bool initialized = false;

	/// <summary>
	/// Null until some instance has run Awake; a later Awake replaces it.
	/// </summary>
	public static HockeyAppHelper Instance{
		get{
			return _this;
		}
	}
	
	void Awake(){
		_this = this;
	}
	
	/// <summary>
	/// Only the first call per instance has any effect. The created manager object survives scene
	/// loads.
	/// </summary>
	public void Init(){
		if(initialized){
			return;
		}
		initialized = true;

		var go  = new GameObject("HockeyAppManager");
		var android  = go.AddComponent<HockeyAppAndroid>();

		android.appID = AndroidAppId;
		android.secret = AndroidSecret;
		android.autoUploadCrashes = true; 
		android.updateAlert = false;
		android.packageID = PackageID;
		android.serverURL = string.Empty;
		// Reports carry the GameSparks user name and device id as read at this call, not later
		// changes.
		android.logPostfix = " CSID: " + DebugCanvas.GameSparksUserName + " ¬ DeviceId: " + SystemInfo.deviceUniqueIdentifier.ToString();

		android.Init ();

		DontDestroyOnLoad (go);
		
	}
}
