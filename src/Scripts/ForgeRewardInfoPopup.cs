/*
 * Popup that explains a forge reward on a map. Open fills it for a reward type, screen position
 * and forge box, fades the background in and scales the popup from zero to one. Setup chooses a 3D
 * layout with a titan model when the box names a titan to display, or a 2D layout otherwise, and
 * picks title and description keys by reward type. ShowForgeCard reuses or creates one
 * MapForgeReward card under the chosen anchor. Any titan model is released through CachingLoader
 * on each open, close and destroy.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup to show forge reward details from championships maps (not to be confused with the pve reward popup).
/// MA-14195..
/// </summary>
public class ForgeRewardInfoPopup : MonoBehaviour {
    #region Constants
    /// <summary>
    /// Cache key under which the popup's titan is instantiated and later destroyed through
    /// CachingLoader.
    /// </summary>
    private const string TITAN_UNIQUE_KEY = "huehue";
    /// <summary>
    /// Formatted with the forge box id for the 2D subtitle.
    /// </summary>
    private const string TITLE_KEY = "tid_forge_{0}_title";
    private const string DESCRIPTION_KEY = "tid_forge_{0}_desc";
    private const string FIRST_TIME_TITLE_KEY = "tid_level_first_time";
    private const string NOT_FIRST_TIME_TITLE_KEY = "tid_level_not_first_time";
    private const string PERFECT_TITLE_KEY = "tid_level_perfect";
    /// <summary>
    /// The param description keys are chosen only in the 3D layout, where string.Format fills in
    /// the titan name.
    /// </summary>
    private const string FIRST_TIME_DESC_PARAM_KEY = "tid_level_first_time_param_desc";
    private const string NOT_FIRST_TIME_DESC_PARAM_KEY = "tid_level_not_first_time_param_desc";
    private const string FIRST_TIME_DESC_KEY = "tid_level_first_time_desc";
    private const string NOT_FIRST_TIME_DESC_KEY = "tid_level_not_first_time_desc";
    private const string PERFECT_DESC_KEY = "tid_level_perfect_desc";
    #endregion

    #region Inspector Variables
    public MapForgeReward ForgeCardPrefab;
    public Image FadeBg;
    public Transform ArrowTr;
    public GameObject PopupGO;

    [Header("3d")]
    public GameObject Grp3d;
    public GameObject TitanAnchor;
    public Transform ForgePackage3dAnchor;
    public Text Title3dTxt;
    public Text Description3dTxt;

    [Header("2d")]
    public GameObject Grp2d;
    public Transform ForgePackage2dAnchor;
    public Text Title2dTxt;
    public Text Subtitle2dTxt;
    public Text Description2dTxt;

    [Header("Animation")]
    public float AnimTime = 0.5f;
    public LeanTweenType ShowEaseType = LeanTweenType.easeOutBack;
    public LeanTweenType HideEaseType = LeanTweenType.easeInBack;
    #endregion

    #region Local Variables
    /// <summary>
    /// Hold the instantiated titan and its uri until CleanUpTitan releases them.
    /// </summary>
    private GameObject _titanGO;
    private string _titanUri;
    #endregion

    #region Unity Methods
    private void OnDestroy() {
        CleanUpTitan();
    }
    #endregion

    #region Public Methods
    public void Open(MapRewardsType rewardType, Vector3 worldPos, int forgeBox, int count) {
        // Releases any titan left from an earlier open before Setup may instantiate a new one.
        CleanUpTitan();
        Setup(rewardType, worldPos, forgeBox, count);
        gameObject.SetActive(true);
        FadeBg.CrossFadeAlpha(1f, AnimTime, true);
        PopupGO.transform.localScale = Vector3.zero;
        LeanTween.scale(PopupGO, Vector3.one, AnimTime).setEase(ShowEaseType);
    }

    /// <summary>
    /// Close this popup!
    /// </summary>
    public void Close() {
        // The scale is exactly one only after the show tween has finished, so a close during
        // either tween is ignored.
        if (PopupGO.transform.localScale != Vector3.one) {
            return;
        }
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        CleanUpTitan();
        FadeBg.CrossFadeAlpha(0f, AnimTime, true);
        PopupGO.transform.localScale = Vector3.one;
        // The object is deactivated only when the shrink finishes, so the hide animation stays
        // visible.
        LeanTween.scale(PopupGO, Vector3.zero, AnimTime).setEase(HideEaseType).setOnComplete(() => {
            gameObject.SetActive(false);
        });
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Setup this popup with the incoming parameters.
    /// </summary>
    /// <param name="rewardType">Used to determine the reward title & description.</param>
    /// <param name="forgeBox">The forge box id is used to know if we are displaying a titan package or a card package</param>
    /// <param name="count">Used to know how many random reward packages should be shown</param>
    private void Setup(MapRewardsType rewardType, Vector3 worldPos, int forgeBox, int count) {
        LocalizationManager locMan = LocalizationManager.Instance;
        ForgeBoxData forgeBoxData = GameDataManager.Instance.forgeBoxes[forgeBox];
        //MA-14195: Both group Group3d and Group2d are mutually exclusive.
        bool is3d = forgeBoxData.overridenMapTitanDisplay != -1;
        Grp3d.SetActive(is3d);
        Grp2d.SetActive(!is3d);

        //Change arrow position.
        var arrowLocalPos = ArrowTr.localPosition;
        // The arrow moves to worldPos, then its previous local y and z are restored, so only its
        // local x changes.
        ArrowTr.position = worldPos;
        ArrowTr.localPosition = new Vector3(ArrowTr.localPosition.x, arrowLocalPos.y, arrowLocalPos.z);

        //Display the proper titles & descriptions.
        string titleKey = string.Empty;
        string descriptionKey = string.Empty;
        // FOR_100_PERCENT uses the perfect keys in both layouts. FIRST_TIME and every other type
        // pick the param description in 3D and the plain one in 2D.
        switch (rewardType) {
            case MapRewardsType.FIRST_TIME:
                titleKey = FIRST_TIME_TITLE_KEY;
                descriptionKey = is3d ? FIRST_TIME_DESC_PARAM_KEY : FIRST_TIME_DESC_KEY;
                break;
            case MapRewardsType.FOR_100_PERCENT:
                titleKey = PERFECT_TITLE_KEY;
                descriptionKey = PERFECT_DESC_KEY;
                break;
            default:
                titleKey = NOT_FIRST_TIME_TITLE_KEY;
                descriptionKey = is3d ? NOT_FIRST_TIME_DESC_PARAM_KEY : NOT_FIRST_TIME_DESC_KEY;
                break;
        }

        //Is it a titan package or a card package?
        if (is3d) {
            TitanCollectionData titanData = GameDataManager.Instance.titanTypes[forgeBoxData.overridenMapTitanDisplay];
            // Fills the fields CleanUpTitan later uses. The model is then set to unlit shading
            // with glows off and moved onto the anchor's layer recursively.
            Utils.InstantiateTitan(TitanAnchor, titanData, out _titanGO, out _titanUri, TITAN_UNIQUE_KEY);
            Utils.SetUnlitShader(_titanGO.transform);
            _titanGO.GetComponent<Mech>().ToggleGlows = false;
            SetLayer(_titanGO.transform, TitanAnchor.layer);
            Title3dTxt.text = locMan.GetText(titleKey);
            Description3dTxt.text = string.Format(locMan.GetText(descriptionKey), titanData.name);
            ShowForgeCard(forgeBox, count, true, ForgePackage3dAnchor);
        } else {
            Title2dTxt.text = locMan.GetText(titleKey);
            Subtitle2dTxt.text = locMan.GetText(string.Format(TITLE_KEY, forgeBox));
            Description2dTxt.text = locMan.GetText(descriptionKey);
            ShowForgeCard(forgeBox, count, true, ForgePackage2dAnchor);
        }
    }

    /// <summary>
    /// Show/hide a forge card.
    /// </summary>
    private void ShowForgeCard(int forgeBox, int count, bool active, Transform parent) {
        Transform cardTr;
        // Only the anchor's first child is used as the card. It is created from the prefab when
        // the anchor is empty, reset to the local origin, zero rotation and unit scale, and reused
        // on later opens.
        if (parent.childCount == 0) {
            cardTr = ObjectsInstantiator.LoadObject(ForgeCardPrefab.gameObject).transform;
            cardTr.SetParent(parent, false);
            cardTr.localPosition = Vector3.zero;
            cardTr.localEulerAngles = Vector3.zero;
            cardTr.localScale = Vector3.one;
        } else {  //There should only be a child of 0.
            cardTr = parent.GetChild(0);
        }
        cardTr.GetComponent<MapForgeReward>().Init(forgeBox, count, active);
    }

    private void CleanUpTitan() {
        // Destruction is skipped when there is no titan or no CachingLoader instance; the uri is
        // cleared either way.
        if (_titanGO != null && GenericSingleton<CachingLoader>.Instance != null) {
            GenericSingleton<CachingLoader>.Instance.Destroy(_titanUri, TITAN_UNIQUE_KEY);
            _titanGO = null;
        }
        _titanUri = string.Empty;
    }

    /// <summary>
    /// Function that recursively sets the layer on all children objects.
    /// </summary>
    private void SetLayer(Transform tr, LayerMask layer) {
        // TitanAnchor.layer converts to LayerMask and back to the same int, so the layer index
        // passes through unchanged to every descendant.
        tr.gameObject.layer = layer;
        for (int i = 0, count = tr.childCount; i < count; i++) {
            SetLayer(tr.GetChild(i), layer);
        }
    }
    #endregion
}
