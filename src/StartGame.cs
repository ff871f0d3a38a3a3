using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using ZentaBex;

/// <summary>
/// Bootstraps analytics and iOS haptics on startup and reports app lifecycle events to analytics.
/// </summary>
public class StartGame : MonoBehaviour
{

    void Awake()
    {
        // Analytics is initialized in Awake so it is ready before the AppStart and GameStart
        // events sent from Start.
        AnalyticsService.Initialize();
        Debug.Log("-[Sumo Balls]: Application starting");
        MMVibrationManager.iOSInitializeHaptics();
    }

    void Start()
    {
        AnalyticsService.AppStart();
        AnalyticsService.GameStart();
    }

    void Vibrate(HapticTypes hapticType) {
        MMVibrationManager.Haptic(hapticType);
    }

    void OnApplicationFocus(bool focus) {
        if (focus) {
            AnalyticsService.SendAutoDataToFacebook();
        }
    }    

    // Called by Unity player when leaving the app on iPhone (goes to background), and with false
    // when the app comes back, which reports nothing
    void OnApplicationPause(bool pause) {
        if (!pause) { return; }
        Debug.Log("-[Sumo Balls]: Application ending after " + Time.time + " seconds");
        AnalyticsService.GameOver();
    }    

    // Called by Unity player when leaving the app on pc editor (also on iPhone)
    void OnApplicationQuit() {
        // Only the editor reports here, because on device OnApplicationPause already sends
        // GameOver and would otherwise report twice.
        if (Application.isEditor) {
            Debug.Log("-[Sumo Balls]: Application ending after " + Time.time + " seconds");
            AnalyticsService.GameOver();
        }
    }

    void OnDisable() {
        MMVibrationManager.iOSReleaseHaptics();
    }
}
