/*
 * Shows the frame rate in the sibling UI Text. A coroutine started in Start counts frames over
 * each updateFrequency seconds of real time and writes frames per elapsed second with no decimals.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UnityCommon {
    [RequireComponent(typeof(Text))]
    public class FpsDisplay : MonoBehaviour {
        [SerializeField] private float updateFrequency = 1.0f;

        private Text text;

        private void Awake() {
            text = GetComponent<Text>();
        }
        private void Start() {
            StartCoroutine(UpdateCounter());
        }

        public void Reset() {
            StartCoroutine(UpdateCounter());
        }

        private IEnumerator UpdateCounter() {
            // Waits in unscaled time, so the reading keeps updating even while Time.timeScale is
            // 0.
            var waitForDelay = new WaitForSecondsRealtime(updateFrequency);

            while (true) {
                var lastFrameCount = Time.frameCount;
                var lastTime = Time.realtimeSinceStartup;

                yield return waitForDelay;

                var timeSpan = Time.realtimeSinceStartup - lastTime;
                var frameCount = Time.frameCount - lastFrameCount;

                text.text = string.Format("{0:0.} FPS", frameCount / timeSpan);
            }
        }
    }
}
