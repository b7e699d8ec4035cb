/*
 * Shows a stats panel for a selected titan and its pilot, moves it with the titan on screen and
 * closes it on a later tap. initStatsPanel turns the child panel on, fills in stars, power, pilot
 * photo, level text and XP progress, stores the titan transform and sets _show; LateUpdate then
 * repositions the panel every frame and watches touches while it is shown. The tap that opened the
 * panel is swallowed through _blockNextClick, so closing needs a second short tap. The static
 * instance points at the most recently awakened component.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTitansStatsControl : MonoBehaviour
{
  public Text StarsTxt;
  public Text powerText;
  public Slider xpSlider;
  public Text levelText;
  public Image pilotIcon;
  private RectTransform _rectTransform;
  private GameObject _statsPanel;
  private Transform _currentTitan;
  private Vector3 _addPosition;
  /// <summary>
  /// Gates LateUpdate: set by initStatsPanel, cleared by hide.
  /// </summary>
  private bool _show;
  /// <summary>
  /// Set on every initStatsPanel; the first short single tap after that only clears it, and the
  /// next one hides the panel.
  /// </summary>
  private bool _blockNextClick;
  public static PanelTitansStatsControl instance;

  private void OnDestroy()
  {
    _rectTransform = (RectTransform) null;
    _statsPanel = (GameObject) null;
    _currentTitan = (Transform) null;
    this.StarsTxt = (Text) null;
    this.powerText = (Text) null;
    this.xpSlider = (Slider) null;
    this.levelText = (Text) null;
    CleanUpUtils.CleanUp<Image>(ref this.pilotIcon);
    // Clears the shared instance only if it still points here, so a newer panel that already took
    // the slot is kept.
    if (!((Object) PanelTitansStatsControl.instance == (Object) this))
      return;
    PanelTitansStatsControl.instance = (PanelTitansStatsControl) null;
  }

  private void Awake()
  {
    PanelTitansStatsControl.instance = this;
    this._rectTransform = this.GetComponent<RectTransform>();
    // The visible panel is a child, so hide switches off only the child and this component keeps
    // running LateUpdate.
    this._statsPanel = this.transform.Find("PanelTitansStats").gameObject;
  }

  public void initStatsPanel(Titan titan, PlayerPilot pilot, GameObject tObj)
  {
    this._statsPanel.SetActive(true);
    // With no titan object the previous _currentTitan is kept and the position is not refreshed
    // here.
    if ((bool) ((Object) tObj))
    {
      this._currentTitan = tObj.transform;
      this.updatePosition();
    }
    // Resets the shared drag amount so the 22-unit drag test in LateUpdate starts from zero for
    // this panel.
    CameraControl.DELTA_MOVE = 0.0f;
    this.StarsTxt.text = titan.titanData.Stars.ToString();
    this.powerText.text = titan.power.ToString();
    this.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot.name);
    int level = pilot.level;
    int xp = pilot.xp;
    int num;
    this.xpSlider.value = 0.0f;
    // Progress is measured within the current level. Level 1 or lower: xp / getXP(level). Higher
    // levels: (xp - getXP(level-1)) / (getXP(level) - getXP(level-1)); for example getXP(2)=100,
    // getXP(3)=250 and xp=160 at level 3 give (160-100)/150 = 0.4.
    if (level <= 1)
    {
      num = 0;
      this.xpSlider.value = (float) xp / (float) GameDataManager.Instance.pilots[pilot.name].getXP(level);
    }
    else
    {
      num = GameDataManager.Instance.pilots[pilot.name].getXP(level - 1);
      this.xpSlider.value = ((float) xp - (float) num) / ((float) GameDataManager.Instance.pilots[pilot.name].getXP(level) - (float) num);
    }
    this.levelText.text = LocalizationManager.Instance.GetText("tid_level") + " " + level.ToString();
    this._blockNextClick = true;
    this._show = true;
  }

  /// <summary>
  /// Puts the panel below the turret (y -287) when its screen y lies in the top 35% of the scaled
  /// screen height, otherwise above it (y +287). With Screen.height 1000 and a scale of 1 the
  /// threshold is 650.
  /// </summary>
  private void setPostionDependingOnTitanPosition(GameObject turret)
  {
    Vector3 screenPositionFromWorldPosition = Tools.GetScreenPositionFromWorldPosition(turret.transform.position, 0.0f);
    float num = Constants.ScreenWidth / (float) Screen.width;
    if ((double) screenPositionFromWorldPosition.y >= (double) ((float) Screen.height * num) - (double) ((float) Screen.height * num * 0.35f))
      this._statsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -287f);
    else
      this._statsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 287f);
  }

  public void hide()
  {
    this._statsPanel.SetActive(false);
    this._show = false;
  }

  private void LateUpdate()
  {
    if (!this._show)
      return;
    this.updatePosition();
    // Only an exactly-one-finger touch that ends after a drag of at most 22 counts as a tap; while
    // unblocked such a tap hides the panel.
    if (!this._blockNextClick && Input.touchCount == 1)
    {
      if (Input.GetTouch(0).phase == TouchPhase.Ended && (double) Mathf.Abs(CameraControl.DELTA_MOVE) <= 22.0)
        this.hide();
    }
    else
    {
      // Reached while blocked, or while unblocked with no single touch; a short single tap here
      // clears the block, so the following one closes the panel.
      if (Input.touchCount != 1 || Input.GetTouch(0).phase != TouchPhase.Ended || (double) Mathf.Abs(CameraControl.DELTA_MOVE) > 22.0)
        return;
      this._blockNextClick = false;
    }
  }

  /// <summary>
  /// Places this panel's root at the titan's screen position plus _addPosition; nothing happens
  /// when no titan is stored or it has been destroyed.
  /// </summary>
  public void updatePosition()
  {
    if (!(bool) ((Object) this._currentTitan))
      return;
    this._rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(this._currentTitan.position, 0.0f) + this._addPosition;
  }
}
