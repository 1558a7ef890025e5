/*
 * Keeps one persistent instance that starts the ad, analytics, cloud game-services and Facebook
 * SDKs; a later copy destroys its own game object in Awake before initializing anything. A
 * logged-in Facebook user triggers a player-data load once that SDK finishes initializing.
 */
using UnityEngine;

using AppodealAds.Unity.Api;
using GameAnalyticsSDK;
using CloudOnce;
using Facebook.Unity;

public class AppodealInitScript : MonoBehaviour {
    public static AppodealInitScript instance;

    public bool gameServicesInited;

    private void Awake() {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }

        string appKey = "YOUR_APPODEAL_APP_KEY";

        // Skipped once the completion callback has set gameServicesInited.
        if (!gameServicesInited) {
            InitCloudOnce();
        }

        Appodeal.setTesting(false);
        Appodeal.disableLocationPermissionCheck();
        Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
        
        GameAnalytics.Initialize();
        InitFacebook();

        instance = this;
        DontDestroyOnLoad(this);
    }

    public void InitCloudOnce() {
        // Removing the handler before adding it keeps it registered only once if this is called
        // again.
        Cloud.OnInitializeComplete -= CloudOnceInitializeComplete;
        Cloud.OnInitializeComplete += CloudOnceInitializeComplete;
        Cloud.Initialize(false, SecPlayerPrefs.SecurePlayerPrefs.HasKey("connected_to_game_services"), false);
    }

    public void InitFacebook() {
        if (!FB.IsInitialized) {
            // Initialize the Facebook SDK
            FB.Init(FBInitCallback, null);
        } else {
            // If already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void FBInitCallback() {
        if (FB.IsLoggedIn) {
            // for autoauth facebook users
            BackendCommunicationHandler.instance.LoadPlayerData();
        }
    }

    public void CloudOnceInitializeComplete() {
        // The handler unsubscribes itself, so it reacts to only one completion.
        Cloud.OnInitializeComplete -= CloudOnceInitializeComplete;
        gameServicesInited = true;
    }
}
