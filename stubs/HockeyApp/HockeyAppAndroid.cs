// Stand-in for HockeyApp's Android component (crash reports and update alerts): the service cannot be reached from
// here and the app is not authenticated with it, so Init only says so; no crash report is sent, no update is offered.
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
	public string appID;
	public string secret;
	public string packageID;
	public string serverURL;
	public string logPostfix;
	public bool autoUploadCrashes;
	public bool updateAlert;

	public void Init()
	{
		Debug.Log("HockeyApp: not available, crash reports are not sent (" + packageID + ")");
	}
}
