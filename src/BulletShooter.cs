/*
 * Fires bullets through Generator in a pattern chosen by type, starting one second after Start.
 * Every non-mimic pattern repeats forever with interval seconds between volleys; mimic fires a
 * single call and the coroutine ends.
 */
using UnityEngine;
using System.Collections;

public class BulletShooter : MonoBehaviour
{

    public enum ShooterType
    {
        random, //shoot randomly at screen
        singleAim, //several stages
        doubleAim,
        doubleAimMid, //wait for player passes the shooter
        singleAimSlow,
        doubleAimSlow, //small velocity
        mimic, //fires at the last position it is in
        round,
        roundMid,
        roundSlow
    }


    public ShooterType type = ShooterType.random;
    public float interval = 0.5f;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(Shoot());
    }

    public IEnumerator Shoot()
    {
        yield return new WaitForSeconds(1);
        // Only non-mimic types enter the endless loop; it ends only when the coroutine is stopped,
        // for instance by disabling or destroying this object.
        if (type != ShooterType.mimic) 
        {
            while (true)
            {
                switch (type)
                {
                    case ShooterType.random:
                        // A random value in [-180, 180) goes through Coord2.NormalVec2To and is
                        // scaled by 7, giving each shot an independent direction.
                        Generator.CreateBullet(transform.position.ToVec2(), Coord2.NormalVec2To(Random.Range(-180f, 180f)) * 7, Vector2.zero);
                        break;
                    case ShooterType.singleAim:
                        Generator.CreateBullet(transform.position.ToVec2(), 10, 0, 0, true);
                        break;
                    case ShooterType.doubleAim:
                        // The double, Mid and Slow variants differ only in the second argument
                        // (20, 10, 5); the round family uses 360 and 12 in place of 30 and 2.
                        Generator.CreateBullets(transform.position.ToVec2(), 20, 0, 30, 2, true);
                        break;
                    case ShooterType.doubleAimMid:
                        Generator.CreateBullets(transform.position.ToVec2(), 10, 0, 30, 2, true);
                        break;
                    case ShooterType.singleAimSlow:
                        Generator.CreateBullet(transform.position.ToVec2(), 5, 0, 0, true);
                        break;
                    case ShooterType.doubleAimSlow:
                        Generator.CreateBullets(transform.position.ToVec2(), 5, 0, 30, 2, true);
                        break;
                    case ShooterType.round:
                        Generator.CreateBullets(transform.position.ToVec2(), 20, 0, 360, 12, true);
                        break;
                    case ShooterType.roundMid:
                        Generator.CreateBullets(transform.position.ToVec2(), 10, 0, 360, 12, true);
                        break;
                    case ShooterType.roundSlow:
                        Generator.CreateBullets(transform.position.ToVec2(), 5, 0, 360, 12, true);
                        break;
                    default:
                        break;
                }

                // interval is read again on every pass, so a change to it takes effect from the
                // next wait.
                yield return new WaitForSeconds(interval);
            }
            
        }
        else
        {
            Generator.CreateMimicBullets(transform.position.ToVec2(), 10, 0);
        }

    }


}
