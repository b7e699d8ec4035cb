using UnityEngine;

// Moves a transform in a straight line from one point to another in a given time.
public class LinearMovementComponent
{
	private Vector3 _from;
	private Vector3 _to;
	private float _duration;
	private float _time;
	private bool _moving;

	public void Init(float duration, Vector3 from, Vector3 to)
	{
		_duration = duration;
		_from = from;
		_to = to;
		_time = 0f;
		_moving = true;
	}

	public bool IsMoving()
	{
		return _moving;
	}

	public void Stop()
	{
		_moving = false;
	}

	public void Update(float deltaTime, Transform transform)
	{
		_time += deltaTime;
		float t = _duration > 0f ? _time / _duration : 1f;
		if (t >= 1f) {
			t = 1f;
			_moving = false;
		}
		transform.position = Vector3.Lerp(_from, _to, t);
	}
}
