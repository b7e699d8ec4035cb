/*
 * Runs one of two per-frame modes chosen by playMusicAfter. In the first, it times
 * destroyAfterSeconds from the first Update, then destroys the object or returns it to the prefab
 * pool. In the second, it keeps the object alive across scene loads, parked on the main camera,
 * and once the AudioSource clip has played through it asks SoundManager to play musicAfter.
 * Scene-load notices come through OnSceneLoadedManager, which is subscribed in Awake and
 * unsubscribed in OnDestroy. Loading "BattleEditor" destroys the music object.
 */
using System;
using UnityEngine;

public class DestroyAfterSeconds : MonoBehaviour, IOnSceneLoadedObserver
{
	private const string LevelName = "BattleEditor";
	public float	destroyAfterSeconds;
	public bool		useRealSeconds;

	private GameObject _go;
	public bool		loop;

	public bool		playMusicAfter;
	public Music	musicAfter;
	private AudioSource _source;
	private AudioClip	_clip;

	public bool		isInPool;

	private bool	_timeInited;
	private float	_startTime;
	private float	_duration;
	private bool	_loopInited;

	/// <summary>
	/// Moves the object onto the camera and parents it there, so the music source follows whichever
	/// camera is current after a scene change.
	/// </summary>
	private void UpdateTransforms()
	{
		transform.position = Camera.main.transform.position;
		if (transform.parent == null || transform.parent != Camera.main.transform)
		{
			transform.parent = Camera.main.transform;
		}
	}

	void Awake()
	{
		OnSceneLoadedManager.Subscribe(this);
		_go = gameObject;
		_source = GetComponent<AudioSource>();
	}

	void OnDestroy()
	{
		OnSceneLoadedManager.UnSubscribe(this);
	}

	void Start()
	{
		if(playMusicAfter)
		{
			UpdateTransforms();
			DontDestroyOnLoad(_go);
			_clip = _source.clip;
		}
	}

	void Update()
	{
		if(playMusicAfter)
		{
			UpdateMusic();
		}
		else
		{
			UpdateDestroyTimer();
		}
	}

	private void UpdateMusic()
	{
		if(_clip != null)
		{
			float currentTime = Time.time;
			if(!_timeInited)
			{
				_startTime = currentTime;
				_duration = _clip.length;
				_timeInited = true;
			}
			// Once a looping track has started, _loopInited blocks further PlayMusic calls. For a
			// non-looping track the new clip is read and timing restarts, so when it ends
			// musicAfter is started again.
			if(currentTime - _startTime >= _duration && !_loopInited)
			{
				SoundManager.instance.PlayMusic(_source, musicAfter, loop);
				_loopInited = loop;
				if(!loop)
				{
					_clip = _source.clip;
					_timeInited = false;
				}
			}
		}
	}

	private void UpdateDestroyTimer()
	{
		float currentTime = useRealSeconds ? Time.realtimeSinceStartup : Time.time; 
		if(!_timeInited)
		{
			_startTime = currentTime; 
			_timeInited = true;
		}
		
		if(currentTime - _startTime >= destroyAfterSeconds)
		{
			// Pooled objects clear _timeInited, so the timer restarts from zero when the pool
			// hands them out again.
			if(isInPool)
			{
				_timeInited = false;
				PrefabsToGameObjectsPool.ReleaseObject(_go);
			}
			else
			{
				Destroy(_go);
			}
		}
	}

	public void OnLevelWasLoadedEx(string sceneName)
	{
		if(!playMusicAfter)
		{
			return;
		}
		if(sceneName == LevelName)
		{
			Destroy(_go);
		}
		else
		{
			SoundManager.instance.SetCurrentMusicObject(_go);
			UpdateTransforms();
		}
	}
}
