// Stand-in for the NiceVibrations haptics plug-in: each call writes one log line.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false) { Debug.Log("Haptic " + type); }

        public static void iOSInitializeHaptics() { Debug.Log("Haptic initialize"); }

        public static void iOSReleaseHaptics() { Debug.Log("Haptic release"); }
    }
}
