using UnityEngine;

// Base of components that keep moving while the game is paused (Time.timeScale 0): deltaTime is real time.
public class TimeScaleIndependentComponent : MonoBehaviour
{
    protected float deltaTime;
    private float _lastTime = -1f;

    protected virtual void Awake()
    {
    }

    protected virtual void Update()
    {
        float now = Time.realtimeSinceStartup;
        deltaTime = _lastTime < 0f ? 0f : now - _lastTime;
        _lastTime = now;
    }
}
