/*
 * Shows a stats panel for a defense turret, reached through the static instance. initStatsPanel
 * fills in the name, type, description and four power bars, and places the panel either on a
 * turret on screen or at a given x. LateUpdate keeps the panel on the turret and hides it on the
 * next short tap, ignoring the tap that opened it. In PvE mode the panel neither follows a turret
 * nor needs one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelDefensesStatsControl : MonoBehaviour {

    RectTransform _rectTransform;

    GameObject _statsPanel;

    Transform _currentTurret;

    Vector3 _addPosition;

    public static PanelDefensesStatsControl instance;

    /// <summary>
    /// True while the panel is open; LateUpdate does nothing otherwise.
    /// </summary>
    bool _show;

    /// <summary>
    /// Set when the panel opens, so the touch that opened it does not close it straight away.
    /// </summary>
    bool _blockNextClick;

    bool _pve;

    void OnDestroy()
    {
        _rectTransform = null;
        _statsPanel = null;
        _currentTurret = null;

        // Clears the static reference only if it still points here, so a newer instance is not
        // lost.
        if (instance == this)
        {
            instance = null;
        }
    }

    void Awake()
    {
        instance = this;

        _rectTransform = GetComponent<RectTransform>();

        _statsPanel = transform.Find("PanelDefensesStats").gameObject;
    }

    public void initStatsPanel(DefensesDescriptionClass stats, Sprite icon, GameObject turret, bool pve = false, RectTransform rectT = null)
    {
        _pve = pve;

        _statsPanel.SetActive(true);
        // rectT takes precedence: its x is used, the current y is kept and no turret is followed.
        if (rectT != null)
        {
            _rectTransform.anchoredPosition = new Vector2(rectT.anchoredPosition.x, _rectTransform.anchoredPosition.y);
        }
        else if (turret)
        {
            _currentTurret = turret.transform;
            setPostionDependingOnTurretPosition(turret);
            updatePosition();
        }

        Image i = _statsPanel.transform.Find("Icon").GetComponent<Image>();
        i.sprite = icon;
        i.SetNativeSize();

        Image iconAttack = _statsPanel.transform.Find("IconAttack").GetComponent<Image>();
        iconAttack.sprite = SharedImagesManagerEx.Instance.GetAttackType(LocalizationManager.Instance.GetText(stats.type));
        UIHelper.SetNativeSizeEx(iconAttack, EUIHelperImageSize.NativeSize, 0f, 0f, false);
        iconAttack.enabled = iconAttack.sprite != null;

        _statsPanel.transform.Find("Name").GetComponent<Text>().text = LocalizationManager.Instance.GetText(stats.name);
        _statsPanel.transform.Find("TypeEdit").GetComponent<Text>().text = LocalizationManager.Instance.GetText(stats.type);
        _statsPanel.transform.Find("Desc").GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_description_" + stats.technicalName);

        Transform grid = _statsPanel.transform.Find("Damage").Find("Grid");
        SetThePower(grid, stats.damage);

        grid = _statsPanel.transform.Find("Range").Find("Grid");
        SetThePower(grid, stats.range);

        grid = _statsPanel.transform.Find("Cadency").Find("Grid");
        SetThePower(grid, stats.cadency);

        grid = _statsPanel.transform.Find("Armor").Find("Grid");
        SetThePower(grid, stats.armor);

        // DELTA_MOVE is zeroed so that a drag from before the panel opened does not stop the next
        // tap from counting.
        CameraControl.DELTA_MOVE = 0;
        _blockNextClick = true;
        _show = true;
    }

    /// <summary>
    /// Fills bars from the left for power -1 to 3; for example, power 1 fills two of the four bars.
    /// Other values leave the bars as they were. Each grid needs four children, each with a
    /// Back/Fill path.
    /// </summary>
    private void SetThePower(Transform grid, int power)
    {
        switch (power)
        {
            case 3:
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(true);
                break;
            case 2:
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                break;
            case 1:
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                break;
            case 0:
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                break;
            case -1:
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                break;
        }
    }

    void setPostionDependingOnTurretPosition(GameObject turret)
    {
        Vector3 pos = Tools.GetScreenPositionFromWorldPosition(turret.transform.position, 0f);
        float proportion = Constants.ScreenWidth / Screen.width;
        // With proportion 1 and a screen 1000 pixels high, the limit is 650. A turret at y 700, in
        // the top 35%, gets the panel placed 249 below it; otherwise the panel goes 249 above.
        if (pos.y >= Screen.height * proportion - (Screen.height * proportion) * 0.35f)
            _statsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-249);
        else
            _statsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 249);
    }

    void findInitialPosition(Transform defense)
    {
        _addPosition = Vector3.zero;
    }

    public void hide()
    {
        _statsPanel.SetActive(false);
        _show = false;
    }

    void LateUpdate()
    {
        if (!_show)
            return;

        // A destroyed turret compares as null, which closes the panel in turret mode.
        if (_currentTurret == null && !_pve)
        {
            hide();
            return;
        }

        if (!_pve)
        {
            updatePosition();
        }

        // The hide check runs before the unblock below, so the touch that clears the block cannot
        // also close the panel. A touch counts as a tap only if the camera moved 22 or less.
        if (!_blockNextClick)
        {
            if (Input.touchCount == 1 &&
            Input.GetTouch(0).phase == TouchPhase.Ended &&
            Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
            {
                hide();
            }
        }

        if (Input.touchCount == 1 &&
            Input.GetTouch(0).phase == TouchPhase.Ended &&
            Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
        {
            _blockNextClick = false;
        }
    }

    public void updatePosition()
    {
        // Needs _currentTurret to be set; puts the panel at the turret's screen position.
        _rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(_currentTurret.position, 0f) + _addPosition;
    }

}
