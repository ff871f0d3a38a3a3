/*
 * Moves the camera each frame toward a target built from the player's CameraPosition plus the
 * camera's starting x/y offset, easing with Vector3.SmoothDamp and always keeping the camera's own
 * z. FollowToNextStage swaps that target for a fixed stage point with its own smoothing time and
 * raises flagArriveToStage once the camera is within 0.05 units; FollowToPlayer restores normal
 * following. Stop freezes Update until ForceMove runs. Update skips the move when neither the
 * player's camera point nor the camera has changed since the previous frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

    public PlayerController playerController;

    [Tooltip("Lerp Speed")]
    [Range(0.01f, 10)]
    public float lerpSpeed = Constants.GameCameraLerpSpeed;

    /// <summary>
    /// SmoothDamp reads and updates this by ref; it must survive between frames for the easing to
    /// stay continuous.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    private Vector3 playerPreviousPosition = Vector3.zero;

    /// <summary>
    /// Camera x/y captured in Start and added as a fixed offset to the player's camera point.
    /// </summary>
    private Vector3 initialCameraPosition;

    private Vector3 nextStageVector = Vector3.zero;

    private bool stopMovement = false;

    void Start() {
        initialCameraPosition = this.gameObject.transform.position;
    }

    /// <summary>
    /// Clears Stop and takes one SmoothDamp step at once, after which Update carries on following.
    /// </summary>
    public void ForceMove() {
        stopMovement = false;
        playerPreviousPosition = playerController.CameraPosition;
        Vector3 to = new Vector3(playerController.CameraPosition.x + initialCameraPosition.x, playerController.CameraPosition.y + initialCameraPosition.y, this.gameObject.transform.position.z);
        this.gameObject.transform.position = Vector3.SmoothDamp(this.gameObject.transform.position, to, ref velocity, lerpSpeed);
    }

    /// <summary>
    /// Snaps with no easing, offsetting by Constants.CameraDefaultPosition rather than the position
    /// captured in Start.
    /// </summary>
    public void ForcePosition(Vector3 position) {
        this.gameObject.transform.position = new Vector3(position.x + Constants.CameraDefaultPosition.x, position.y + Constants.CameraDefaultPosition.y, this.gameObject.transform.position.z);
    }

    public void Stop() {
        this.stopMovement = true;
    }

    private bool flagNextStage = false;
    public bool flagArriveToStage = false;

    public void FollowToNextStage(Vector3 nextStageVector) {
        this.flagNextStage = true;
        this.lerpSpeed = Constants.GameCameraLerpSpeedToNextStage;
        // The parameter shadows the field, so the field has to be written through this.
        this.nextStageVector = new Vector3(nextStageVector.x + Constants.CameraDefaultPosition.x, nextStageVector.y + Constants.CameraDefaultPosition.y, this.gameObject.transform.position.z);
        this.flagArriveToStage = false;
    }

    public void FollowToPlayer() {
        this.lerpSpeed = Constants.GameCameraLerpSpeed;
        // Hands the last player camera point recorded by Update back to the player, then stores
        // the camera's own position for the next change check.
        playerController.SetCameraPosition(playerPreviousPosition);
        playerPreviousPosition = this.gameObject.transform.position;
        this.flagNextStage = false;
    }

    public bool IsArriveToStage() {
        return flagNextStage && flagArriveToStage;
    }

    void Update() {

        if(stopMovement) {
            return;
        }

        if(playerController == null) {
            return;
        }

        // https://docs.unity3d.com/ScriptReference/Vector3.SmoothDamp.html
        Vector3 to = new Vector3(playerController.CameraPosition.x + initialCameraPosition.x, playerController.CameraPosition.y + initialCameraPosition.y, this.gameObject.transform.position.z);

        if(flagNextStage) {
            to = nextStageVector;
        }

        // On arrival the normal smooth time is restored and every later frame returns here without
        // moving, until FollowToPlayer clears flagNextStage.
        if(flagNextStage && Vector3.Distance(to, this.gameObject.transform.position) < 0.05f) {
            this.lerpSpeed = Constants.GameCameraLerpSpeed;
            this.flagArriveToStage = true;
            return;
        }

        // Vector3.Equals compares exactly, so any tiny drift still counts as a change.
        if(playerPreviousPosition.Equals(playerController.CameraPosition) && to.Equals(this.gameObject.transform.position)) {
            return;
        }

        this.gameObject.transform.position = Vector3.SmoothDamp(this.gameObject.transform.position, to, ref velocity, lerpSpeed);

        // Stored for the change check on the next frame.
        playerPreviousPosition = playerController.CameraPosition;
    }
}
