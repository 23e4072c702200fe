/*
 * Sets the canvas scaler to match height when the reference aspect is wider than the camera's,
 * otherwise width.
 */
using UnityEngine;

public class ReverseCanvasResolutionAdapter : MonoBehaviour
{

    public UnityEngine.UI.CanvasScaler scaler;

    void Start()
    {
        float deviceAspect = scaler.referenceResolution.x / scaler.referenceResolution.y;
        float cameraAspect = Camera.main.aspect;
        scaler.matchWidthOrHeight = deviceAspect > cameraAspect ? 1 : 0;
    }
}
