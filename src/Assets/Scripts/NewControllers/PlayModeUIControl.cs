/*
 * Runs the battle countdown and the loss that follows it. Once play mode is on, a first unit is
 * deployed and no tutorial is running, each frame lowers the shared GlobalVariables.TIME_TO_LOOSE
 * and redraws the timer text at most once per second. The battle is lost when that time reaches
 * zero or no titans remain on the grid. Start decides whether the clock stays frozen, and from 30
 * seconds down a red, pulsing alarm with countdown audio starts. LoseGame sets the finished flags
 * and starts the end sequence, and in tactical battles the same text shows the remaining moves.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayModeUIControl : MonoBehaviour
{
	//SINGLETON
	public static PlayModeUIControl instance;
	/// <summary>
	/// Awake reads the Text from this transform, so it must be assigned in the scene; the alarm
	/// also tweens its scale.
	/// </summary>
	public RectTransform timerTextRectTransform;

	//FLAGS
	public bool firstUnitDeployed;
	public bool timePassed;

	//UPDATE TIMER
	private float _lastTimeUpdate;
	private Text _timerText;
	private bool _timerAlarmOn;
	/// <summary>
	/// Set by LoseGame so the loss runs once; later frames return at the first check in Update.
	/// </summary>
	private bool _loose;
	private GameObject _countDownAudioObj;
	private const float DelayToUpdate = 1f;
	/// <summary>
	/// When true the remaining time is never lowered, but the text and the zero and alarm checks
	/// still run.
	/// </summary>
	private bool _setTimeToZero;

	private void OnDestroy()
	{
		_countDownAudioObj = null;
		_timerText = null;
		timerTextRectTransform = null;
		if (instance == this)
		{
			instance = null;
		}
	}

	void Awake()
	{
		// The latest component to awake becomes the instance; OnDestroy clears it only if it still
		// points here.
		instance = this;
		_timerText = timerTextRectTransform.GetComponent<Text>();
	}

	private void Start()
	{
		// The five branches together mean: levelId from 1 to 5 in normal PvE, and that id is not
		// yet a key in the player's normal available maps.
		if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent)
		{
			if (GlobalVariables.ruinLevelGenerationData.levelId == 1 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1))
			{
				this._setTimeToZero = true;
			}
			else if (GlobalVariables.ruinLevelGenerationData.levelId == 2 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(2))
			{
				this._setTimeToZero = true;
			}
			else if (GlobalVariables.ruinLevelGenerationData.levelId == 3 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(3))
			{
				this._setTimeToZero = true;
			}
			else if (GlobalVariables.ruinLevelGenerationData.levelId == 4 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4))
			{
				this._setTimeToZero = true;
			}
			else if (GlobalVariables.ruinLevelGenerationData.levelId == 5 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5))
			{
				this._setTimeToZero = true;
			}
		}
		// Any context tutorial other than ContextTutorials.COUNT also freezes the clock.
		if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
		{
			this._setTimeToZero = true;
		}
	}

	void Update()
	{		
		if (GlobalVariables.GAME_FINISHED || this._loose)
		{
			return;
		}
		if (!GlobalVariables.IN_PLAY_MODE)
		{
			return;
		}
		if (!this.firstUnitDeployed)
		{
			return;
		}
		if (TutorialManager.instance.active)
		{
			return;
		}
		// This runs before the tactical-mode return, so an empty grid ends tactical battles too,
		// after a 2-second wait.
		if (!_loose && ObjectCreationManager.ALL_TITANS_ON_GRID.Count == 0)
		{
			LoseGame(true);
		}
		if (MegaManagerBattle.instance.tacticalMode)
		{
			return;
		}
		if(!this._setTimeToZero)
		GlobalVariables.TIME_TO_LOOSE -= Time.deltaTime;
		float now = Time.time;
		// With DelayToUpdate at 1, a refresh at 3.2 s makes the next one happen on the first frame
		// after 4.2 s; the cast drops fractions, so 29.7 shows as 29.
		if (now - _lastTimeUpdate > DelayToUpdate)
		{
			_lastTimeUpdate = now;
			_timerText.text = Tools.GetParsedTimeString((int)(GlobalVariables.TIME_TO_LOOSE));
        }

		// Time is clamped to 0, and armor is assigned with the retreat multiplier before the loss
		// starts.
		if (GlobalVariables.TIME_TO_LOOSE <= 0)
		{
			GlobalVariables.TIME_TO_LOOSE = 0;
			if (!_loose)
			{
				this.timePassed = true;
				EndSequenceManager.instance.AssignArmor(MegaManagerBattle.instance.armorRetreatMultiplier);
				LoseGame();
			}
		}
		else if (GlobalVariables.TIME_TO_LOOSE <= 30 && !_timerAlarmOn)
		{
			turnAlarmOnTimer();
		}
	}

	/// <summary>
	///  Refreshes the timer text: the remaining moves in tactical battles,
	///  otherwise the remaining time.
	/// </summary>
	public void UpdateTimerText()
	{
		if (MegaManagerBattle.instance.tacticalMode)
		{
			_timerText.text = MegaManagerBattle.instance.tactiaclMoves.ToString();
		}
		else
		{
			_timerText.text = Tools.GetParsedTimeString((int)(GlobalVariables.TIME_TO_LOOSE));
		}
	}

	//Common to Moves and Time based
	public void SetTimer(float time)
	{
		if (MegaManagerBattle.instance.tacticalMode)
		{
			_timerText.text = MegaManagerBattle.instance.tactiaclMoves.ToString();
		}
		else 
		{
			GlobalVariables.TIME_TO_LOOSE = time;
			_timerText.text = Tools.GetParsedTimeString((int)(GlobalVariables.TIME_TO_LOOSE));
		}
	}

	/// <summary>
	///  Shows the remaining moves in the timer text, used in Tactical Battles
	/// </summary>
	public void SetMovesText()
	{
		_timerText.text = MegaManagerBattle.instance.tactiaclMoves.ToString();
	}

	public void LoseGame(bool wait = false)
	{
		if (MegaManagerBattle.instance.isPvP) {
			MegaManager.Instance.topBar.HidePVP ();
		}
		_loose = true;
		// The global flag also stops touch handling in TitanSelectButtonsManager.
		GlobalVariables.GAME_FINISHED = true;
		StartCoroutine(LoseGameCourutine(wait));
	}

	private IEnumerator LoseGameCourutine(bool wait = false)
	{
		// WaitForSeconds runs on scaled time, so the scale is reset first; a paused scale of 0
		// would make the wait never end.
		Time.timeScale = 1;
		if (wait)
		{
			yield return new WaitForSeconds(2);
		}
		EndSequenceManager.instance.StartEndSequence(false, false);
	}

	/// <summary>
	/// Unlike LoseGame, this sets no flags and lets the caller choose whether the end sequence
	/// skips its delay.
	/// </summary>
	public void LoseGameEndSequence(bool immediately)
	{
		EndSequenceManager.instance.StartEndSequence(false, immediately);
	}

    public void DestroyCountDownAudio()
    {
        Destroy(_countDownAudioObj);
    }

	private float volumeInitial;
    public void SilienceCountDownAudio()
    {
        if(_countDownAudioObj == null)
        {
            return;
        }
        volumeInitial = _countDownAudioObj.GetComponent<AudioSource>().volume;
        _countDownAudioObj.GetComponent<AudioSource>().volume = 0;
    }

	public void BringBackCountDownAudio()
	{
		if ( _countDownAudioObj == null )
		{
			return;
		}
		_countDownAudioObj.GetComponent<AudioSource>().volume = volumeInitial;
	}

	public void CreateCountDownAudio()
	{
		// The returned object is kept so it can be muted, restored or destroyed later.
		_countDownAudioObj = SoundManager.instance.playSound( Sounds.SID_COUNTDOWN, true );
	}
	#region "RECT - TIMERS"

	//VISUAL EFFECTS
	private void turnAlarmOnTimer()
	{
		if (_timerAlarmOn)
		{
			return;
		}
		
		_timerAlarmOn = true;
		CreateCountDownAudio ();
		_timerText.color = Color.red;
		scaleUpTimerRect();
	}

	/// <summary>
	/// This and scaleDownTimerRect each start the other on completion, pulsing between 1 and 1.3
	/// scale every 0.3 s with no end.
	/// </summary>
	private void scaleUpTimerRect()
	{
		LeanTween.scale(timerTextRectTransform, Vector3.one * 1.3f, 0.3f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(scaleDownTimerRect);
	}

	private void scaleDownTimerRect()
	{
		LeanTween.scale(timerTextRectTransform, Vector3.one, 0.3f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(scaleUpTimerRect);
	}

	#endregion
}
