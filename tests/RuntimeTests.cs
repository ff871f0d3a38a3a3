/*
 * Drives whole scenes frame by frame to check that enemies and the player sink when pushed past
 * the stage edge, that running into an enemy pushes it away, and that the pause effect freezes
 * scripted motion. Each scene test loads through Host, presses the start button, then moves
 * objects or drags and advances time before asserting on positions, UI text and the log.
 */
using UnityEngine;
using Xunit;

/// <summary>The game's scripts on the stand-in's player loop, physics and input.</summary>
public class RuntimeTests : GameTest
{
    /// <summary>
    /// Returns the first object with the tag, or null when none exists yet, which is why the tests
    /// run a second after starting play before calling it.
    /// </summary>
    static GameObject Enemy() { return GameObject.FindWithTag(Constants.TagEnemy); }

    static GameObject Player() { return GameObject.FindWithTag(Constants.TagPlayer); }

    [Fact]
    public void EnemyOffTheStageSinksPaysAndIsRemoved()
    {
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        StandIn.RunSeconds(1);
        GameObject enemy = Enemy();
        Vector3 centre = host.Script<StageController>().GetCurrentStagePosition();
        // Places the enemy 3.5 units right of the stage centre at its own depth, which puts it off
        // the stage.
        enemy.transform.position = new Vector3(centre.x + 3.5f, centre.y, enemy.transform.position.z);
        float z = enemy.transform.position.z;
        StandIn.RunSeconds(0.5f);
        Assert.True(enemy.transform.position.z > z);
        Assert.Equal("10", Text("TextStageScore"));
        Assert.Equal("+10", Text("EffectLayer/EffectGoldM(Clone)/EffectGoldNumber(Clone)/Root/TextGoldNumber"));
        Assert.True(Logged("AudioSource.PlayOneShot SfxEnemyDeadM"));
        StandIn.RunSeconds(Constants.EnemyDestroyEndTime);
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(enemy == null);
        NoErrors();
    }

    [Fact]
    public void DragPushesTheBallAndPastTheEdgeItSinks()
    {
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        GameObject player = Player();
        PlayerController controller = player.GetComponent<PlayerController>();
        // A drag of 200 moves the ball past x 0.5 but keeps it on the stage; the further 500
        // carries it over the edge.
        host.Drag(200, 0);
        Assert.True(player.transform.position.x > 0.5f);
        Assert.False(controller.IsOut());
        float z = player.transform.position.z;
        host.Drag(500, 0);
        StandIn.RunSeconds(1);
        Assert.True(controller.IsOut());
        Assert.True(player.transform.position.z > z + 1);
    }

    [Fact]
    public void PlayerRunningIntoAnEnemyPushesItAway()
    {
        Host host = Host.Load();
        host.Press("GameController.StartPlay");
        StandIn.RunSeconds(1);
        GameObject enemy = Enemy();
        enemy.transform.position = new Vector3(1.2f, 0, enemy.transform.position.z);
        // With the enemy's speed zeroed, any move past x 1.4 can only come from the player's hit.
        enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        host.Drag(150, 0, 0.1f);
        StandIn.RunSeconds(0.3f);
        Assert.True(enemy.transform.position.x > 1.4f);
        Assert.True(Logged("AudioSource.PlayOneShot SfxCollition"));
        NoErrors();
    }

    [Fact]
    public void PauseEffectStopsTimeAndFixedSteps()
    {
        GameObject coin = new GameObject("Coin");
        coin.AddComponent<CoinCollitionController>().effectGoldNumber = Resources.Load<GameObject>("Prefabs/Effect/EffectGoldNumber");
        StandIn.RunFrames(3);
        Quaternion turned = coin.transform.rotation;
        // An unrotated quaternion has w equal to 1, so a different w proves the coin has turned.
        Assert.NotEqual(1f, turned.w);
        // Fourteen pause calls leave time running; the fifteenth is the first to bring timeScale
        // to 0.
        for (int i = 0; i < 14; i++) Effects.PauseResumeEffect(true);
        Assert.True(Time.timeScale > 0);
        Effects.PauseResumeEffect(true);
        Assert.Equal(0, Time.timeScale);
        StandIn.RunFrames(10);
        Assert.Equal(turned.w, coin.transform.rotation.w);
        // After CancelPause the coin turns again within two frames.
        Effects.CancelPause();
        StandIn.RunFrames(2);
        Assert.NotEqual(turned.w, coin.transform.rotation.w);
    }
}
