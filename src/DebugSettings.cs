/// <summary>
/// It create settings context for the debug library. 
/// It also create settings context to test features.
/// </summary>
public static class DebugSettings {
    /// <summary>
    /// Dynamic Flag -> Use or no debug library features.
    /// </summary>
    public static bool DebugMode = true;

    /// <summary>
    /// Dynamic Flag -> true case always show the offline earning popup.
    /// </summary>
    public static bool RewardAlwaysShow = false;

    /// <summary>
    /// Dynamic number -> Elapsed time when always show the offline earning popup.
    /// </summary>
    public static int RewardElapsedTime = 220000;

    /// <summary>
    /// Dynamic Flag -> true case the skins are all free between them.
    /// </summary>
    public static bool ThemeSkinShowAll = false;

}
