/*
 * Sets the canvas scaler to match width when the reference aspect is wider than the camera's,
 * otherwise height.
 */
using UnityEngine;

public class CanvasResolutionAdapter : MonoBehaviour
{

    public UnityEngine.UI.CanvasScaler scaler;

    void Start()
    {
        float deviceAspect = scaler.referenceResolution.x / scaler.referenceResolution.y;
        float cameraAspect = Camera.main.aspect;
        scaler.matchWidthOrHeight = deviceAspect > cameraAspect ? 0 : 1;
    }
}
