// Stands in for Realistic FPS Prefab (Azuline Studios), as modified by the project: Ironsights, the zoom of the FPS camera
using UnityEngine;

public class Ironsights : MonoBehaviour
{
    public float defaultFov = 55f;
    public float zoomFov = 30f;
    public float zoomSpeed = 10f;

    void Update()
    {
        if (Manager.GameMode == Manager.GameMODE.Build)
            return;

        Camera camera = PlayerAssets.Me.FPSCamera;
        float fov = PlayerAssets.Me.InputComponent.zoomHold ? zoomFov : defaultFov;
        camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, fov, Mathf.Clamp01(zoomSpeed * Time.deltaTime));
    }
}
