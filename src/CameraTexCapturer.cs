/*
 * At Start, sends the source camera's output into the given RenderTexture; if either field is
 * unset it logs a warning and leaves the camera unchanged.
 */
using UnityEngine;

public class CameraTexCapturer : MonoBehaviour
{
    [Tooltip("texture will be captured from this camera")]
    public Camera sourceCamera;
    [Tooltip("The captured texture will be exported to this texture")]
    public RenderTexture texture;
    // Use this for initialization
    void Start()
    {
        if (sourceCamera != null && texture != null)
        {
            sourceCamera.targetTexture = texture;
        }
        else
        {
            Debug.LogWarning("Please assign all the fields in the inspector for camera texture capturer");
        }
    }
}
