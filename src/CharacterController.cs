/*
 * Spawns and wires the player ball and the enemy balls of a stage. Awake loads the ball and skin
 * JSON and finds the layers and the camera controller by name. The owner then supplies the
 * controllers, inflation utilities, settings and game controller through the setters.
 * DrawCharacter must run before DrawEnemies, because each enemy is given the player's
 * PlayerController and DrawEnemies reads the player's position. Enemies after the first spawn
 * through coroutines on this component, which DeleteAllEnemies cancels while clearing the enemies
 * layer.
 */
using System;
using System.Collections;
using ZentaBex;
using UnityEngine;

public class CharacterController : MonoBehaviour
{
    [Tooltip("The main camera")]
    public Camera mainCamera;

    /// <summary>
    /// Starts at x 0, y 0 with the default player depth. HideAndStopCharacter,
    /// MoveCharacterToPosition and DrawEnemies overwrite it with the player's current position.
    /// </summary>
    Vector3 startPosition = new Vector3(0.0f, 0.0f, Constants.PlayerDefaultZPosition);
    bool isAnimalBallsGame = true;

    AllBallsModel allBallsModel;
    AllSkinsModel allSkinsModel;

    GameObject characterLayer;
    GameObject enemiesLayer;

    CameraController cameraController;
    GameObject characterPrefab;
    GameController gameController;
    GameSettingService gameSettingService;
    InflationUtils inflationUtils;
    PlayerController playerController;
    UpdatesController updatesController;
    ThemeController themeController;
    SkinController skinController;

    /// <summary>
    /// Finds objects by name, so Character, Enemies and MainCamera must exist in the scene when
    /// this component wakes. A missing MainCamera makes the GetComponent call throw.
    /// </summary>
    void Awake() {
        this.isAnimalBallsGame = Constants.IsAnimalBallsGame;
        
        // The loaded balls list is what FindBallById searches when CreateBall looks up an enemy's
        // settings.
        JsonUtils<AllBallsModel>.LoadFromResource("Data/balls", out this.allBallsModel);
        JsonUtils<AllSkinsModel>.LoadFromResource("Data/skins", out this.allSkinsModel);

        this.characterLayer = GameObject.Find("Character");
        this.enemiesLayer = GameObject.Find("Enemies");

        this.cameraController = GameObject.Find("MainCamera").GetComponent<CameraController>();
    }

    /// <summary>
    /// DrawCharacter reads updatesController and skinController, and CreateBall reads
    /// themeController, so this must be called before either of them.
    /// </summary>
    public void InitControllers(UpdatesController updatesController, ThemeController themeController, SkinController skinController) {
        this.updatesController = updatesController;
        this.themeController = themeController;
        this.skinController = skinController;
    }

    /// <summary>
    /// Each enemy is handed this instance when it is created, so replacing it later does not reach
    /// enemies that already exist.
    /// </summary>
    public void SetInflationUtils(InflationUtils inflationUtils) {
        this.inflationUtils = inflationUtils;
    }

    /// <summary>
    /// Needs a drawn player. Clear before Play restarts the particles from empty, even if the
    /// effect is still running.
    /// </summary>
    public void ShowUpdateEffect() {
        Transform effectTransform = GameObject.Find("EffectLayer").transform.Find("EffectUpgrade");
        effectTransform.position = new Vector3(this.characterPrefab.transform.position.x, this.characterPrefab.transform.position.y, -0.5625f);
        
        effectTransform.GetComponent<ParticleSystem>().Clear();
        effectTransform.GetComponent<ParticleSystem>().Play();
    }

    public void ChangeGame(bool isAnimalBallsGame) {
        this.isAnimalBallsGame = isAnimalBallsGame;
    }

    public void SetGameSettingService(GameSettingService gameSettingService) {
        this.gameSettingService = gameSettingService;
    }

    public void SetGameController(GameController gameController) {
        this.gameController = gameController;
    }

    /// <summary>
    /// StopInput and ResumeInput both delegate to the PlayerController on the current player
    /// object, so DrawCharacter must have run first.
    /// </summary>
    public void StopInput() {
        this.characterPrefab.GetComponent<PlayerController>().StopInput();
    }

    public void ResumeInput() {
        this.characterPrefab.GetComponent<PlayerController>().ResumeInput();
    }

    /// <summary>
    /// Changes only z, keeping x and y, and records the result in startPosition. The object stays
    /// active with its movement stopped.
    /// </summary>
    public void HideAndStopCharacter() {
        this.characterPrefab.transform.position = new Vector3(this.characterPrefab.transform.position.x, this.characterPrefab.transform.position.y, 100.0f);
        this.startPosition = this.characterPrefab.transform.position;
        this.characterPrefab.GetComponent<PlayerController>().StopMovement();
    }

    /// <summary>
    /// The z of newPosition is ignored and replaced with the default player depth. Movement is
    /// stopped, and then the camera is forced to move.
    /// </summary>
    public void MoveCharacterToPosition(Vector3 newPosition) {
        this.characterPrefab.transform.position = new Vector3(newPosition.x, newPosition.y, Constants.PlayerDefaultZPosition);
        this.startPosition = this.characterPrefab.transform.position;
        this.characterPrefab.GetComponent<PlayerController>().StopMovement();
        this.cameraController.ForceMove();
    }

    /// <summary>
    /// FindWithTag only sees active objects, so inactive tagged objects count as none. Because
    /// DeleteAllEnemies destroys immediately, this returns true right after it.
    /// </summary>
    public bool IsNoEnemies() {
        return GameObject.FindWithTag(Constants.TagEnemy) == null;
    }

    public bool IsNoCoins() {
        return GameObject.FindWithTag(Constants.TagCoins) == null;
    }

    /// <summary>
    /// Short-circuits, so it returns false before the first DrawCharacter. It also returns false
    /// once the player object is destroyed, since Unity's null check covers destroyed objects.
    /// </summary>
    public bool IsCharacterOut() {
        return this.characterPrefab != null && 
            this.characterPrefab.GetComponent<PlayerController>() != null && 
            this.characterPrefab.GetComponent<PlayerController>().IsOut();
    }

    /// <summary>
    /// Adds a stage to the existing player without respawning it, unlike DrawCharacter.
    /// </summary>
    public void SetCharacterNewStage(GameObject stageObject, float stageRadius) {
        this.characterPrefab.GetComponent<PlayerController>().AddStage(stageObject, stageRadius);
    }

    public void DrawCharacter(GameObject stageObject, float stageRadius) {
        // DestroyImmediate removes the old player now, so afterwards only the new object carries
        // the player tag.
        this.DeleteAllChilds(this.characterLayer.transform);

        Debug.Log ("[Ball Action]: Loading character prefab: " + "Prefabs/Character/" + this.skinController.GetCurrentSkinFile());

        // The prefab path is Prefabs/Character/ followed by the current skin file name from
        // skinController.
        this.characterPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Character/" + this.skinController.GetCurrentSkinFile()), this.characterLayer.transform);
        this.characterPrefab.transform.SetParent(this.characterLayer.transform);
        
        // The stage's world x and y are assigned as a local position under the Character layer.
        // This matches world space only when that layer sits at the origin with no rotation or
        // scale.
        Vector3 newPosition = new Vector3(stageObject.transform.position.x, stageObject.transform.position.y, Constants.PlayerDefaultZPosition);
        this.characterPrefab.transform.localPosition = newPosition;
        this.characterPrefab.tag = Constants.TagPlayer;

        // Parented to the player so the trail moves with it.
        GameObject effectGo = (GameObject)Instantiate(
            Resources.Load("Prefabs/Effect/EffectTrail"), 
            this.characterPrefab.transform
        );
        effectGo.transform.SetParent(this.characterPrefab.transform);

        this.playerController = this.characterPrefab.GetComponent<PlayerController>();
        this.playerController.playerUpdates = this.updatesController.playerUpdates;
        this.playerController.StopMovement();

        // PlayerCollitionController is added at runtime and wired by hand. The contact effect is
        // passed as the prefab loaded from Resources, not as an instance; the collision controller
        // instantiates it on hard hits.
        this.characterPrefab.GetComponent<PlayerController>().controllable = true;
        this.characterPrefab.AddComponent(typeof(PlayerCollitionController));
        this.characterPrefab.GetComponent<PlayerCollitionController>().playerController = this.playerController;
        this.characterPrefab.GetComponent<PlayerCollitionController>().gameSettingService = this.gameSettingService;
        this.characterPrefab.GetComponent<PlayerCollitionController>().effect = 
            (GameObject) Resources.Load("Prefabs/Effect/EffectContactExplode");
        this.playerController.AddStage(stageObject, stageRadius);
        Rigidbody2D rb = this.characterPrefab.transform.GetComponent<Rigidbody2D>();
        CircleCollider2D collider = this.characterPrefab.transform.GetComponent<CircleCollider2D>();
        // Each player gets a fresh PhysicsMaterial2D, so setting friction and bounciness here
        // touches no other body.
        PhysicsMaterial2D physicsMaterial = new PhysicsMaterial2D();
        
        // These constants override the skin prefab's own scale, mass, drag, collider radius and
        // material.
        this.characterPrefab.transform.localScale = new Vector3(
            Constants.PlayerSettingScale, 
            Constants.PlayerSettingScale,
            Constants.PlayerSettingScale
        );
        rb.mass = Constants.PlayerSettingMass;
        rb.drag = Constants.PlayerSettingLinearDrag;
        rb.angularDrag = Constants.PlayerSettingAngularDrag;
        collider.radius = Constants.PlayerSettingColliderRadius;
        physicsMaterial.friction = Constants.PlayerSettingFriction;
        physicsMaterial.bounciness = Constants.PlayerSettingBounciness;
        rb.sharedMaterial = physicsMaterial;

        // The camera is handed the new player, forced to the spawn point and then told to follow,
        // in that order.
        this.playerController.SetCameraPosition(newPosition);

        this.cameraController.playerController = this.playerController;
        this.cameraController.ForceMove();
        this.cameraController.ForcePosition(newPosition);
        this.cameraController.FollowToPlayer();
    }

    public void DeleteAllEnemies() {
        // Enemies still waiting in CreateEnemyAfterTime are dropped too.
        StopAllCoroutines();
        // Uses DestroyImmediate rather than Destroy, so the enemies are gone within the same frame
        // and IsNoEnemies reports true straight away.
        DeleteAllChilds(this.enemiesLayer.transform);
    }

    /// <summary>
    /// Spawn delays grow by Constants.EnemyStartShowTime per enemy. If it were 1.5, four wave
    /// enemies would appear at 0, 1.5, 3 and 4.5 seconds. An empty enemies list spawns nothing.
    /// </summary>
    public void DrawEnemies(StageEnemyModel stageEnemyModel, WavesModel wavesModel, GameObject stageObject, float stageRadius) {
        this.startPosition = this.characterPrefab.transform.position;

        // Also stops the delayed enemies of an earlier call, so none of them appear after this clear.
        this.DeleteAllEnemies();

        float enemyStartShowTime = 0;
        foreach (WavesEnemiesModel wavesEnemy in wavesModel.enemies) {
            // Only a zero delay spawns at once. If EnemyStartShowTime were 0, every enemy would
            // take this branch and appear immediately.
            if(enemyStartShowTime == 0) {
                CreateBall(stageEnemyModel, wavesEnemy, true, stageObject, stageRadius).transform.SetParent(this.enemiesLayer.transform);
                enemyStartShowTime += Constants.EnemyStartShowTime;
            } else {
                StartCoroutine(CreateEnemyAfterTime(
                    stageEnemyModel, wavesEnemy, true, stageObject, stageRadius, enemyStartShowTime
                ));
                enemyStartShowTime += Constants.EnemyStartShowTime;
            }
        }
    }

    IEnumerator CreateEnemyAfterTime(StageEnemyModel stageEnemyModel, WavesEnemiesModel wavesEnemy, bool usePhysicsMaterial, GameObject stageObject, 
        float stageRadius, float time) {
        // WaitForSeconds runs on scaled time, so a Time.timeScale of zero holds pending spawns.
        // Deactivating or destroying this object also cancels them.
        yield return new WaitForSeconds(time);
        CreateBall(stageEnemyModel, wavesEnemy, true, stageObject, stageRadius).transform.SetParent(this.enemiesLayer.transform);
    }

    /// <summary>
    /// FindBallById logs an unknown id and returns null, and this method then throws when it reads
    /// ball.tex.
    /// </summary>
    GameObject CreateBall(StageEnemyModel stageEnemyModel, WavesEnemiesModel wavesEnemy, bool usePhysicsMaterial, GameObject stageObject, float stageRadius) {
        BallModel ball = this.FindBallById(wavesEnemy.id);
        GameObject gameObject = (GameObject) Instantiate(
            Resources.Load("Prefabs/Character/" + this.themeController.GetPrefabCharacterNameForTheme(ball.tex)), 
            this.enemiesLayer.transform
        );

        Rigidbody2D rb = gameObject.transform.GetComponent<Rigidbody2D>();
        CircleCollider2D collider = gameObject.transform.GetComponent<CircleCollider2D>();
        PhysicsMaterial2D physicsMaterial = new PhysicsMaterial2D();

        gameObject.tag = Constants.TagEnemy;
        gameObject.AddComponent(typeof(EnemyCollitionController));
        // Enemies take the playerController set by DrawCharacter. An enemy created before any
        // player is drawn gets null here, and the GetComponent call on characterPrefab below would
        // throw.
        gameObject.GetComponent<EnemyCollitionController>().playerController = this.playerController;
        gameObject.GetComponent<EnemyCollitionController>().SetInflationUtils(this.inflationUtils);
        gameObject.AddComponent(typeof(EnemyController));

        EnemyController enemyController = gameObject.transform.GetComponent<EnemyController>();

        enemyController.AddStage(stageObject, stageRadius);
        enemyController.SetCharacterController(this);
        enemyController.SetPlayerController(this.characterPrefab.GetComponent<PlayerController>());
        enemyController.SetCamera(this.mainCamera);
        enemyController.SetAIType(ball.ai, ball.aiSwitchTime, ball.aiFirst);
        // Force and reward are read from the inflation utilities once, when the enemy is created.
        enemyController.enemyForce = this.inflationUtils.GetEnemyInflation();
        enemyController.enemySpeedRelation = stageEnemyModel.speed;
        
        gameObject.transform.localScale = new Vector3(ball.scale, ball.scale, ball.scale);
        rb.mass = ball.mass;
        rb.drag = ball.linearDrag;
        rb.angularDrag = ball.angularDrag;
        collider.radius = ball.colliderRadius;
        // Each enemy gets its own speed between the ball's from and to values.
        enemyController.ballSpeed = Utils.GetRandom(ball.speed.from, ball.speed.to);
        enemyController.Reward = this.inflationUtils.GetCoinsWithInflation(ball.reward);
        physicsMaterial.friction = ball.friction;
        physicsMaterial.bounciness = ball.bounciness;
        rb.sharedMaterial = physicsMaterial;

        // The spawn point is the stage centre offset by a random angle and a random distance,
        // turned into x and y with cosine and sine. The distance goes up to Utils.SumPercent of
        // half the stage radius and 50.
        float angleBall = Utils.GetRandom(0f, 360f);

        float distanceFromCenterSize = Utils.GetRandom(0f, Utils.SumPercent(stageRadius/2, 50f));

        float posX = (float)(stageObject.transform.position.x + distanceFromCenterSize * Math.Cos(angleBall));
        float posY = (float)(stageObject.transform.position.y + distanceFromCenterSize * Math.Sin(angleBall));

        // Depth scales with size: a ball of scale 0.4 sits at z -0.3.
        gameObject.transform.localPosition = new Vector3(posX, posY, ball.scale * -0.75f);
        // Stopped so the enemy starts at rest at its spawn point.
        enemyController.StopMovement();

        return gameObject;
    }

    public void MessageEnemyDestroyed(int coins) {
        // SendMessage finds OnEnemyDestroyed by name on the game controller's object. By default,
        // Unity logs an error if no receiver takes the message.
        this.gameController.SendMessage("OnEnemyDestroyed", coins);
    }

    /// <summary>
    /// List.Find returns the first ball with a matching id, or null when none matches. A null data
    /// set throws inside the try, is logged, and also yields null.
    /// </summary>
    BallModel FindBallById(string id) {
        try {
            BallModel ball = this.allBallsModel.balls.Find(p => p.id == id);
            if(ball == null) {
                Debug.LogError("[Ball Action] Error find ball id: " + id);
            }
            return ball;
        } catch (Exception ex) {
            Debug.LogError("[Ball Action] Error find ball id: " + id + ". Error: " + ex.Message);
            return null;
        }
    }

    void DeleteAllChilds(Transform transformParent) 
     {
        if (transformParent != null) 
        {
          int childCount = transformParent.childCount;
          if (childCount != 0)
             {
                // Walks from the last child down because DestroyImmediate removes each child at
                // once, which would shift later indices in a forward loop. A null parent or a
                // parent with no children does nothing.
                for (int i = childCount - 1; i >= 0; i--) 
                {
                    if (transformParent.GetChild(i) != null) {
                        DestroyImmediate(transformParent.GetChild(i).gameObject);
                    }
                }
            }
         }
     } 
}
