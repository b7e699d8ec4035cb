/*
 * Ties OnSceneLoadedManager to this component's lifetime: Unity runs Awake before OnEnable and
 * OnDisable before OnDestroy, so CleanUp comes before Init and after Fini.
 */
using UnityEngine;

public class OnSceneLoadedHolder : MonoBehaviour
{
    void Awake()
    {
        OnSceneLoadedManager.CleanUp();
    }

    void OnDestroy()
    {
        OnSceneLoadedManager.CleanUp();
    }

    void OnEnable()
    {
        OnSceneLoadedManager.Init();
    }

    void OnDisable()
    {
        OnSceneLoadedManager.Fini();
    }
}
