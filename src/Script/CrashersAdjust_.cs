/*
 * Starts the Adjust SDK when this component awakes, using the app token and environment set in the
 * inspector, with verbose SDK logging. A delegate is registered so that each change in attribution
 * has its fields written to the Unity log.
 */
using UnityEngine;
using com.adjust.sdk;

public class CrashersAdjust : MonoBehaviour {
    public string appToken = "YOUR_ADJUST_APP_TOKEN";
    public AdjustEnvironment adjustEnvironment = AdjustEnvironment.Production;

    void Awake () {
        Debug.Log("ADJUST: Starting Adjust.");
        var adjustConfigc = new com.adjust.sdk.AdjustConfig(
            appToken,
            adjustEnvironment);
        adjustConfigc.setLogLevel(com.adjust.sdk.AdjustLogLevel.Verbose);
        adjustConfigc.setAttributionChangedDelegate(this.AttributionChanged, "Adjust");
        
        // The log level and attribution delegate go on the config object before it is passed to
        // Adjust.start.
        com.adjust.sdk.Adjust.start(adjustConfigc);
    }


    /// <summary>
    /// Called through the delegate set in Awake. It only writes to the log and changes no game
    /// state.
    /// </summary>
    public void AttributionChanged(AdjustAttribution attribution) {
        Debug.Log("ADJUST: Adjust attribution changed!");

        Debug.Log("ADJUST: trackerToken: " + attribution.trackerToken);
        Debug.Log("ADJUST: trackerName : " + attribution.trackerName);
        Debug.Log("ADJUST: network     : " + attribution.network);
        Debug.Log("ADJUST: campaign    : " + attribution.campaign);
        Debug.Log("ADJUST: adgroup     : " + attribution.adgroup);
        Debug.Log("ADJUST: creative    : " + attribution.creative);
        Debug.Log("ADJUST: clickLabel  : " + attribution.clickLabel);
        Debug.Log("ADJUST: adid        : " + attribution.adid);
    }
}
