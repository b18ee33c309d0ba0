/*
 * Points this object's NonPlayerObject velocity at a target every frame, scaled by speed; with
 * maxOmiga set, the heading turns toward the target by at most maxOmiga degrees a second. The
 * target defaults to the player when none is set in the inspector. The object must carry a
 * NonPlayerObject component, which Update fetches again on each frame.
 */
using UnityEngine;

public class TrackingMovement : Movement
{
    public float speed = 0;
    public float maxOmiga = 0f;

    public GameObject target;

    void Start()
    {
        
        // Only an unset target is replaced, and only once, when Start runs.
        if (target == null)
            target = Player.Instance.gameObject;
    }

    public override void Update()
    {
        // Angle
        var angle = Coord2.AngleTo(transform.position, target.transform.position);
        var curAngle = Coord2.AngleOf(Coord2.ToVec2(transform.GetComponent<NonPlayerObject>().Velocity));
        curAngle = curAngle > 180 ? curAngle - 360 : curAngle;
        var angleChange = maxOmiga * Time.deltaTime;
        
        if (angle >= 0 && curAngle >= 0)
        {
            if (angle < curAngle)
            {
                curAngle -= angleChange;
                if (curAngle < angle) curAngle = angle;
            }
            else
            {
                curAngle += angleChange;
                if (curAngle > angle) curAngle = angle;
            }
        }
        else if (angle >= 0 && curAngle <= 0)
        {
            if (angle > curAngle + 180f)
            {
                curAngle -= angleChange;
                if (curAngle < angle - 360f) curAngle = angle;
            }
            else
            {
                curAngle += angleChange;
                if (curAngle > angle) curAngle = angle;
            }
        }
        else if (angle <= 0 && curAngle >= 0)
        {
            if (angle < curAngle - 180f)
            {
                curAngle += angleChange;
                if (curAngle > angle + 360f) curAngle = angle;
            }
            else
            {
                curAngle -= angleChange;
                if (curAngle < angle) curAngle = angle;
            }
        }
        else if (angle <= 0 && curAngle <= 0)
        {
            if (angle > curAngle)
            {
                curAngle += angleChange;
                if (curAngle > angle) curAngle = angle;
            }
            else
            {
                curAngle -= angleChange;
                if (curAngle < angle) curAngle = angle;
            }
        }

        // The velocity is rebuilt each frame from the angle to the target (or, with maxOmiga set,
        // the turn-limited heading) and from speed, replacing whatever velocity it held before.
        transform.GetComponent<NonPlayerObject>().SetVelocity(Coord2.NormalVec2To(maxOmiga > 0 ? curAngle : angle) * speed);
    }
}
