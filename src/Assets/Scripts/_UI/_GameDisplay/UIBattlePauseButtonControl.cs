/*
 * Pause/play button for a battle. Pausing stops Time.timeScale, swaps to the play icons, hides the
 * glow and label, shows the pause frame and silences the countdown and music. Resuming clears
 * pending skill setups, runs the queued task actions and restores time, icons, glow and audio.
 * OnClick adds tactical-mode move limits, sounds and a bounce tween, while startStopPause sets the
 * state directly. The button also acts as a closable popup, so a close request toggles pause like
 * a press.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBattlePauseButtonControl : BaseClosablePopup
{
  /// <summary>
  /// Incremented on every pause, whether it comes from OnClick or startStopPause.
  /// </summary>
  public static uint PAUSE_ID;
  public Sprite pauseIdleIcon;
  public Sprite pauseIdleOnPress;
  public Sprite playIdleIcon;
  public Sprite playIdleOnPress;
  public GameObject text;
  public GameObject PauseGlowFx;
  private bool _showGlow;
  private Button _myButton;
  private Image _myImage;
  private Vector3 _initialScale;
  public static UIBattlePauseButtonControl instance;

  private void OnDestroy()
  {
    this.pauseIdleIcon = (Sprite) null;
    this.pauseIdleOnPress = (Sprite) null;
    this.playIdleIcon = (Sprite) null;
    this.playIdleOnPress = (Sprite) null;
    this.text = (GameObject) null;
    this.PauseGlowFx = (GameObject) null;
    CleanUpUtils.CleanUp<Button>(ref this._myButton);
    CleanUpUtils.CleanUp<Image>(ref this._myImage);
    if (!((UnityEngine.Object) UIBattlePauseButtonControl.instance == (UnityEngine.Object) this))
      return;
    UIBattlePauseButtonControl.instance = (UIBattlePauseButtonControl) null;
  }

  private void Awake()
  {
    UIBattlePauseButtonControl.instance = this;
    this._myButton = this.GetComponent<Button>();
    this._myImage = this.GetComponent<Image>();
    this._initialScale = this.transform.localScale;
    int asInt = GameDataManager.Instance.tutorialConsts["pve_map_glow"].AsInt;
    // && binds tighter than ||: the glow shows when the current ruin level is the "pve_map_glow"
    // level, or when that level is among the player's unlocked normal PvE maps.
    this._showGlow = GlobalVariables.ruinLevelGenerationData != null && GlobalVariables.ruinLevelGenerationData.levelId == asInt || PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(asInt);
    this.PauseGlowFx.SetActive(this._showGlow);
  }

  /// <summary>
  /// Sets the pause state directly, without OnClick's tactical checks, sound or tween.
  /// </summary>
  public void startStopPause(bool isOn = false)
  {
    GlobalVariables.PAUSE = isOn;
    if (GlobalVariables.PAUSE)
      this.onPause();
    else
      this.onPlay();
  }

  private void onPause()
  {
    ++UIBattlePauseButtonControl.PAUSE_ID;
    this.text.SetActive(false);
    Time.timeScale = 0.0f;
    this._myImage.sprite = this.playIdleIcon;
    this.PauseGlowFx.SetActive(false);
    this._myButton.spriteState = new SpriteState()
    {
      pressedSprite = this.playIdleOnPress
    };
    UIManager.instance.panelPauseFrame.SetActive(true);
    PlayModeUIControl.instance.SilienceCountDownAudio();
    SoundManager.instance.PauseMusic();
  }

  private void onPlay()
  {
    SkillsManager.instance.ClearAllSkillsInits(false);
    // Task markers are cleared only in battle modes 2, 4 and 5.
    if (GlobalVariables.CURRENT_BATTLE_MODE == 2 || GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5)
      TaskManager.instance.cleanMarkers();
    this.text.SetActive(true);
    // If running the queued actions throws, the error is logged and the actions of every titan
    // still on the grid are dropped, so the battle resumes without them.
    try
    {
      TaskManager.instance.executeActions();
    }
    catch (Exception ex)
    {
      Debug.LogError((object) ex.Message);
      foreach (BattleObject battleObject in ObjectCreationManager.ALL_TITANS_ON_GRID)
      {
        if (battleObject != null && (UnityEngine.Object) battleObject.obj != (UnityEngine.Object) null)
          TaskManager.instance.removeActionsForThisTitan(battleObject.obj, (int[]) null);
      }
    }
    Time.timeScale = 1f;
    this._myImage.sprite = this.pauseIdleIcon;
    this.PauseGlowFx.SetActive(this._showGlow);
    this._myButton.spriteState = new SpriteState()
    {
      pressedSprite = this.pauseIdleOnPress
    };
    TitanSelectButtonsManager.instance.DestroyPhaotoms();
    UIManager.instance.hideShowPausePopup(false);
    UIManager.instance.panelPauseFrame.SetActive(false);
    PlayModeUIControl.instance.BringBackCountDownAudio();
    SoundManager.instance.PlayAgainMusic();
  }

  public void OnClick()
  {
    if (!GlobalVariables.IN_PLAY_MODE || GlobalVariables.GAME_FINISHED || InfoBattlePanelManager.INFO_POPUP_ON)
      return;
    // In tactical mode pausing needs at least one move left, and each unpause spends one: with 1
    // move you can pause, unpausing drops it to 0, and the next pause is refused.
    if (MegaManagerBattle.instance.tacticalMode)
    {
      if (GlobalVariables.PAUSE && MegaManagerBattle.instance.tactiaclMoves > 0U)
      {
        --MegaManagerBattle.instance.tactiaclMoves;
        PlayModeUIControl.instance.SetMovesText();
      }
      else
      {
        if (GlobalVariables.PAUSE || !GlobalVariables.PAUSE && MegaManagerBattle.instance.tactiaclMoves == 0U)
          return;
      }
    }
    // Flips the global pause flag; IGNORE_NEXT_TAP_ON_GRID is set on every accepted press.
    GlobalVariables.PAUSE = !GlobalVariables.PAUSE;
    GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
    if (GlobalVariables.PAUSE)
    {
      GlobalVariables.TACTICAL_PAUSE_USED = true;
      SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
      this.onPause();
    }
    else
    {
      SoundManager.instance.PlayClick(ButtonClicks.BACK);
      this.onPlay();
    }
    // Stops any running tween and restores the original scale before the bounce, so repeated
    // presses don't shrink or grow the button.
    iTween.Stop(this.gameObject);
    this.transform.localScale = this._initialScale;
    if (!((UnityEngine.Object) this.gameObject.GetComponent<iTween>() == (UnityEngine.Object) null))
      return;
    // Scales back from 130% with an elastic ease over 0.5 s, ignoring time scale so it still
    // animates while paused.
    iTween.ScaleFrom(this.gameObject, iTween.Hash((object) "scale", (object) (this.transform.localScale * 1.3f), (object) "time", (object) 0.5f, (object) "easetype", (object) iTween.EaseType.easeOutElastic, (object) "ignoretimescale", (object) true));
  }

  /// <summary>
  /// Treats a close request as a press of the button and reports it handled.
  /// </summary>
  public override bool ClosePressedHandler()
  {
    this.OnClick();
    return true;
  }
}
