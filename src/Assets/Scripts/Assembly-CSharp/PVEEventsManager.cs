using System.Collections.Generic;
using SimpleJSON;

// Events follow one another from "start", one each "period" seconds, each open for "duration" seconds.
public class PVEEventsManager
{
	public float TurretsMultiplier;
	public float TimeMultiplier;
	private int _start;
	private int _period;
	private int _duration;
	private List<PVEEventData> _events = new List<PVEEventData>();

	public PVEEventsManager(JSONClass obj)
	{
		JSONClass c = obj["const"].AsObject;
		_start = c["start"].AsInt;
		_period = c["period"].AsInt;
		_duration = c["duration"].AsInt;
		TurretsMultiplier = c["turrets_mult"].AsFloat;
		TimeMultiplier = c["time_mult"].AsFloat;
		foreach (KeyValuePair<string, JSONNode> kv in obj["events"].AsObject)
		{
			_events.Add(new PVEEventData(int.Parse(kv.Key), kv.Value.AsObject));
		}
	}

	private int Elapsed()
	{
		return Utils.GetTimestamp() - _start;
	}

	public bool HasEventStarted()
	{
		return Elapsed() >= 0 && Elapsed() % _period < _duration;
	}

	// seconds until the open event ends, or until the next one opens
	public float GetRemainingTime()
	{
		int e = Elapsed();
		if (e < 0) return -e;
		e %= _period;
		return e < _duration ? _duration - e : _period - e;
	}

	public float GetEventTime()
	{
		return HasEventStarted() ? _duration : _period - _duration;
	}

	// the open event, or the next one to open
	public PVEEventData GetCurrentEventData()
	{
		return GetEvent(HasEventStarted() ? 0 : 1);
	}

	public PVEEventData GetPreviousEventData()
	{
		return GetEvent(HasEventStarted() ? -1 : 0);
	}

	private PVEEventData GetEvent(int offset)
	{
		int e = Elapsed();
		int n = _events.Count;
		int i = (e < 0 ? -1 : e / _period) + offset;
		return _events[(i % n + n) % n];
	}
}
