/*
 * Exercises the player's block body and combat on a built game scene. It covers capturing enemies
 * as armour, clearing and dropping blocks, damage, return fire, enemy motion, turrets, bullet
 * patterns, homing and the grid-based player. Helpers read the player's Shape dictionary by tag,
 * add armour, spawn configured enemies and drop enemy bullets onto a chosen block. Shape keys are
 * grid offsets whose x runs along world z and whose y runs along world x, as the capture case
 * checks.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using ST = BulletShooter.ShooterType;

public class PlayerCombatTests : EngineTest
{
    static Player P => Player.Instance;
    static int Score => GameData.current.playerData.highScore;
    static T[] All<T>() => Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    static Vector3 Pos => P.transform.position;
    /// <summary>
    /// Returns the Shape keys whose block carries the given tag, in dictionary order, which
    /// separates core blocks from armour.
    /// </summary>
    static Vector2[] Keys(string tag) => P.Shape.Where(kv => kv.Value.CompareTag(tag)).Select(kv => kv.Key).ToArray();
    static void Armour(params (float x, float y)[] at) { foreach (var (x, y) in at) P.AddBlock(new Vector2(x, y), P.ArmorPrefab); }
    /// <summary>
    /// Reads CameraController's private child count through reflection. The cases below expect it
    /// to equal the player's block count.
    /// </summary>
    static int Zoom() => (int)typeof(CameraController).GetField("playerTransformChildCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CameraController.Instance);
    static GameObject Button(string name) => ArduboyController.current.GetComponentsInChildren<ArduboyButton>().First(b => b.name == name).gameObject;
    static void Near(Vector3 want, Vector3 got) => Assert.True((want - got).magnitude < 0.01f, $"want {want} got {got}");

    /// <summary>
    /// Every spawned enemy uses tetromino 4. A turret, if given, goes at offset zero with its
    /// interval. Both must be set before InitBlocks builds the blocks.
    /// </summary>
    static Enemy Spawn(float x, float z, float vx = 0, float vz = 0, ST? turret = null, float interval = 1)
    {
        var e = Generator.CreateEnemy(new Vector3(x, 0, z), new Vector3(vx, 0, vz), Vector3.zero);
        e.TETType = 4;
        if (turret != null) e.turretAttached.Add(Vector2.zero, new System.Collections.Generic.KeyValuePair<ST, float>(turret.Value, interval));
        e.InitBlocks();
        return e;
    }

    /// <summary>
    /// Places a stationary enemy bullet exactly on the block's world position, so contact needs no
    /// travel.
    /// </summary>
    static Bullet Shoot(Vector2 block) => Generator.CreateBullet(P.Shape[block].transform.position.ToVec2(), Vector2.zero, Vector2.zero);

    [Fact]
    public void PlayerBody_TCoreOfCoreBlocks_ZoomFollowsBlockCount()
    {
        BuildGame();
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1) }, Keys("PlayerCoreBlock"));
        Assert.All(P.Shape.Values, b => Assert.Equal(P.transform, b.transform.parent));
        Assert.Equal(4, Zoom());
        Frames(3);
        // center is the mean of the four core keys: x is (0 - 1 + 1 + 0) / 4 = 0 and y is (0 + 0 +
        // 0 + 1) / 4 = 0.25.
        var center = (Vector2)typeof(Player).GetField("center", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(P);
        Assert.Equal((0f, 0.25f), (center.x, center.y));
        // Two armour blocks raise the count from 4 to 6 at once, without a frame passing.
        Armour((0, -1), (0, 2));
        Assert.Equal(6, Zoom());
    }

    [Fact]
    public void MoveAndTurn_AxesMoveOnlyWhileEnabled_MouseXTurns()
    {
        BuildGame();
        // Held D does nothing until enableMovement is called. After that, 6 frames (0.1 s) move
        // the player 1 unit along x, and SetMovement(false) stops it again.
        EngineHost.SetKey(KeyCode.D, true);
        Frames(6);
        Assert.Equal(Vector3.zero, Pos);
        P.enableMovement();
        Frames(6);
        Near(new Vector3(1, 0, 0), Pos);
        P.SetMovement(false);
        Frames(6);
        Near(new Vector3(1, 0, 0), Pos);
        EngineHost.SetMousePosition(new Vector3(30, 0, 0));
        Frames(1);
        Assert.Equal(100f, P.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void MouseHeld_ConsoleArrowsSteerAndABSpin_InsteadOfAxes()
    {
        BuildGame();
        P.enableMovement();
        EngineHost.SetKey(KeyCode.D, true);
        // While mouse button 0 is held, the keyboard axes are ignored and the console arrow
        // buttons steer instead.
        EngineHost.SetMouseButton(0, true);
        Frames(6);
        Assert.Equal(Vector3.zero, Pos);
        EngineHost.PointerDown(Button("upArrow"));
        Frames(7);
        Near(new Vector3(0, 0, 1), Pos);
        EngineHost.SetMouseButton(0, false);
        EngineHost.SetKey(KeyCode.D, false);
        Frames(1);
        // The A button spins the player to 150 degrees without moving it.
        EngineHost.PointerDown(Button("aButton"));
        Frames(6);
        Assert.Equal(150f, P.transform.eulerAngles.y, 2);
        Near(new Vector3(0, 0, 1), Pos);
    }

    [Fact]
    public void Capture_TouchingEnemySnapsOnAsArmourAndIsCleared()
    {
        BuildGame();
        // The enemy starts 2.1 units ahead and falls at 3 per second, so it touches the core
        // within 10 frames. Its four blocks become armour, and the enemy is emptied and
        // deactivated.
        var e = Spawn(0, 2.1f, vz: -3);
        Frames(10);
        Assert.False(e.gameObject.activeSelf);
        Assert.Empty(e.Shape);
        Assert.Equal(new[] { new Vector2(2, -1), new Vector2(2, 0), new Vector2(3, -1), new Vector2(3, 0) }, Keys("PlayerArmorBlock").OrderBy(k => k.x).ThenBy(k => k.y));
        // Each armour key (x, y) sits at world (y, 0, x) while the player is at the origin.
        foreach (var k in Keys("PlayerArmorBlock")) Near(new Vector3(k.y, 0, k.x), P.Shape[k].transform.position);
    }

    [Fact]
    public void EnemyBlock_OnlyAPlayerBlockStopsTheEnemy_GameOverHidesBlocks()
    {
        BuildGame();
        // mover heads toward other, but only contact with a player block sets Detected. So mover
        // keeps going and after 6 frames at 3 per second is past -7.8, while faller reaches the
        // player and is detected.
        var mover = Spawn(-8, 10, vx: 3);
        var other = Spawn(-6.1f, 10);
        var faller = Spawn(0, 2.1f, vz: -3);
        Frames(6);
        Assert.False(mover.Detected);
        Assert.True(mover.transform.position.x > -7.8f);
        Assert.True(faller.Detected);
        GameManager.Instance.GameOver();
        Assert.All(other.Blocks, b => Assert.False(b.gameObject.activeSelf));
    }

    [Fact]
    public void Clear_SurroundedBlockRemovesRingAndFiresBullets()
    {
        BuildGame();
        // The core T plus these five blocks fills the 3 × 3 square around (0, 0). Refresh clears
        // the five armour blocks, scoring 5, firing three bullets each (15) and making one ripple
        // each (5), and keeps the four core blocks.
        Armour((-1, 1), (1, 1), (-1, -1), (0, -1), (1, -1));
        P.Refresh();
        Assert.Empty(Keys("PlayerArmorBlock"));
        Assert.Equal(4, P.Shape.Count);
        Assert.Equal(5, Score);
        Assert.Equal(15, All<PlayerBullet>().Length);
        Assert.Equal(5, All<Ripple>().Length);
    }

    [Fact]
    public void Refresh_DropsBlocksCutOffFromCore_RemoveBlockNeverTakesCore()
    {
        BuildGame();
        // (2, 0) touches core block (1, 0), but (4, 0) has no neighbour because (3, 0) is empty.
        // Only (4, 0) is dropped, and it fires 3 bullets.
        Armour((2, 0), (4, 0));
        P.Refresh();
        Assert.Equal(new[] { new Vector2(2, 0) }, Keys("PlayerArmorBlock"));
        Assert.Equal(3, All<PlayerBullet>().Length);
        // Removing a core key leaves all four core blocks in place.
        P.RemoveBlock(new Vector2Int(0, 0));
        Assert.Equal(4, Keys("PlayerCoreBlock").Length);
    }

    [Fact]
    public void Damage_EnemyBulletOnArmourRemovesItAndScores()
    {
        BuildGame();
        Armour((2, 0), (3, 0));
        // The bullet sits on the outer armour block (3, 0), which is removed, while (2, 0) stays.
        var b = Shoot(new Vector2(3, 0));
        Frames(3);
        Assert.False(b.gameObject.activeSelf);
        Assert.Equal(new[] { new Vector2(2, 0) }, Keys("PlayerArmorBlock"));
        Assert.Equal(2, Score);
    }

    [Fact]
    public void EnemyBulletOnCore_RaisesGameOver_PlayerResetFrozenArmourGone()
    {
        BuildGame();
        Armour((2, 0));
        P.enableMovement();
        // The player is moving with W held when the bullet hits the core. Game over must put it
        // back at the origin, strip its armour and remove every enemy bullet.
        EngineHost.SetKey(KeyCode.W, true);
        Frames(3);
        Shoot(Vector2.zero);
        Frames(6);
        Assert.Contains("reset player", Logs);
        Assert.Equal(Vector3.zero, Pos);
        Assert.Empty(Keys("PlayerArmorBlock"));
        Assert.Equal(4, P.Shape.Count);
        Assert.Empty(All<EnemyBullet>());
    }

    [Fact]
    public void ShootBack_PlayerBulletHidesEnemyBlockAndScores_EventsClearBullets()
    {
        BuildGame();
        var e = Spawn(0, 10);
        var block = e.Blocks[0].gameObject;
        // A player bullet placed on the enemy's first block hides that block and adds 1 to the
        // score.
        Generator.CreatePlayerBullet(block.transform.position, Vector3.zero, Vector3.zero);
        Frames(2);
        Assert.False(block.activeSelf);
        Assert.Equal(1, Score);
        Generator.CreatePlayerBullet(new Vector3(5, 0, 5), Vector3.zero, Vector3.zero);
        Frames(1);
        Assert.Equal(2, All<PlayerBullet>().Length);
        // Pausing removes every player bullet still in play.
        GameManager.Instance.PauseGame();
        Assert.Empty(All<PlayerBullet>());
    }

    [Fact]
    public void Enemies_WaveSpawnsFallingEnemiesAfterStart()
    {
        BuildGame();
        Find<GameManagerBehaviour>("Start Button").StartGame();
        // The first wave arrives between 170 and 190 frames after StartGame. Its one enemy is
        // falling, is already below z = 22 and has its tetromino's block layout.
        Frames(170);
        Assert.Empty(All<Enemy>());
        Frames(20);
        var e = Assert.Single(All<Enemy>());
        Assert.Contains("Wave: 1", Logs);
        Assert.True(e.Velocity.z < 0 && e.transform.position.z < 22);
        Assert.Equal(Tetromino.Create(e.TETType, false).Keys, e.Shape.Keys);
    }

    [Fact]
    public void NonPlayerObject_MovesSpinsOrHeads_LeavingAreaDeactivatesWithBlocks()
    {
        BuildGame();
        var a = Spawn(0, 10, vx: 1);
        // The expected values match three 0.02 s steps, 0.06 s in all. x gains 1 × 0.06. vz
        // reaches 5 × 0.06 = 0.3. z gains 0.02 × (0 + 0.1 + 0.2) = 0.006, which is position
        // stepped with the velocity from before each step. Omiga 3 is expected to bring Rotation
        // to -9.
        a.Acceleration = new Vector3(0, 0, 5);
        a.Omiga = 3;
        var h = Spawn(-5, 10, vx: 2);
        // TrackRotation turns h to face its velocity: heading along +x gives a yaw of 90.
        h.TrackRotation = true;
        // gone crosses the x limit within three frames at 10 per second. It deactivates, empties
        // its Shape and deactivates its blocks.
        var gone = Spawn(19.9f, 10, vx: 10);
        var blocks = gone.Blocks;
        Frames(3);
        Near(new Vector3(0.06f, 0, 10.006f), a.transform.position);
        Near(new Vector3(1, 0, 0.3f), a.Velocity);
        Assert.Equal(-9f, a.Rotation, 2);
        Assert.Equal(90f, h.transform.eulerAngles.y, 2);
        Assert.False(gone.gameObject.activeSelf);
        Assert.Empty(gone.Shape);
        Assert.All(blocks, b => Assert.False(b.gameObject.activeSelf));
    }

    [Fact]
    public void Enemy_RemovingLastBlockDeactivatesIt()
    {
        BuildGame();
        var e = Spawn(0, 10);
        // With one block left the enemy stays active. Removing that last block deactivates it.
        foreach (var b in e.Blocks.Skip(1)) e.RemoveBlock(b.gameObject);
        Frames(1);
        Assert.True(e.gameObject.activeSelf);
        e.RemoveBlock(e.Blocks[0].gameObject);
        Frames(1);
        Assert.False(e.gameObject.activeSelf);
    }

    [Fact]
    public void Turrets_AimedTurretFiresAtPlayerEveryInterval()
    {
        BuildGame();
        // Aiming from (0, 0, 10) at the player at the origin gives velocity (0, 0, -10), a speed
        // of 10. With a 0.5 s interval, 30 more frames bring a second bullet.
        Spawn(0, 10, turret: ST.singleAim, interval: 0.5f);
        Frames(65);
        var b = Assert.Single(All<EnemyBullet>());
        Near(new Vector3(0, 0, -10), b.Velocity);
        Frames(30);
        Assert.Equal(2, All<EnemyBullet>().Length);
    }

    [Fact]
    public void Generator_CreateBulletsSpreadsCount_MimicTurretFiresOnce()
    {
        BuildGame();
        // The three expected velocities show speeds of 5, 10 and 15, with headings of -45, 0 and
        // +45 degrees from +x in the x–z plane.
        Generator.CreateBullets(new Vector2(0, 10), 5, 15, 0, 90, 3, false);
        var v = All<EnemyBullet>().Select(b => b.Velocity).ToArray();
        Assert.Equal(3, v.Length);
        Near(new Vector3(5, 0, -5) / Mathf.Sqrt(2), v[0]);
        Near(new Vector3(10, 0, 0), v[1]);
        Near(new Vector3(15, 0, 15) / Mathf.Sqrt(2), v[2]);
        foreach (var b in All<EnemyBullet>()) b.gameObject.SetActive(false);
        // A mimic turret fires one bullet per player block, and only once. The count after 65
        // frames is unchanged 70 frames later.
        Spawn(0, 20, turret: ST.mimic);
        Frames(65);
        Assert.Equal(P.Shape.Count, All<EnemyBullet>().Length);
        Frames(70);
        Assert.Equal(P.Shape.Count, All<EnemyBullet>().Length);
    }

    [Fact]
    public void Homing_VelocityPointsAtPlayerByDefault()
    {
        BuildGame();
        // Without a target, TrackingMovement takes the player. From (3, 0, 4) to the origin the
        // direction is (-0.6, 0, -0.8), and times speed 5 that gives (-3, 0, -4). Adding the
        // component also provides a NonPlayerObject.
        var t = new GameObject("Homer").AddComponent<TrackingMovement>();
        t.transform.position = new Vector3(3, 0, 4);
        t.speed = 5;
        var u = new GameObject("Hunter").AddComponent<TrackingMovement>();
        // u aims at t from the origin at speed 1, giving (0.6, 0, 0.8).
        u.target = t.gameObject;
        u.speed = 1;
        Frames(1);
        Assert.Equal(P.gameObject, t.target);
        Near(new Vector3(-3, 0, -4), t.GetComponent<NonPlayerObject>().Velocity);
        Near(new Vector3(0.6f, 0, 0.8f), u.GetComponent<NonPlayerObject>().Velocity);
        var w = new GameObject("Turner").AddComponent<TrackingMovement>();
        w.transform.position = new Vector3(0, 0, -5);
        w.GetComponent<NonPlayerObject>().Velocity = Vector3.right;
        w.speed = 1;
        w.maxOmiga = 90;
        // maxOmiga 90 over a 0.5 s step turns the velocity 45 degrees, from +x toward the player
        // at +z, giving (0.7071, 0, 0.7071).
        EngineHost.Step(0.5f);
        Near(new Vector3(0.7071f, 0, 0.7071f), w.GetComponent<NonPlayerObject>().Velocity);
    }

    [Fact]
    public void GridPlayer_GridMovesFacesMouseAndAppendsNearest()
    {
        PlayerWithQuickSort g = null;
        // Built in a scene of its own, without BuildGame. The mouse at (740, 360) makes it face a
        // yaw of 90 after one frame.
        EngineHost.LoadScene(() => g = GameScene.Make("Grid", null, typeof(PlayerWithQuickSort)).GetComponent<PlayerWithQuickSort>());
        EngineHost.SetMousePosition(new Vector3(740, 360, 0));
        Frames(1);
        // The grid has 2500 cells with four occupied at start. Sixty frames with D held move it
        // only 4/2500 along x.
        Assert.Equal(2500, g.blockGrid.Length);
        Assert.Equal(4, g.blockGrid.Count(c => c.occupied));
        Assert.Equal(90f, g.transform.eulerAngles.y, 2);
        EngineHost.SetKey(KeyCode.D, true);
        Frames(60);
        Assert.Equal(4f / 2500, g.transform.position.x, 5);
        var blocks = Enumerable.Range(0, 4).Select(i => new GameObject("B" + i).transform).ToArray();
        var center = new GameObject("C").transform;
        // AppendBlocks fills four free cells within 1.5 of the grid centre and parents the blocks
        // to the player. After 60 frames each block has reached its cell's local position.
        g.AppendBlocks(center, blocks);
        Assert.Equal(8, g.blockGrid.Count(c => c.occupied));
        var cells = g.blockGrid.Where(c => c.blockTransform).ToArray();
        Assert.Equal(blocks, cells.Select(c => c.blockTransform).OrderBy(b => b.name));
        Assert.All(cells, c => Assert.True(c.localPosition.magnitude < 1.5f && c.blockTransform.parent == g.transform));
        Frames(60);
        Assert.All(cells, c => Near(c.localPosition, c.blockTransform.localPosition));
        var enemyBlocks = Enumerable.Range(0, 4).Select(i => new GameObject("E" + i).AddComponent<EnemyBlock>()).ToArray();
        // EnemyBlock components are accepted the same way, taking four more cells and being
        // reparented to the player.
        g.AppendBlocks(center, enemyBlocks);
        Assert.Equal(12, g.blockGrid.Count(c => c.occupied));
        Assert.All(enemyBlocks, b => Assert.Equal(g.transform, b.transform.parent));
    }
}
