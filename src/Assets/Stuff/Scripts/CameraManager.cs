using UnityEngine;

// Knows the scene's cameras by their role; each SetCameraController hands in its own.
public class CameraManager
{
    public static readonly CameraManager Instance = new CameraManager();

    public Camera mainUICamera;
    public Camera sceneCamera;

    public void SetCamera(Camera camera, CameraType type)
    {
        if (type == CameraType.MAIN_UI)
            mainUICamera = camera;
        else
            sceneCamera = camera;
    }
}
