/*
 * Static fan-out of Unity's sceneLoaded event to the subscribed observers, passing only the scene
 * name. An observer is added at most once.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public static class OnSceneLoadedManager
{
    private static readonly List<IOnSceneLoadedObserver> _observers = new List<IOnSceneLoadedObserver>();

    public static void Init()
    {
        // Unhooking first means repeated Init calls still leave a single handler.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public static void Fini()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public static void CleanUp()
    {
        // CleanUp drops the observers but keeps the event hooked; Fini does the opposite.
        _observers.Clear();
    }

    public static void Subscribe(IOnSceneLoadedObserver observer)
    {
        if (!_observers.Contains(observer))
            _observers.Add(observer);
    }

    public static void UnSubscribe(IOnSceneLoadedObserver observer)
    {
        _observers.Remove(observer);
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        for (int i = 0; i < _observers.Count; i++)
            _observers[i].OnLevelWasLoadedEx(scene.name);
    }
}
