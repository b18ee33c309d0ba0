/*
 * Drives the enemy waves of a run and offers static helpers that spawn pooled enemies and bullets
 * with a starting velocity and a constant acceleration. A GameStart event starts the generate
 * coroutine, and a GameOver event stops every coroutine on the component. The generate coroutine
 * alternates without end between a PEndless wave, scaled by the wave number, and one randomly
 * picked set-piece wave. Each wave takes enemies from the object pool through CreateEnemy, sets
 * their block type, spin, rotation tracking and turrets, calls InitBlocks and then waits. Motion
 * is left to the spawned objects, which integrate the velocity and acceleration set here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solretor.Events;

public class Generator : MonoBehaviour, EventListener<GameEvent>
{
    public const float MaxX = 30f;
    public const float MaxY = 30f;
    public GameObject player;
    public GameObject enemy, bullet;

    // Use this for initialization
    void Start()
    {
        // An unassigned player falls back to the Player singleton's object.
        if (player == null)
            player = Player.Instance.gameObject;
        // Subscribes to GameEvent so OnEvent receives game start and game over; OnDestroy removes
        // the subscription once the component is destroyed.
        EventRegister.EventStartListening<GameEvent>(this);
    }

    void OnDestroy()
    {
        EventRegister.EventStopListening<GameEvent>(this);
    }

    public void BeginGeneration()
    {
        Debug.Log("Begin Generation");
        StartCoroutine(generate());
    }

    public void StopGeneration()
    {
        // Unity's overloaded null check is false for a destroyed component, so a GameOver that
        // arrives after destruction skips StopAllCoroutines. Stopping all coroutines also ends any
        // wave running nested inside generate, because those waves run on this component.
        if (this != null)
            StopAllCoroutines();
    }

    IEnumerator generate()
    {
        // Three-second grace period before the first wave.
        yield return new WaitForSeconds(3f);
        // Loops without end; i is the wave number and is passed to PEndless as its difficulty
        // factor.
        for (float i = 1f; ; i++)
        {
            Debug.Log("Wave: " + i);
            // Yielding an IEnumerator makes Unity run it as a nested coroutine and resume here
            // only after it finishes, so each wave's spawning ends before the next wave starts.
            yield return PEndless(i);
            // The integer Random.Range excludes its maximum, so this picks 0 through 8 with equal
            // odds.
            switch (Random.Range(0, 9))
            {
                case 0: yield return P1(10, -15); break;
                case 1: yield return P2(10, -15); break;
                case 2: yield return P3(); break;
                case 3: yield return P4(); break;
                case 4: yield return P5(); break;
                case 5: yield return P6(10, 15); break;
                case 6: yield return P7(); break;
                case 7: yield return P8(); break;
                // Random.Range(-1, 1) returns -1 or 0, so each of the two variants has an even
                // chance; they differ only in turret type.
                case 8: if (Random.Range(-1, 1) < 0) yield return P11E(); else yield return P11O(); break;
            }
        }
    }

    /// <summary>
    /// Converts each Vector2 with Coord2.ToVec3 and hands off to the Vector3 overload.
    /// </summary>
    public static Enemy CreateEnemy(Vector2 position, Vector2 veloc, Vector2 accel)
    {
        return CreateEnemy(Coord2.ToVec3(position), Coord2.ToVec3(veloc), Coord2.ToVec3(accel));
    }

    public static Enemy CreateEnemy(Vector3 position, Vector3 veloc, Vector3 accel)
    {
        // Takes an inactive enemy from the shared pool by tag and activates it. Callers in this
        // file then set its type, spin and turrets and call InitBlocks.
        GameObject egb = Singleton<ObjectPoolManager>.Instance.GetPooledObjectByTag("Enemy", false);
        egb.SetActive(true);
        egb.transform.position = position;
        Enemy e = egb.GetComponent<Enemy>();
        e.Velocity = veloc;
        e.Acceleration = accel;
        return e;
    }
    /// <summary>
    /// Aims an enemy at globalPos + globalOffset. When tangentV is zero, it takes d = target −
    /// position and sets velocity 2d with acceleration −d/2. Otherwise it works in a frame turned
    /// by tangentAngle and keeps speed tangentV along the tangent, adding a start speed and a
    /// constant acceleration across it, both derived from the two offsets.
    /// </summary>
    [System.Obsolete("bugged")]
    public static Enemy CreateEnemy(Vector2 position, float tangentV, Vector2 globalPos, Vector2 globalOffset)
    {
        Vector2 veloc, accel;
        if (tangentV == 0)
        {
            veloc = globalPos + globalOffset - position;
            accel = -veloc / 2;
            veloc = -accel * 4;
            Debug.Log(globalPos);
        }
        else
        {
            // The tangent direction is the offset's direction turned by 90 degrees.
            float tangentAngle = 90 + Coord2.AngleOf(globalOffset);
            Vector2 vGlobal = globalPos + globalOffset - position;
            Vector2 vLocal = globalPos - position;

            // yLocal is the part of the vector to globalPos that lies across the tangent; xGlobal
            // is the part of the vector to the offset target that lies along the tangent.
            float yLocal = -vLocal.x * Coord2.Sin(tangentAngle) + vLocal.y * Coord2.Cos(tangentAngle);
            float xGlobal = vGlobal.x * Coord2.Cos(tangentAngle) + vGlobal.y * Coord2.Sin(tangentAngle);

            // Cross-tangent acceleration is 2·yLocal·tangentV²/xGlobal², and the cross-tangent
            // start speed is 2·yLocal·tangentV/xGlobal.
            float physAcceleration = 2 * yLocal / xGlobal / xGlobal * tangentV * tangentV;
            float physVeloc = 2 * yLocal / xGlobal * tangentV;
            Debug.Log(physAcceleration + " " + physVeloc);
            // Rotates the tangent-frame pairs (tangentV, physVeloc) and (0, physAcceleration) back
            // into world axes.
            veloc = new Vector2(tangentV * Coord2.Cos(tangentAngle) - physVeloc * Coord2.Sin(tangentAngle), tangentV * Coord2.Sin(tangentAngle) + physVeloc * Coord2.Cos(tangentAngle));
            accel = new Vector2(-physAcceleration * Coord2.Sin(tangentAngle), physAcceleration * Coord2.Cos(tangentAngle));
        }
        return CreateEnemy(position, veloc, accel);

    }

    /// <summary>
    /// With d = target − position, velocity 2d/time and acceleration −2d/time² give displacement d
    /// and zero speed at t = time. For example, P3 goes from (0,22) to (0,0) in 1 s, which gives
    /// velocity (0,−44) and acceleration (0,44). The stepped integration lands only approximately
    /// on the target.
    /// </summary>
    public static Enemy CreateEnemy(Vector2 position, Vector2 target, float time)
    {
        return CreateEnemy(position, 2 * (target - position) / time, -2 * (target - position) / time / time);
    }

    /// <summary>
    /// Same approach, with the target set to the player's position read at spawn time plus
    /// playerOffset.
    /// </summary>
    public static Enemy CreateEnemy(Vector2 position, float time, Vector2 playerOffset)
    {
        return CreateEnemy(position, Coord2.ToVec2(Player.Instance.transform.position) + playerOffset, time);
    }

    public static Bullet CreatePlayerBullet(Vector3 position, Vector3 veloc, Vector3 accel)
    {
        GameObject egb = Singleton<ObjectPoolManager>.Instance.GetPooledObjectByTag("PlayerBullet", false);
        egb.SetActive(true);
        Bullet b = egb.GetComponent<Bullet>();
        // Player bullets come from their own pool tag, and their position, velocity and
        // acceleration all have y forced to zero, which keeps the bullet in the y = 0 plane.
        position.y = 0;
        egb.transform.position = position;
        b.Velocity = veloc;
        b.Acceleration = accel;
        b.Velocity.y = 0;
        b.Acceleration.y = 0;

        return b;
    }

    public static Bullet CreateBullet(Vector2 position, Vector2 veloc, Vector2 accel)
    {
        // Enemy bullets are drawn from the pool by tag, and their Vector2 inputs are converted
        // through Coord2.ToVec3.
        GameObject egb = Singleton<ObjectPoolManager>.Instance.GetPooledObjectByTag("EnemyBullet", false);
        egb.SetActive(true);
        Bullet b = egb.GetComponent<Bullet>();
        egb.transform.position = Coord2.ToVec3(position);
        b.Velocity = Coord2.ToVec3(veloc);
        b.Acceleration = Coord2.ToVec3(accel);

        return b;
    }

    /// <summary>
    /// Velocity and acceleration share one direction. When isAim is set, offset is added to the
    /// angle from position to the player; otherwise offset is used as an absolute angle. veloc and
    /// accel are magnitudes along that direction.
    /// </summary>
    public static Bullet CreateBullet(Vector2 position, float veloc, float offset, float accel, bool isAim)
    {
        float angle;
        if (isAim)
        {
            Vector2 targetPos = Coord2.ToVec2(Player.Instance.gameObject.transform.position) - position;
            angle = Coord2.AngleOf(targetPos) + offset;
        }
        else angle = offset;
        Vector2 vec = Coord2.NormalVec2To(angle);
        return CreateBullet(position, veloc * vec, accel * vec);
    }

    /// <summary>
    /// Fans count bullets across spread, centered on angle, which is taken relative to the player
    /// direction when aim is set. Speeds step linearly from velocBeg to velocEnd, and there is no
    /// acceleration. For example, angle 0, spread 90 and count 4 give 30-degree steps, with bullets
    /// at −45, −15, 15 and 45.
    /// </summary>
    public static void CreateBullets(Vector2 position, float velocBeg, float velocEnd, float angle, float spread, int count, bool aim)
    {
        if (aim) angle += Coord2.AngleOf(Coord2.ToVec2(Player.Instance.gameObject.transform.position) - position);
        float currAngle = angle - spread / 2;
        float currVeloc = velocBeg;
        float dangle = spread / (count - 1);
        float dveloc = (velocEnd - velocBeg) / (count - 1);
        // The first bullet uses velocBeg at angle − spread/2; the last reaches velocEnd at angle +
        // spread/2.
        for (int i = 1; i <= count; i++)
        {
            CreateBullet(position, currVeloc * Coord2.NormalVec2To(currAngle), Vector2.zero);
            currVeloc += dveloc;
            currAngle += dangle;
        }
    }

    /// <summary>
    /// Start and end speeds are equal, so every bullet in the fan moves at veloc.
    /// </summary>
    public static void CreateBullets(Vector2 position, float veloc, float angle, float spread, int count, bool aim)
    {
        CreateBullets(position, veloc, veloc, angle, spread, count, aim);
    }

    /// <summary>
    /// Spawns one bullet per entry in the player's Shape, each offset from position by that block's
    /// offset from the player, so the volley copies the player's block layout. All bullets head
    /// toward the player from position.
    /// </summary>
    public static void CreateMimicBullets(Vector2 position, float speed, float accel)
    {
        Player p = Player.Instance;
        foreach (KeyValuePair<Vector2, GameObject> t in p.Shape)
        {
            // Gives the same value on every pass, because it depends only on position and the
            // player's position.
            Vector2 vec = Coord2.NormalVec2To(Coord2.AngleOf(Coord2.ToVec2(Player.Instance.gameObject.transform.position) - position));
            CreateBullet(position + Coord2.ToVec2(t.Value.transform.position - p.transform.position), vec * speed, vec * accel);
        }
    }

    /////WAVES/////
    public IEnumerator P1(float velocX, float velocY)
    {
        // Spawns four enemies a second apart, alternating between x = −16 and x = 16 at y = 15,
        // with the horizontal speed mirrored so each one heads inward. The upward acceleration is
        // |vx·vy|/21; with the call's (10, −15) that is 150/21 ≈ 7.14, which stops the fall after
        // about 2.1 s and 15.75 units, near y ≈ −0.75.
        float posx = -16;
        for (int i = 1; i <= 4; i++)
        {
            Enemy e = CreateEnemy(new Vector2(posx, 15), new Vector2(velocX, velocY), Vector2.up * Mathf.Abs(velocX * velocY) / 21);
            e.TETType = 3;
            e.Omiga = 3;
            e.InitBlocks();
            yield return new WaitForSeconds(1f);
            velocX = -velocX;
            posx = -posx;
        }
    }

    public IEnumerator P2(float velocX, float velocY)
    {
        // Spawns eight enemies 0.2 s apart at alternating x = ±21, each 2 units lower than the
        // last (y = 20 down to 6). The upward acceleration follows P1's rule, and TrackRotation
        // turns each enemy to face its motion.
        float posx = -21;
        float posy = 20;
        for (int i = 1; i <= 8; i++)
        {
            Enemy e = CreateEnemy(new Vector2(posx, posy), new Vector2(velocX, velocY), Vector2.up * Mathf.Abs(velocX * velocY) / 21);
            e.TETType = 5;
            e.TrackRotation = true;
            e.InitBlocks();
            yield return new WaitForSeconds(.2f);
            velocX = -velocX;
            posx = -posx;
            posy -= 2;
        }
    }

    public IEnumerator P3()
    {
        // After half a second, a turret enemy reaches the origin from y = 22 with zero speed after
        // 1 s, and two enemies enter from the top corners. The wave then holds for 2 s.
        yield return new WaitForSeconds(0.5f);
        Enemy e = CreateEnemy(Vector2.up * 22, Vector2.zero, 1);
        e.TETType = 4;
        KeyValuePair<BulletShooter.ShooterType, float> bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.random, 0.001f);
        e.turretAttached.Add(Vector2.zero, bs);
        e.InitBlocks();
        e = CreateEnemy(new Vector2(-21, 20), new Vector2(10, -15), Vector2.up * Mathf.Abs(10 * 15) / 21);
        e.TETType = 3;
        e.InitBlocks();
        e = CreateEnemy(new Vector2(21, 20), new Vector2(-10, -15), Vector2.up * Mathf.Abs(10 * 15) / 21);
        e.TETType = 2;
        e.InitBlocks();
        yield return new WaitForSeconds(2f);
    }

    public IEnumerator P4()
    {
        // Two turret enemies start at x = ±17 and move inward at 16 against an opposite
        // acceleration of 8, which turns them after 2 s at x = ±1 while they rise at a steady 4.
        // Five more then fall from y = 22 at x = −10, −5, 0, 5 and 10.
        Enemy e = CreateEnemy(new Vector2(-17, 10), new Vector2(16, 4), Vector2.left * 8);
        e.TETType = 7;
        KeyValuePair<BulletShooter.ShooterType, float> bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.singleAim, 0.1f);
        e.turretAttached.Add(Vector2.zero, bs);
        e.InitBlocks();

        e = CreateEnemy(new Vector2(17, 10), new Vector2(-16, 4), Vector2.right * 8);
        e.TETType = 7;
        bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.singleAim, 0.1f);
        e.turretAttached.Add(Vector2.zero, bs);
        e.InitBlocks();
        for (float i = -10f; i <= 10; i += 5)
        {
            e = CreateEnemy(new Vector2(i, 22), Vector2.down * 10, Vector2.down * 5);
            e.TETType = 0;
            e.InitBlocks();
        }
        yield return new WaitForSeconds(2);
    }

    public IEnumerator P5()
    {
        // Like P4, but the side turrets drift inward at a constant 5 with double aimed shots, and
        // the five falling enemies get a random block type from 0 to 6.
        Enemy e = CreateEnemy(new Vector2(-17, 10), Vector2.right * 5, Vector2.zero);
        e.TETType = 8;
        KeyValuePair<BulletShooter.ShooterType, float> bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.doubleAim, 0.1f);
        e.turretAttached.Add(Vector2.zero, bs);
        e.InitBlocks();

        e = CreateEnemy(new Vector2(17, 10), Vector2.left * 5, Vector2.zero);
        e.TETType = 8;
        bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.doubleAim, 0.1f);
        e.turretAttached.Add(Vector2.zero, bs);
        e.InitBlocks();
        for (float i = -10f; i <= 10; i += 5)
        {
            e = CreateEnemy(new Vector2(i, 22), Vector2.down * 10, Vector2.down * 5);
            e.TETType = Random.Range(0, 7);
            e.InitBlocks();
        }
        yield return new WaitForSeconds(2);
    }

    public IEnumerator P6(float velocX, float velocY)
    {
        // Four enemies start from y = 0 at alternating x = ±21. With the call's (10, 15), a
        // downward acceleration of 150/21 ≈ 7.14 turns them near y = 15.75.
        float posx = -21;
        for (int i = 1; i <= 4; i++)
        {
            Enemy e = CreateEnemy(new Vector2(posx, 0), new Vector2(velocX, velocY), Vector2.down * Mathf.Abs(velocX * velocY) / 21);
            e.TETType = Random.Range(0, 7);
            e.Omiga = 3;
            e.InitBlocks();
            yield return new WaitForSeconds(1f);
            velocX = -velocX;
            posx = -posx;
        }
    }

    public IEnumerator P7()
    {
        // Four turret enemies a second apart, alternating sides at y = 5, move at a constant (±10,
        // 5) with random block types.
        float posx = -21;
        float vel = 10;
        for (int i = 1; i <= 4; i++)
        {
            Enemy e = CreateEnemy(new Vector2(posx, 5), new Vector2(vel, 5), Vector2.zero);
            e.TETType = Random.Range(0, 7);
            e.Omiga = 3;
            KeyValuePair<BulletShooter.ShooterType, float> bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.random, 0.02f);
            e.turretAttached.Add(Vector2.zero, bs);
            e.InitBlocks();
            yield return new WaitForSeconds(1f);
            vel = -vel;
            posx = -posx;
        }
        yield return new WaitForSeconds(2);
    }

    public IEnumerator P8()
    {
        // A turret enemy drops from y = 22 at 30 against an upward 10, stops after 3 s at y = −23
        // and climbs back. Two rotation-tracking enemies follow from the same start and curve
        // apart under a sideways acceleration of 15.
        Enemy e = CreateEnemy(Vector2.up * 22, Vector2.down * 30, Vector2.up * 10);
        e.TETType = 4;
        KeyValuePair<BulletShooter.ShooterType, float> bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.random, 0.001f);
        e.turretAttached.Add(Vector2.zero, bs);
        e.InitBlocks();

        e = CreateEnemy(Vector2.up * 22, Vector2.down * 20, Vector2.right * 15);
        e.TrackRotation = true;
        e.TETType = 9;
        e.InitBlocks();
        e = CreateEnemy(Vector2.up * 22, Vector2.down * 20, Vector2.left * 15);
        e.TrackRotation = true;
        e.TETType = 9;
        e.InitBlocks();
        yield return new WaitForSeconds(2);
    }

    public IEnumerator P9()
    {

        // Sixty enemies come from the top 0.2 s apart, then sixty from the bottom 1 s apart, each
        // at an integer speed of 15 to 24. s runs from −20 to 19, and the horizontal acceleration
        // of −s times 0.5 to 1.5 points back across x = 0, so enemies spawned off-center swing
        // toward and past the middle.
        for (int i = 1; i <= 60; i++)
        {
            float s = Random.Range(-20, 20);
            Enemy e = CreateEnemy(new Vector2(s, 20), Vector2.down * Random.Range(15, 25), Vector2.left * s * Random.Range(0.5f, 1.5f));
            // The integer Range excludes 12, so the type is 10 or 11.
            e.TETType = Random.Range(10, 12);
            e.InitBlocks();
            yield return new WaitForSeconds(.2f);
        }
        for (int i = 1; i <= 60; i++)
        {
            float s = Random.Range(-20, 20);
            Enemy e = CreateEnemy(new Vector2(s, -20), Vector2.up * Random.Range(15, 25), Vector2.left * s * Random.Range(0.5f, 1.5f));
            e.TETType = Random.Range(10, 12);
            e.InitBlocks();
            yield return new WaitForSeconds(1f);
        }
    }

    public IEnumerator P10()
    {

        // Sixty enemies start from x = −15 every 0.2 s, then sixty from x = 15 every second. They
        // cross at an integer speed of 15 to 24 with no acceleration, and each side has its own
        // block type.
        for (int i = 1; i <= 60; i++)
        {
            float s = Random.Range(-20, 20);
            Enemy e = CreateEnemy(new Vector2(-15, s), Vector2.right * Random.Range(15, 25), Vector2.zero);
            e.TETType = 12;
            e.InitBlocks();
            yield return new WaitForSeconds(.2f);
        }
        for (int i = 1; i <= 60; i++)
        {
            float s = Random.Range(-20, 20);
            Enemy e = CreateEnemy(new Vector2(15, s), Vector2.left * Random.Range(15, 25), Vector2.zero);
            e.TETType = 13;
            e.InitBlocks();
            yield return new WaitForSeconds(1f);
        }
    }

    public IEnumerator P11E()
    {
        // i takes −10 and then 10, so two enemies descend at a constant 10 with slow single-aimed
        // turrets; the wave then holds for 5 s.
        for (float i = -10f; i <= 10; i += 20)
        {
            Enemy e = CreateEnemy(new Vector2(i, 22), Vector2.down * 10, Vector2.zero);
            e.Omiga = 2;
            e.TETType = 9;
            KeyValuePair<BulletShooter.ShooterType, float> bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.singleAimSlow, 0.2f);
            e.turretAttached.Add(Vector2.zero, bs);
            e.InitBlocks();
        }
        yield return new WaitForSeconds(5);
    }

    public IEnumerator P11O()
    {
        // Same as P11E apart from the doubleAimSlow turret.
        for (float i = -10f; i <= 10; i += 20)
        {
            Enemy e = CreateEnemy(new Vector2(i, 22), Vector2.down * 10, Vector2.zero);
            e.Omiga = 2;
            e.TETType = 9;
            KeyValuePair<BulletShooter.ShooterType, float> bs = new KeyValuePair<BulletShooter.ShooterType, float>(BulletShooter.ShooterType.doubleAimSlow, 0.2f);
            e.turretAttached.Add(Vector2.zero, bs);
            e.InitBlocks();
        }
        yield return new WaitForSeconds(5);
    }

    public IEnumerator P12()
    {

        // Same spawn pattern as P9, but with block type 14 for every enemy.
        for (int i = 1; i <= 60; i++)
        {
            float s = Random.Range(-20, 20);
            Enemy e = CreateEnemy(new Vector2(s, 20), Vector2.down * Random.Range(15, 25), Vector2.left * s * Random.Range(0.5f, 1.5f));
            e.TETType = 14;
            e.InitBlocks();
            yield return new WaitForSeconds(.2f);
        }
        for (int i = 1; i <= 60; i++)
        {
            float s = Random.Range(-20, 20);
            Enemy e = CreateEnemy(new Vector2(s, -20), Vector2.up * Random.Range(15, 25), Vector2.left * s * Random.Range(0.5f, 1.5f));
            e.TETType = 14;
            e.InitBlocks();
            yield return new WaitForSeconds(1f);
        }
    }

    public IEnumerator PEndless(float factor)
    {

        // Spawns 41 enemies one second apart as i runs from 0 to 40. Each drops from y = 22 at a
        // speed between factor and factor + 5, with a sideways speed from −10 to 9, a small
        // sideways acceleration, a random block type and a spin between −3 and 3.
        for (int i = 0; i <= 40; i++)
        {
            float s = Random.Range(-20, 20);
            Enemy e = CreateEnemy(Vector2.up * 22, Vector2.down * Random.Range(factor, factor + 5) + Vector2.right * Random.Range(-10, 10), Vector2.right * s * Random.Range(0.5f, 1.5f) * .02f);
            e.TETType = Random.Range(0, 7);
            e.Omiga = Random.Range(-3f, 3f);
            // The turret chance grows with the wave. Range(0, 10) yields 0 to 9, so at factor 4
            // only 0 and 1 pass (20%), and from factor 19 on every enemy is armed.
            if (Random.Range(0, 10) < factor / 2)
            {
                // v is cast straight to a ShooterType. Values 0 to 5 get a rate of 1/factor and
                // the rest 5/factor, and both shrink as factor grows.
                int v = Random.Range(0, 10);
                KeyValuePair<BulletShooter.ShooterType, float> bs;
                if (v < 6) bs = new KeyValuePair<BulletShooter.ShooterType, float>((BulletShooter.ShooterType)v, 1 / factor);
                else
                    bs = new KeyValuePair<BulletShooter.ShooterType, float>((BulletShooter.ShooterType)v, 5 / factor);
                e.turretAttached.Add(Vector2.zero, bs);
            }
            e.InitBlocks();
            yield return new WaitForSeconds(1f);
        }
        // The closing pause shrinks with the wave: 20 s at wave 1 and 5 s at wave 4.
        yield return new WaitForSeconds(20 / factor);
    }

    /// <summary>
    /// GameStart starts generation and GameOver stops it; other event types are ignored.
    /// </summary>
    public void OnEvent(GameEvent e)
    {
        if (e.type == GameEvent.Type.GameStart)
        {
            BeginGeneration();
        }
        else if (e.type == GameEvent.Type.GameOver)
        {
            StopGeneration();
        }
    }
}
