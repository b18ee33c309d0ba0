/*
 * Moves the camera each LateUpdate toward the follow target plus a fixed offset, and lifts it
 * higher as the player body grows, using the child count passed in through UpdateZoom. Boundary is
 * a box centred on the camera's current position, BoundarySize on the ground plane (x by z) and
 * of any height, so it moves with the camera; IsWithinBounds tests against it, and it is drawn as
 * a gizmo in the editor. Awake caches the main camera and the player object.
 */
using System.Linq;
using UnityEngine;
using System;

public class CameraController: Singleton<CameraController>
{
    public Transform FollowTarget;
    public Vector2 BoundarySize;

    [Header("Offsets")]
    public Vector3 CameraOffset;
    public Vector3 TargetOffset;

    [Header("Shake (NOT SUPPORTED)")]
    public float ShakeAmount = 0.0f;
    [Range(0.1f, 0.001f)]
    public float ShakeFrequency = 0.01f;
    public float ShakeLength = 1.0f;
    [Range(0, 2)]
    [Header("Hitstop (NOT SUPPORTED)")]
    public float HitstopLength = 0.5f;
    public float DampTime = 0.05f;

    [Header("Velocity")]
    public float SmoothSpeed = 10.0f;
    public float LookAtSpeed = 0.5f;


    protected Camera mainCam;
    protected GameObject player;
    private bool isHitstopping;
    private float prevHitstopTime;
    //zoom used fields
    private Vector3 centerPoint;
    /// <summary>
    /// Set only by UpdateZoom; LateUpdate turns it into the zoom-out height.
    /// </summary>
    private int playerTransformChildCount;
    const float zoomHeight = 12; // the maximum height of camera when game is big

    private Vector3 velocity = Vector3.zero;

    //Boundary
    public Bounds Boundary { get
        {
            // Rebuilt on every access from the current position, so the box always follows the
            // camera.
            return new Bounds(transform.position, new Vector3(BoundarySize.x, float.PositiveInfinity, BoundarySize.y));
        }
    }

    public Vector3 DesiredPos { get; set; }

    public Quaternion DesiredRotation { get; set; }

    private float timeSincePrevHitstop
    {
        get
        {
            return Time.unscaledTime - prevHitstopTime;
        }
    }

    protected virtual void Awake()
    {
        mainCam = Camera.main;
        player = Player.Instance.gameObject;

    }

    protected virtual void LateUpdate()
    {
        
        // The last argument of SmoothDamp is a smoothing time, so a larger SmoothSpeed gives a
        // slower follow. The lift is zoomHeight times clamp(count / 10): 5 children give 6, and 10
        // or more give the full 12.
        transform.position = Vector3.SmoothDamp(transform.position, 
                                                FollowTarget.transform.position + CameraOffset + Vector3.up * Mathf.Lerp(0, zoomHeight, Mathf.Clamp01(playerTransformChildCount / 10f)), // vertical move for zoom out
                                                ref velocity,
                                                SmoothSpeed);

    }

    public bool IsWithinBounds(Transform transform)
    {
        return Boundary.Contains(transform.position);
    }

    [Obsolete("currently using only naive solution")]
    public void UpdateZoom(Vector3 center, float range)
    {
        centerPoint = center;
    }
    // currently using this
    public void UpdateZoom(int playerTransformChildCount)
    {
        this.playerTransformChildCount = playerTransformChildCount;
    }

    #region Effects
    private void doShake() // currently not in use
    {
        if (ShakeAmount > 0)
        {
            // Each axis gets a random offset in [-ShakeAmount, ShakeAmount].
            float quakeAmt = UnityEngine.Random.value * ShakeAmount * 2 - ShakeAmount;
            float quakeAmt2 = UnityEngine.Random.value * ShakeAmount * 2 - ShakeAmount;
            mainCam.transform.localPosition = new Vector3(quakeAmt, quakeAmt2, 0);
        }
    }

    private void stopShake()
    {
        CancelInvoke("doShake");
        // Resetting the local offset puts the camera back where it was before any shake.
        mainCam.transform.localPosition = Vector3.zero;
    }
    #endregion

    #region GizmosDrawers
    private void drawBoundary(Color color)
    {
        Gizmos.color = color;
        Vector3 bottomLeft = Boundary.center + Vector3.left * Boundary.extents.x + Vector3.back * Boundary.extents.z;
        // The corners are built in the x-z plane at the camera's height, so the drawn rectangle
        // leaves out the box's unbounded height.
        Vector3 topLeft = Boundary.center + Vector3.left * Boundary.extents.x + Vector3.forward * Boundary.extents.z;
        Vector3 bottomRight = Boundary.center + Vector3.right * Boundary.extents.x + Vector3.back * Boundary.extents.z;
        Vector3 topRight = Boundary.center + Vector3.right * Boundary.extents.x + Vector3.forward * Boundary.extents.z;
        Gizmos.DrawLine(bottomLeft, topLeft);
        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(topRight, bottomRight);
        Gizmos.DrawLine(bottomRight, bottomLeft);
    }

    private void OnDrawGizmos()
    {
        drawBoundary(Color.cyan);

    }
    #endregion

}
