/*
 * Moves the player ball by one-finger or mouse drag. On each physics step while pressed, the
 * pointer movement since the previous step becomes an impulse scaled for the canvas size, and
 * velocity is clamped per axis. While the ball is alive it publishes CameraPosition and
 * AttackPosition, points between the ball and the stage centre that the camera and enemies follow.
 * Once farther than stageRadius from the stage centre it is marked destroyed, sinks along z and is
 * then parked at z 100. StopInput and ResumeInput gate the drag input, and AddStage must come
 * first for the ball to move or be judged out.
 */
using System;
using UnityEngine;

public class PlayerController : MonoBehaviour {

    [Tooltip("Is the ball controllable for the user?")]
    public bool controllable = false;

    /**
        Positional variables
    */
    private Rigidbody2D rigidBody2D;
    /// <summary>
    /// -1 marks that no previous pointer sample exists, so the first pressed step only records its
    /// position.
    /// </summary>
    private float mouseXPrev, mouseYPrev;

    private float prevX, prevY;
    private float velX, velY;
    private float movementDistance;
    private Quaternion rotationQuaternion;
    private Quaternion previousRotationQuaternion;

    private float positionX;

    private float positionY;

    private float destroyPositionZ;

    private float destroyTime;

    private float ballForceX;

    private float ballForceY;


    /**
        Stage properties
    */
    private GameObject stageObject;
    private float stageRadius;

    /// <summary>
    /// Also overwritten from outside through SetCameraPosition.
    /// </summary>
    private Vector3 cameraPosition;
    private Vector3 attackPosition;

    private float movementMultiplyRelation;

    public Vector3 CameraPosition {
        get {
            return this.cameraPosition;
        }
    }


    public Vector3 AttackPosition {
        get {
            return this.attackPosition;
        }
    }

    private bool destroyed = false;
    private bool stopped = false;

    public PlayerUpdates playerUpdates;

    public PlayerUpdates PlayerUpdates {
        get {
            return this.playerUpdates;
        }
    }

    public void SetCameraPosition(Vector3 cameraPosition) {
        this.cameraPosition = cameraPosition;
    }

    void Start() {
        rigidBody2D = this.gameObject.GetComponent<Rigidbody2D>();
        rotationQuaternion = new Quaternion(0, 0f, 0f, 1f);
        previousRotationQuaternion = rotationQuaternion;
        velX = velY = 0f;

        float scaleMultiplicy = GameObject.Find("CanvasUI").transform.localScale.x;

        // The multiplier grows as the canvas scale shrinks: a scale of 0.5 gives 1.5 ×
        // InputMultiplyRelation, and a scale of 1 gives exactly InputMultiplyRelation.
        movementMultiplyRelation = Constants.InputMultiplyRelation * (2f - scaleMultiplicy);
    }

    public void AddStage(GameObject stageObject, float stageRadius) {
        this.stageObject = stageObject;
        this.stageRadius = stageRadius;
    }

    /// <summary>
    /// Aligns the previous position with the current one, so the next step adds no roll for a jump
    /// in position.
    /// </summary>
    public void StopMovement() {
        prevX = this.gameObject.transform.position.x;
        prevY = this.gameObject.transform.position.y;
    }

    /// <summary>
    /// The null check covers a call before Start has fetched the rigidbody; input stays blocked
    /// until ResumeInput.
    /// </summary>
    public void StopInput() {
        if(rigidBody2D != null) {
            rigidBody2D.velocity = Vector2.zero;
            rigidBody2D.angularVelocity = 0f;
        }
        this.stopped = true;
    }

    public void ResumeInput() {
        this.stopped = false;
    }

    public bool IsStopped() {
        return stopped || destroyed;
    }

    public bool IsOut() {
        // With no stage the ball is never out, so it cannot be destroyed before AddStage.
        if(this.gameObject == null || this.gameObject.transform == null || stageObject == null) {
            return false;
        }
        return Vector2.Distance(this.gameObject.transform.localPosition, stageObject.transform.localPosition) > stageRadius;
    }

    void FixedUpdate() {

        // Check stage exists
        if(controllable && stageObject == null) {
            // Only a controllable ball requires a stage, and this error is logged on every physics
            // step until one is added.
            Debug.LogError("[Sumo Ball] No Stage Object in Player Controller");
            return;
        }

        // Check outside
        if(IsOut() && !destroyed) {
            rigidBody2D.angularDrag = Constants.PlayerDestroyReductionDrag;
            rigidBody2D.drag = Constants.PlayerDestroyReductionDrag;
            destroyPositionZ = transform.localPosition.z;
            destroyed = true;
            destroyTime = 0f;
        }

        // Move On Destroyed
        if(destroyed) {
            // Once the sink target is reached, the ball is parked at z 100 and each later step
            // returns here, skipping input and rotation.
            if(transform.localPosition.z >= Constants.PlayerDestroyPosition) {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 100f);
                return;
            }
            destroyTime += Time.fixedDeltaTime;
            float relation = destroyTime / Constants.PlayerDestroyEndTime;
            relation = 1f - Mathf.Cos(relation * Mathf.PI * 0.5f);
            float z = Mathf.Lerp(destroyPositionZ, Constants.PlayerDestroyPosition, relation);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
        }

        positionX = this.gameObject.transform.position.x;
        positionY = this.gameObject.transform.position.y;

        // Movement Controller (Possible: Keyboard / Mouse / Touch)
        if(controllable && !destroyed && stageObject != null) {
            // Updated only while alive, so after destruction the camera and enemies keep the last
            // published points.
            cameraPosition = Vector3.Lerp(transform.localPosition, stageObject.transform.localPosition, Constants.GamePlayerRelativeCameraPosition);
            attackPosition = Vector3.Lerp(transform.localPosition, stageObject.transform.localPosition, Constants.GamePlayerRelativeAttackPosition);

            // On a device this needs exactly one touch, so a second finger stops the push and
            // resets the previous sample.
            if(InputUtils.IsScreenPressed(1) && !this.stopped) {
                Vector2 mousePos = InputUtils.GetOneTouchPosition();

                if(mouseXPrev != -1) {
                    if(mouseXPrev != mousePos.x || mouseYPrev != mousePos.y) {
                        // Force equals pointer delta in pixels times the multiplier; a 20 pixel
                        // move with a multiplier of 0.01 gives an impulse of 0.2.
                        ballForceX = ((mousePos.x - mouseXPrev) * movementMultiplyRelation);
                        ballForceY = ((mousePos.y - mouseYPrev) * movementMultiplyRelation);

                        //mode API https://forum.unity.com/threads/changes-to-unity-rigidbody-api-regarding-mass-drag-and-velocity.506048/


                        rigidBody2D.AddForce(new Vector2(ballForceX, ballForceY), ForceMode2D.Impulse);

                        // The clamp runs only right after an input impulse, and each axis is
                        // limited separately.
                        if(rigidBody2D.velocity.x > Constants.PlayerMaxVelocity) {
                            rigidBody2D.velocity = new Vector2(Constants.PlayerMaxVelocity, rigidBody2D.velocity.y);
                        }

                        if(rigidBody2D.velocity.x < -Constants.PlayerMaxVelocity) {
                            rigidBody2D.velocity = new Vector2(-Constants.PlayerMaxVelocity, rigidBody2D.velocity.y);
                        }

                        if(rigidBody2D.velocity.y > Constants.PlayerMaxVelocity) {
                            rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, Constants.PlayerMaxVelocity);
                        }

                        if(rigidBody2D.velocity.y < -Constants.PlayerMaxVelocity) {
                            rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, -Constants.PlayerMaxVelocity);
                        }
                    }
                }

                mouseXPrev = mousePos.x;
                mouseYPrev = mousePos.y;
            } else {
                // Resetting on release keeps the next press from turning the gap between touches
                // into one large impulse.
                mouseXPrev = -1f;
                mouseYPrev = -1f;
            }
        }

        // Move Towards Current Body Position
        velX += (positionX - prevX) * Constants.BallDistancePixelsRelation / ((this.gameObject.transform.localScale.x) * Constants.BallSpeedScaleMultiplicy);
        // Same rolling calculation as the enemy: displacement scaled by the ball's size builds a
        // velocity that then decays.
        velY += (positionY - prevY) * Constants.BallDistancePixelsRelation / ((this.gameObject.transform.localScale.x) * Constants.BallSpeedScaleMultiplicy);

        // Friction factor, not entirely necessary
        velX *= Constants.BallSpeedFinalMultiplicy;
        velY *= Constants.BallSpeedFinalMultiplicy;

        movementDistance = Vector2.Distance(Vector2.zero, new Vector2(velX, velY));

        if(movementDistance > 0) {
            // The axis lies perpendicular to the motion so the ball rolls the way it moves, with
            // the new rotation composed onto the last one.
            rotationQuaternion = Quaternion.AngleAxis(movementDistance * Constants.BallDistanceAngleRelation, new Vector3(velY / movementDistance, -velX / movementDistance, 0f));
            rotationQuaternion *= previousRotationQuaternion;
            rigidBody2D.transform.rotation = rotationQuaternion;
            previousRotationQuaternion = rotationQuaternion;
        }

        // Stored so the next step measures only its own displacement.
        prevX = positionX;
        prevY = positionY;
    }
}
