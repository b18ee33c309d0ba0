/*
 * Does ground-plane angle and direction maths in degrees, with play-area bounds. Vector3 values
 * are flattened by taking x and z as the 2D x and y, and height is dropped. Every angle is a
 * Vector2.SignedAngle measured from Vector2.right, so it runs from -180 to 180 and
 * counterclockwise is positive. NormalVec2To turns such an angle back into a unit vector with Cos
 * and Sin.
 */
using UnityEngine;

public static class Coord2 {
    //遥感摇杆角度基于X方向拉伸的
    public static Vector2 Zero {
        get {
            // Returns Vector2.right, the reference axis that every angle here is measured from.
            return Vector2.right;
        }
    }

    public static Vector2 ToVec2(this Vector3 v) {
        return new Vector2(v.x, v.z);
    }

    public static Vector3 ToVec3(Vector2 v) {
        return new Vector3(v.x, 0, v.y);
    }

    // 相对于Vector2.right v1 -> v2的角度
    public static float AngleTo(Vector2 v1, Vector2 v2) {
        // Measures the direction from v1 to v2. For example, from (0,0) to (0,1) gives 90 and from
        // (0,0) to (0,-1) gives -90.
        return Vector2.SignedAngle(Zero, v2 - v1);
    }

    public static float AngleTo(Vector3 v1, Vector3 v2) {
        return Vector2.SignedAngle(Zero, ToVec2(v2 - v1));
    }

    public static float AngleOf(Vector2 v1) {
        return Vector2.SignedAngle(Zero, v1);
    }

    public static float AngleOf(Vector3 v1) {
        return Vector2.SignedAngle(Zero, ToVec2(v1));
    }

    public static Vector2 NormalVec2To(float angle) {
        // NormalVec2To(90) gives roughly (0,1), so this inverts AngleOf for unit vectors.
        return new Vector2(Cos(angle), Sin(angle));
    }

    public static Vector2 NormalVec2To(Vector2 v1, Vector2 v2) {
        return NormalVec2To(AngleTo(v1, v2));
    }

    public static Vector2 NormalVec2To(Vector3 v1, Vector3 v2) {
        return NormalVec2To(AngleTo(v1, v2));
    }

    public static float Sin(float value) {
        return Mathf.Sin(Mathf.Deg2Rad * value);
    }

    public static float Cos(float value) {
        return Mathf.Cos(Mathf.Deg2Rad * value);
    }

    //规格化到0 - 360的角度
    public static float To360(float r) {
        // Only one turn is added, which is enough for SignedAngle output: -90 becomes 270.
        if (r < 0) {
            r = 360 + r;
        }

        return r;
    }

    public const float clearOff = 5;
    public const float rBorder = 15;
    public const float lBorder = -15;
    public const float uBorder = 20;
    public const float dBorder = -20;
    
    public static bool IsOut(Vector2 pos) {
        // The test is true when x is outside -20..20 or y is outside -25..25; the points on a
        // bound count as inside.
        return pos.x > uBorder || pos.x < dBorder || pos.y > 25f || pos.y < -25f;
    }

    public static bool IsOut(Vector3 pos) {
        return IsOut(ToVec2(pos));
    }
}
