/*
 * Starts the attribution SDK in debug mode from a single persistent instance and requests
 * conversion data; a later duplicate destroys its own game object in Start. The public methods
 * with callback-style names have empty bodies, so anything passed to them is dropped.
 */
using UnityEngine;

using System.Collections.Generic;

public class AppsflyerSetup : MonoBehaviour {
    private bool tokenSent;
    private static AppsflyerSetup instance;

    private void Start() {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);

        AppsFlyer.setIsDebug(true);
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.loadConversionData("StartUp");
    }

    private void Update() { }

    public void didReceiveConversionData(string conversionData) { }

    public void didReceiveConversionDataWithError(string error) { }

    public void didFinishValidateReceipt(string validateResult) { }

    public void didFinishValidateReceiptWithError(string error) { }

    public void onAppOpenAttribution(string validateResult) { }

    public void onAppOpenAttributionFailure(string error) { }

    public void onInAppBillingSuccess() { }

    public void onInAppBillingFailure(string error) { }

    /// <summary>
    /// Each call builds a new one-entry dictionary whose key is also the event name; Dictionary.Add
    /// throws on a null key.
    /// </summary>
    public static void TrackCustomEvent(string key, string value) {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add(key, value);
        AppsFlyer.trackRichEvent(key, eventValue);
    }
}
