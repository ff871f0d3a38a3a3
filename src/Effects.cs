using UnityEngine;

public static class Effects {
    /// <summary>
    /// Pause or Resume the game time, so the game advances or not.
    /// It usefull to pause the game.
    /// </summary>
    public static void PauseResumeEffect(bool isPause = true) {
        // Call once per frame for a gradual ramp. Each call changes timeScale by one step and
        // clamps it to 0..1.
        if (isPause && Time.timeScale > 0) {
            float newTime = Time.timeScale - Constants.EffectPauseAddEachFrame;
            if (newTime < 0) {
                newTime = 0;
            }
            Time.timeScale = newTime;
            // Keeps fixedDeltaTime proportional to timeScale, so physics steps stay in step with
            // the slowed clock.
            Time.fixedDeltaTime = Time.timeScale * Constants.GameTimeEachFrame;
        }
        // Skipped while timeScale is already 1, so repeated resume calls do nothing.
        if (!isPause && Time.timeScale < 1) {
            float newTime = Time.timeScale + Constants.EffectPauseAddEachFrame;
            if (newTime > 1) {
                newTime = 1;
            }
            Time.timeScale = newTime;
            Time.fixedDeltaTime = Time.timeScale * Constants.GameTimeEachFrame;
        }
    }
    /// <summary>
    /// Cancel the game time effect and always set the game time to the default value.
    /// </summary>
    public static void CancelPause() {
        // Jumps straight to normal speed instead of ramping, and resets fixedDeltaTime to match.
        Time.timeScale = 1;
        Time.fixedDeltaTime = Time.timeScale * Constants.GameTimeEachFrame;
    }
}
