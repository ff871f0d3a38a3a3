/*
 * Drives an enemy ball inside a circular stage. On each physics step it pushes the ball with an
 * impulse toward the player's AttackPosition or toward the stage centre, depending on its AI
 * tactic, and clamps the velocity on each axis. Once the ball is farther than stageRadius from the
 * stage centre, it reports its reward to characterController through SendMessage and, unless the
 * player has already fallen out, shows a coin effect and reward text. It then sinks along z and
 * destroys itself. A rolling rotation is built from how far the ball moved each step. All movement
 * is skipped until AddStage is called, and SetCamera, SetPlayerController and
 * SetCharacterController supply the other objects the step uses.
 */
using System;
using UnityEngine;

public class EnemyController : MonoBehaviour {

    [Range(0.1f, 20f)]
    public float ballSpeed = 1f;

    /// <summary>
    /// Range in seconds from which the tactic-switch period is drawn in AIChange mode.
    /// </summary>
    private GeneralFromToModel aiSwitchTime;
    /// <summary>
    /// Configured mode; currentAiType is the tactic actually applied, and in AIChange mode it is
    /// redrawn periodically.
    /// </summary>
    private int aiType = Constants.AIAttackToCenterAndOut;
    private int currentAiType = 1;
    /// <summary>
    /// Seconds the current tactic lasts, compared against timeElapsed.
    /// </summary>
    private int currentAiSwithTime = 5;
    /// <summary>
    /// Multiplier applied to every impulse this enemy receives.
    /// </summary>
    public float enemySpeedRelation = 1f;

    private Rigidbody2D rigidBody2D;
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

    private int reward;

    private GameObject stageObject;
    private float stageRadius;

    /// <summary>
    /// Canvas width in screen pixels, replaced in Start and used to keep the reward text on screen.
    /// </summary>
    private float screenWidth = 512f;
    private float screenScale = 1f;

    private bool destroyed = false;

    private CharacterController characterController;
    private PlayerController playerController;
    private Camera mainCamera;

    private AudioSource destroyAudioL, destroyAudioM, destroyAudioS;

    public int Reward {
        get {
            return this.reward;
        }
        set {
            this.reward = value;
        }
    }

    void Start() {
        // Requires an object named CanvasUI; for example a rect 1080 wide at scale 0.5 gives a
        // screenWidth of 540.
        RectTransform rectTransform = GameObject.Find("CanvasUI").transform.GetComponent<RectTransform>();
        screenScale = rectTransform.localScale.x;
        screenWidth = rectTransform.rect.width * rectTransform.localScale.x;

        // The three death sounds are looked up by name and must exist in the scene.
        destroyAudioL = GameObject.Find("SfxEnemyDeadL").GetComponent<AudioSource>();
        destroyAudioM = GameObject.Find("SfxEnemyDeadM").GetComponent<AudioSource>();
        destroyAudioS = GameObject.Find("SfxEnemyDeadS").GetComponent<AudioSource>();

        rigidBody2D = this.gameObject.GetComponent<Rigidbody2D>();
        // Identity rotation, the start point for the accumulated rolling.
        rotationQuaternion = new Quaternion(0, 0f, 0f, 1f);
        previousRotationQuaternion = rotationQuaternion;
        velX = velY = 0f;
    }

    public void SetCamera(Camera camera) {
        this.mainCamera = camera;
    }

    public void SetPlayerController(PlayerController playerController) {
        this.playerController = playerController;
    }

    public void SetCharacterController(CharacterController characterController) {
        this.characterController = characterController;
    }

    public void AddStage(GameObject stageObject, float stageRadius) {
        this.stageObject = stageObject;
        this.stageRadius = stageRadius;
    }

    /// <summary>
    /// Sets the previous position to the current one, so the next step measures no displacement and
    /// adds no roll for a jump in position.
    /// </summary>
    public void StopMovement() {
        prevX = this.gameObject.transform.position.x;
        prevY = this.gameObject.transform.position.y;
    }

    private bool IsOut() {
        return Vector2.Distance(this.gameObject.transform.localPosition, stageObject.transform.localPosition) > stageRadius;
    }

    /// <summary>
    /// Picks the effect size from localScale.x: up to 0.3 gives S, up to 0.5 gives M and above
    /// gives L, so 0.4 gives M. The prefab path is built from that letter, and the matching sound
    /// is played. A negative scale matches no branch, so it stays S and plays no sound.
    /// </summary>
    private void CreateDestroyEffect() {

        GameObject groupEffectLayer = GameObject.Find("EffectLayer");

        string typeEffect = "S";

        float width = this.transform.localScale.x;
        if(width >= 0f && width <= 0.3f) {
            typeEffect = "S";
            this.destroyAudioS.PlayOneShot(this.destroyAudioS.clip);
        }

        if(width > 0.3f && width <= 0.5f) {
            this.destroyAudioM.PlayOneShot(this.destroyAudioM.clip);
            typeEffect = "M";
        }

        if(width > 0.5f) {
            typeEffect = "L";
            this.destroyAudioL.PlayOneShot(this.destroyAudioL.clip);
        }

        GameObject effect = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/EffectGold" + typeEffect), groupEffectLayer.transform);
        effect.transform.SetParent(groupEffectLayer.transform);

        effect.transform.position = new Vector3(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, -0.5f);
        effect.transform.Find("GoldExplode").transform.GetComponent<ParticleSystem>().Play();

        effect.AddComponent<EffectCoinDestroyController>();

        // Screen position of the enemy, which places the UI reward text.
        Vector3 screenPos = mainCamera.WorldToScreenPoint(this.gameObject.transform.position);

        GameObject goldNumberEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/EffectGoldNumber"), effect.transform);
        goldNumberEffect.transform.SetParent(effect.transform);

        float screenPosX = screenPos.x;
        float textHalfWidth = goldNumberEffect.transform.Find("Root/TextGoldNumber").transform.GetComponent<RectTransform>().sizeDelta.x / 2f * this.screenScale;

        TMPro.TextMeshProUGUI text = goldNumberEffect.transform.Find("Root/TextGoldNumber").transform.GetComponent<TMPro.TextMeshProUGUI>();

        // Keeps the text at least 10 pixels inside each edge and aligns it toward the edge it was
        // pushed from. With a half width of 50 and x = 20, the text moves to 60 and is left
        // aligned.
        if(screenPosX < textHalfWidth + 10f) {
            screenPosX = textHalfWidth + 10f;
            text.alignment = TMPro.TextAlignmentOptions.Left;
        }

        if(screenPosX > this.screenWidth - textHalfWidth - 10f) {
            screenPosX = this.screenWidth - textHalfWidth - 10f;
            text.alignment = TMPro.TextAlignmentOptions.Right;
        }

        goldNumberEffect.transform.Find("Root").transform.position = new Vector3(screenPosX, screenPos.y, 0f);
        text.text = "+" + this.reward.ToString();
    }

    /// <summary>
    /// In AIChange mode, a null range defaults to 1 to 5, the first period is drawn at once and
    /// aiFirst is the opening tactic. Other modes use aiType directly.
    /// </summary>
    public void SetAIType(int aiType, GeneralFromToModel aiSwitchTime, int aiFirst) {
        this.aiType = aiType;
        this.currentAiType = aiType;
        this.aiSwitchTime = aiSwitchTime;
        if(aiType == Constants.AIChange) {
            if(this.aiSwitchTime == null) {
                this.aiSwitchTime = new GeneralFromToModel {
                    from = 1f,
                    to = 5f
                };
            }

            this.currentAiSwithTime = Utils.GetRandom((int)this.aiSwitchTime.from, (int)this.aiSwitchTime.to + 1);
            this.currentAiType = aiFirst;
        }
    }

    private float timeElapsed;

    public float enemyForce;

    private void AddAttackForce(float distance) {
        // Switches tactic once the current period has passed, then counts the next period from
        // zero.
        if(aiType == Constants.AIChange && timeElapsed >= currentAiSwithTime) {
            timeElapsed = 0;
            currentAiSwithTime = Utils.GetRandom((int)aiSwitchTime.from, (int)aiSwitchTime.to + 1);
            // The new tactic is drawn from Utils.GetRandom(1, 4).
            currentAiType = Utils.GetRandom(1, 4);
        }

        // The impulse is proportional to the offset to the player's attack point, so a farther
        // enemy gets a stronger push, applied on every physics step.
        Vector3 impulse = (playerController.AttackPosition - transform.position) * Constants.EnemyImpulseMultiplicy * ballSpeed * enemySpeedRelation;

        if(currentAiType == Constants.AIAttackToCenter) {
            // This tactic aims at the stage centre at half strength instead of at the player.
            impulse = (stageObject.transform.localPosition - transform.position) * Constants.EnemyImpulseMultiplicy * ballSpeed / 2f * enemySpeedRelation;
        }

        //mode API https://forum.unity.com/threads/changes-to-unity-rigidbody-api-regarding-mass-drag-and-velocity.506048/
        rigidBody2D.AddForce(impulse, ForceMode2D.Impulse);

        // Near the edge, when stageRadius minus distance is under 0.5, an extra pull toward the
        // centre at a third of the strength is added on top. With radius 5 and distance 4.7 the
        // gap is 0.3, so the pull applies.
        if(currentAiType == Constants.AIAttackToCenterAndOut && (stageRadius - distance < 0.5)) {
            rigidBody2D.AddForce((stageObject.transform.localPosition - transform.position) * Constants.EnemyImpulseMultiplicy * ballSpeed / 3f * enemySpeedRelation, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Latched to true once the player is out and never cleared here; it suppresses the coin
    /// effects from then on.
    /// </summary>
    private bool flagPlayerIsOut = false;

    void FixedUpdate() {
        // Accumulates even while no stage is set, so the first tactic switch may come on the first
        // step after AddStage.
        timeElapsed += Time.fixedDeltaTime;

        // Check stage exists
        if(stageObject == null) {
            return;
        }

        // Calculate distance to center
        float distance = Vector2.Distance(this.gameObject.transform.localPosition, stageObject.transform.localPosition);

        if(playerController != null && !flagPlayerIsOut) {
            flagPlayerIsOut = playerController.IsOut();
        }

        // Check outside
        if(distance > stageRadius && !destroyed) {

            // The destroyed flag set below makes this notification happen only once per enemy.
            characterController.SendMessage("MessageEnemyDestroyed", reward);

            // Higher drag slows the ball while it sinks.
            rigidBody2D.angularDrag = Constants.EnemyDestroyReductionDrag;
            rigidBody2D.drag = Constants.EnemyDestroyReductionDrag;
            destroyPositionZ = transform.localPosition.z;
            destroyed = true;
            destroyTime = 0f;

            if(!flagPlayerIsOut) {
                this.CreateDestroyEffect();
            }

        }

        // Move On Destroyed
        if(destroyed) {
            destroyTime += Time.fixedDeltaTime;
            // Eases in with 1 - cos(t·π/2), so halfway through the sink time z has covered about
            // 29% of the way. Mathf.Lerp clamps at 1, and the object is destroyed once z comes
            // within 1 unit of the target.
            float relation = destroyTime / Constants.EnemyDestroyEndTime;
            relation = 1f - Mathf.Cos(relation * Mathf.PI * 0.5f);
            float z = Mathf.Lerp(destroyPositionZ, Constants.EnemyDestroyPosition, relation);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
            if(z >= Constants.EnemyDestroyPosition - 1) {
                Destroy(this.gameObject);
            }
        }

        // World position sampled for the rolling calculation below.
        positionX = this.gameObject.transform.position.x;
        positionY = this.gameObject.transform.position.y;

        // Move Towards Far away from Player
        if(playerController != null && !destroyed) {
            // Each axis is clamped on its own, so diagonal speed can reach about 1.41 times
            // EnemyMaxVelocity.
            AddAttackForce(distance);

            //mode API https://forum.unity.com/threads/changes-to-unity-rigidbody-api-regarding-mass-drag-and-velocity.506048/
            if(rigidBody2D.velocity.x > Constants.EnemyMaxVelocity) {
                rigidBody2D.velocity = new Vector2(Constants.EnemyMaxVelocity, rigidBody2D.velocity.y);
            }

            if(rigidBody2D.velocity.x < -Constants.EnemyMaxVelocity) {
                rigidBody2D.velocity = new Vector2(-Constants.EnemyMaxVelocity, rigidBody2D.velocity.y);
            }

            if(rigidBody2D.velocity.y > Constants.EnemyMaxVelocity) {
                rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, Constants.EnemyMaxVelocity);
            }

            if(rigidBody2D.velocity.y < -Constants.EnemyMaxVelocity) {
                rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, -Constants.EnemyMaxVelocity);
            }
        }

        // Move Towards Current Body Position
        velX += (positionX - prevX) * Constants.BallDistancePixelsRelation / ((this.gameObject.transform.localScale.x) * Constants.BallSpeedScaleMultiplicy);
        // Displacement is divided by the ball's scale, so a bigger ball turns less for the same
        // distance; the sum then decays by BallSpeedFinalMultiplicy.
        velY += (positionY - prevY) * Constants.BallDistancePixelsRelation / ((this.gameObject.transform.localScale.x) * Constants.BallSpeedScaleMultiplicy);

        // Friction factor, not entirely necessary
        velX *= Constants.BallSpeedFinalMultiplicy;
        velY *= Constants.BallSpeedFinalMultiplicy;

        // The rotation axis (velY, -velX) lies perpendicular to the motion in the plane, so the
        // ball appears to roll the way it travels. The angle grows with speed and is composed onto
        // the previous rotation.
        movementDistance = Vector2.Distance(Vector2.zero, new Vector2(velX, velY));

        if(movementDistance > 0) {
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
