/*
 * Moves pooled non-player objects each physics step under constant acceleration, orients them and
 * retires them once they leave the area. FixedUpdate advances position and then velocity unless
 * Detected is set. With TrackRotation on, the object faces its motion; otherwise Omiga adds that
 * many degrees of yaw per step. When AutoDestroy is on and Coord2.IsOut flags the position, the
 * object is deactivated, and an Enemy also destroys its blocks.
 */
using UnityEngine;

public class NonPlayerObject : Character
{
    public Vector3 Velocity = Vector3.zero;

    public Vector3 Acceleration = Vector3.zero;
    public bool TrackRotation = false;

    public Player PlayerGO;

    public float Omiga = 0;

    public bool Detected = false;
    public bool AutoDestroy = true;
    private BulletShooter bulletShooter;

    public float Rotation
    {
        get
        {
            // Returns the negated yaw, so −Rotation + Omiga below equals the current yaw plus
            // Omiga.
            return -this.transform.rotation.eulerAngles.y;
        }
    }

    void Start()
    {
        bulletShooter = GetComponent<BulletShooter>();
    }

    void FixedUpdate()
    {
        if (!Detected)
        {
            transform.position += Velocity * Time.fixedDeltaTime;
            Velocity += Acceleration * Time.fixedDeltaTime;
            if (TrackRotation)
                SetRotation(-Coord2.AngleOf(Velocity) + 90);
            else
                SetRotation(-Rotation + Omiga);
        }
        if (AutoDestroy && Coord2.IsOut(transform.position))
        {
            gameObject.SetActive(false);
            if (this is Enemy)
                (this as Enemy).DestroyAll();
        }
    }
    public void SetRotation(float angle)
    {
        transform.eulerAngles = Vector3.up * angle;
    }

    public void SetPosition(Vector2 v)
    {
        transform.position = Coord2.ToVec3(v);
    }

    public void SetVelocity(Vector2 v)
    {
        Velocity = Coord2.ToVec3(v);
    }

    public void SetAcceleration(Vector2 v)
    {
        Acceleration = Coord2.ToVec3(v);

    }
}
