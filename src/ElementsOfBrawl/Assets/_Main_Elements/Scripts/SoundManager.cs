/*
 * Keeps one sound manager alive across scenes and plays music and effects through the main
 * camera's AudioSource. Each track or effect is found by casting its enum value to an index into
 * MusicInfo or FxInfo. Each play spawns a child object under that source with its own AudioSource,
 * scaled by the music or sfx multiplier from the saved options. Only one music object and one
 * ambient object are tracked, so starting new ones destroys the old. On each scene-loaded callback
 * the scene name picks the next track.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>
/// This class manages all the sounds in the game.
/// </summary>
public class SoundManager : MonoBehaviour, IOnSceneLoadedObserver
{
    /// <summary>
    /// Clip settings for music, indexed by casting a Music value to int, so the array order must
    /// match the enum order.
    /// </summary>
    public SoundInfo[]
    MusicInfo;
    /// <summary>
    /// Clip settings for effects and ambience, indexed by casting a Sounds value to int, with the
    /// same ordering rule as MusicInfo.
    /// </summary>
    public SoundInfo[]
    FxInfo;
    /// <summary>
    /// The one music object that StopMusic, PauseMusic, volume changes and CallBeforeLoadLevel act
    /// on; PlayMusic replaces it and SetCurrentMusicObject can set it from outside.
    /// </summary>
    private GameObject _currentMusicObject = null;
    private AudioSource _audioSource = null;
    /// <summary>
    /// Binds to the main camera's AudioSource on first use, stops it so it does not auto-play, and
    /// caches it. Unity's overloaded null check makes a destroyed source rebind on the next call.
    /// It stays null while no main camera exists, and callers that check for null then skip
    /// playing.
    /// </summary>
    private AudioSource AudioSource {
        get {
            if (_audioSource == null)
            {
                Camera mainCamera = Camera.main;
                if (mainCamera != null)
                {
                    _audioSource = Camera.main.GetComponent<AudioSource>();
                    _audioSource.playOnAwake = false;
                    _audioSource.Stop();
                }
            }
            return _audioSource;
        }
    }
    /// <summary>
    /// Seconds left before another click sound may play; Update counts it down.
    /// </summary>
    private float _countTimeTonextClick = 0.0f;
    [System.Serializable]
    public class SoundInfo
    {
        public AudioClip Clip;
		public Vector2 RandomPitch;
		public float Volume;
    }

    /// <summary>
    /// Set by the first instance to wake; later instances destroy themselves in Awake.
    /// </summary>
    public static SoundManager instance { get; private set; }

    /// <summary>
    /// Looping ambient object from PlayAmbient; replaced on each call and rescaled by
    /// ChangeSFXVolume.
    /// </summary>
    public GameObject _currentAmbient;
    
    /// <summary>
    /// Clears the singleton only if it points here, so destroying a duplicate does not unset the
    /// live manager.
    /// </summary>
    void OnDestroy()
    {
        _audioSource = null;
        _currentMusicObject = null;
        MusicInfo = null;
        FxInfo = null;
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// A second manager disables and destroys itself before subscribing, so only the first survives
    /// scene loads and receives scene-loaded callbacks.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            enabled = false;
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        instance = this;
        OnSceneLoadedManager.Subscribe(this);

        //read the options
        if (PlayerPrefs.HasKey("options")){

            var options = JSON.Parse(PlayerPrefs.GetString("options")).AsObject;
            _musicMultiplier = options["music"].AsFloat;
            _sfxMultiplier = options["sfx"].AsFloat;
        }

    }

    private float _musicMultiplier = 1.0f;
	private float _sfxMultiplier = 1.0f;
	/// <summary>
	/// Base volume of the current ambient effect, kept so ChangeSFXVolume can rescale it.
	/// </summary>
	private float _ambientVolume = 1.0f;
    /// <summary>
    /// Base volume of the last music started, used to restore or rescale music without looking up
    /// its SoundInfo again.
    /// </summary>
    private float initialMusicVolume;

    /// <summary>
    /// With no camera source it returns before StopMusic, so any current music keeps playing.
    /// Otherwise the old music is stopped and a new child object plays the track. Priority 0 is
    /// Unity's highest, while effects use 100.
    /// </summary>
    public void PlayMusic(Music mid, bool loop = true)
    {
        if (AudioSource == null)
        {
            return;
        }
        StopMusic();

        SoundInfo info = MusicInfo[(int)mid];
        initialMusicVolume = info.Volume;
        var audioObject = new GameObject("_audioObject_" + mid.ToString());
        audioObject.transform.position = AudioSource.transform.position;
        audioObject.transform.parent = AudioSource.transform;
        AudioSource audio = audioObject.AddComponent<AudioSource>();
        audio.clip = info.Clip;
        audio.volume = info.Volume * _musicMultiplier;
        audio.loop = loop;
        audio.Play();
        audio.priority = 0;
        _currentMusicObject = audioObject;
    }
    /// <summary>
    /// Plays mid once, then sets up a DestroyAfterSeconds component on that music object with
    /// midAfter as its follow-up track and looping on.
    /// </summary>
    public void PlayMusic(Music mid, Music midAfter)
    {
        PlayMusic(mid, false);

        var dest = _currentMusicObject.AddComponent<DestroyAfterSeconds>();
        dest.playMusicAfter = true;
        dest.loop = true;
        dest.musicAfter = midAfter;
    }
    /// <summary>
    /// Destroys the tracked music object and also stops the camera's own source.
    /// </summary>
    public void StopMusic()
    {
        if (_currentMusicObject != null)
        {
            Destroy(_currentMusicObject);
        }
        if (AudioSource != null)
        {
            AudioSource.Stop();
        }

    }
    /// <summary>
    /// Ducks music to 30% of its current volume, so two calls compound, e.g. 1.0 → 0.3 → 0.09,
    /// until PlayAgainMusic resets it.
    /// </summary>
    public void PauseMusic()
    {
        AudioSource.volume *= 0.3f;
        if (_currentMusicObject != null)
        {
            _currentMusicObject.GetComponent<AudioSource>().volume *= 0.3f;
        }
    }

    /// <summary>
    /// Sets the volume outright instead of dividing back, to initialMusicVolume × music multiplier,
    /// e.g. 0.8 × 0.5 = 0.4.
    /// </summary>
    public void PlayAgainMusic()
    {
        AudioSource.volume = initialMusicVolume* _musicMultiplier;
        if (_currentMusicObject != null)
        {
            _currentMusicObject.GetComponent<AudioSource>().volume = initialMusicVolume * _musicMultiplier;
        }
    }

    /// <summary>
    /// Plays on a caller-supplied AudioSource instead of spawning an object. It updates
    /// initialMusicVolume but not _currentMusicObject, so pause and volume changes reach this
    /// source only if its object is also passed to SetCurrentMusicObject.
    /// </summary>
    public void PlayMusic(AudioSource aSource, Music mid, bool loop)
    {
        SoundInfo info = MusicInfo[(int)mid];
        initialMusicVolume = info.Volume;
        aSource.clip = info.Clip;
        aSource.volume = info.Volume * _musicMultiplier;
        aSource.loop = loop;
        aSource.Play();
        aSource.priority = 0;
    }
    /// <summary>
    /// Replaces the current ambient object and records its base volume for ChangeSFXVolume. Passing
    /// 1.0 as speed leaves only the random pitch. Returns the new object, or null when no camera
    /// source exists.
    /// </summary>
    public GameObject PlayAmbient(Sounds sid, bool loop = true)
    {
        if (_currentAmbient)
        {
            Destroy(_currentAmbient.gameObject);
        }

		_ambientVolume = FxInfo[(int)sid].Volume;
		_currentAmbient = createNewAudioSourceAndPlay (sid, 1.0f, loop);
		return _currentAmbient;
    }

    void Update()
    {
       // Unscaled time keeps the click cooldown running even when Time.timeScale is zero.
       _countTimeTonextClick -= Time.unscaledDeltaTime;


    }

    /// <summary>
    /// Plays at most one click per 0.05 s; clicks inside that window are dropped, not queued. Each
    /// ButtonClicks value maps to one Sounds entry.
    /// </summary>
    public void PlayClick(ButtonClicks bc = ButtonClicks.NORMAL)
    {

        if (_countTimeTonextClick > 0.0f)
        {
            return;
        }
        _countTimeTonextClick = 0.05f;
        switch (bc)
        {
            case ButtonClicks.NORMAL:
                this.playSound (Sounds.SID_BUTTON_CLICK);
                break;

            case ButtonClicks.BACK:
                this.playSound (Sounds.SID_BUTTON_BACK);
                break;

            case ButtonClicks.CONFIRM:
                this.playSound (Sounds.SID_BUTTON_CONFIRM);
                break;

			case ButtonClicks.ERROR:
				this.playSound (Sounds.SID_ERROR);
				break;
            default:
                
                Debug.LogError ("Button click type not found...");
                break;
        }

	}

	/// <summary>
	/// speed multiplies the random pitch, so it also changes how long the clip plays.
	/// </summary>
	public GameObject playSound(Sounds sid, float speed, bool loop = false)
	{		
		return createNewAudioSourceAndPlay (sid, speed, loop);	
	}

	public GameObject playSound(Sounds sid, bool loop = false)
	{
		return createNewAudioSourceAndPlay (sid, 1.0f, loop);	
	}
	/// <summary>
	/// Plays the random sound between one of the sounds that have been passed as param
	/// </summary>
	/// <returns>The sound.</returns>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	public GameObject playSound(Sounds[] sids, bool loop = false)
	{
			//grab a random sound between the given list.
			Sounds sid = sids [Random.Range (0, sids.Length)];
			// The int overload of Random.Range above excludes its upper bound, so sid is any
			// element of sids.
			return createNewAudioSourceAndPlay (sid, 1.0f, loop);
	}

	/// <summary>
	/// Shared path for every effect play: volume = base × sfx multiplier and pitch = random pitch ×
	/// speed. Returns null when no camera source exists.
	/// </summary>
	GameObject createNewAudioSourceAndPlay(Sounds sid, float speed, bool loop){
		

		if (AudioSource == null)
		{
			return null;
		}
		SoundInfo info = FxInfo[(int)sid];
        
       var audioObject = new GameObject("_audioObject_" + sid.ToString());
        audioObject.transform.position = AudioSource.transform.position;
        audioObject.transform.parent = AudioSource.transform;
		float pitch = Random.Range (info.RandomPitch.x, info.RandomPitch.y);
        AudioSource audio = audioObject.AddComponent<AudioSource>();
        audio.clip = info.Clip;
		audio.volume = info.Volume * _sfxMultiplier;
		audio.pitch = pitch * speed;
        audio.loop = loop;
        audio.Play();
		// Priority 100 ranks effects below music, which uses 0.
		audio.priority = 100;

        // A non-looping effect gets a DestroyAfterSeconds timer of clip length divided by
        // effective pitch, e.g. a 2 s clip at pitch 1.0 and speed 2 gets 1 s, matching its faster
        // playback. Looping effects are left for the caller to destroy.
        if (!loop && info.Clip != null)
        {
    		var dest = audio.gameObject.AddComponent<DestroyAfterSeconds>();
			dest.destroyAfterSeconds = info.Clip.length/(pitch * speed);
			dest.useRealSeconds = true;
        }
		else if(info.Clip == null){
			Destroy (audioObject);
		}

		return audioObject;
		
	}

    public void SetCurrentMusicObject(GameObject obj)
    {
        _currentMusicObject = obj;
    }

    /// <summary>
    /// Detaches the music object from the camera transform it was parented to; does nothing when no
    /// music is tracked.
    /// </summary>
    public void CallBeforeLoadLevel()
    {
        if (_currentMusicObject == null)
        {
            return;
        }
        _currentMusicObject.transform.parent = null;
    }
    
    
    /// <summary>
    /// Every scene restarts music, even the same track. The main menu plays the theme once and then
    /// its loop, the battle editor loops the battle track, and any other scene loops the theme
    /// loop.
    /// </summary>
    public void OnLevelWasLoadedEx(string loadedLevelName)
    {
        if (loadedLevelName == "MainMenuSceneAndroid")
        {
            PlayMusic(Music.MID_MAIN_THEME, Music.MID_MAIN_THEME_LOOP);
        }
        else if(loadedLevelName == "BattleEditor")
        {
            PlayMusic(Music.MID_BATTLE);
        }
        else
        {
            PlayMusic(Music.MID_MAIN_THEME_LOOP);
        }

    }

    /// <summary>
    /// New music picks up the multiplier when created. The running music object is rescaled from
    /// its stored base volume, not from its current volume.
    /// </summary>
    public void ChangeMusicVolume(float aMusic){
        _musicMultiplier = aMusic;
        if (_currentMusicObject != null)
        {
            _currentMusicObject.GetComponent<AudioSource>().volume= initialMusicVolume * _musicMultiplier;  
        }
    }
    /// <summary>
    /// Only the ambient loop is rescaled at once; effects already playing keep their volume, and
    /// later ones use the new multiplier.
    /// </summary>
    public void ChangeSFXVolume(float aSFX){
        _sfxMultiplier = aSFX;
        if (_currentAmbient != null)
        {
            _currentAmbient.GetComponent<AudioSource>().volume = _ambientVolume * _sfxMultiplier;
        }
    }

}
