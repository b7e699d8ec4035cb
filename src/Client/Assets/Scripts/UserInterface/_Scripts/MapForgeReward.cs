/*
 * Presents a forge box reward on the map either as a 3D titan model or as a 2D image with a title
 * and count. ShowMapReward stores the reward type, box and count for OnTouch. It takes the 3D path
 * when the box's overridenMapTitanDisplay names a known titan type, and otherwise calls Init. The
 * instantiated titan is tracked in _titanGO and _titanUri so that CleanUpTitan can release it
 * through CachingLoader before a new one is shown and on destroy. The active flag chooses unlit or
 * grayscale shading for the titan and the normal or disabled material for the images.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Map reward: Shows up the map as reward for completing a mission
/// </summary>
public class MapForgeReward : MonoBehaviour
{
    // Const
    private const string TITAN_UNIQUE_KEY = "jarl";

    // Public Properties
    public ForgeBoxData forgeBox;                   // Reward's Data

    // Public - Unity
    public Text lblTitle;
    public Text lblFree;
    public Image image;
    public Image forgeBottomImg;
    public GameObject titanParentGO;
    public GameObject reward2dGO;
    public Transform arrowAnchorTr;

    // Private Properties
    GameObject _titanGO;
    string _titanUri;
    MapRewardsType _rewardType;
    int _forgeBox;
    int _count;

    protected void OnDestroy()
    {
        forgeBox = null;
        lblTitle = null;
        lblFree = null;

        CleanUpTitan();
        CleanUpUtils.CleanUp(ref image);
        CleanUpUtils.CleanUp(ref forgeBottomImg);
    }

    /// <summary>
    /// Shows the map reward.
    /// </summary>
    /// <param name="rewardType">Reward type.</param>
    /// <param name="forgeBox">Forge box.</param>
    /// <param name="count">Count.</param>
    /// <param name="active">If set to <c>true</c> active.</param>
    public void ShowMapReward(
        MapRewardsType rewardType, 
        int forgeBox,
        int count, 
        bool active)
    {
        _rewardType = rewardType;
        _forgeBox = forgeBox;
        _count = count;

        var forgeBoxData = GameDataManager.Instance.forgeBoxes[forgeBox];
        var titanTypes = GameDataManager.Instance.titanTypes;
        // The titan path is taken only when the override key exists in titanTypes. The bottom
        // forge image and the 2D reward are always toggled opposite to each other.
        var hasTitan = titanTypes.ContainsKey(forgeBoxData.overridenMapTitanDisplay);

        forgeBottomImg.gameObject.SetActive(hasTitan);
        reward2dGO.SetActive(!hasTitan);

        // Releases any titan from an earlier call before a new one is instantiated.
        CleanUpTitan();
        if (hasTitan)
        {
            TitanCollectionData titanCollectionData = titanTypes[forgeBoxData.overridenMapTitanDisplay];

            Utils.InstantiateTitan(titanParentGO, titanCollectionData,
                out _titanGO, out _titanUri, TITAN_UNIQUE_KEY, null, false, false);
            if (active)
            {
                Utils.SetUnlitShader(_titanGO.transform);
            }
            else
            {
                Utils.SetGrayScaleShader(_titanGO.transform);
            }
            _titanGO.GetComponent<Mech>().ToggleGlows = false;
            // Moves the model and all of its descendants onto titanParentGO's layer.
            SetLayer(_titanGO.transform, titanParentGO.layer);

            // A null material restores the default UI material, while inactive rewards get the
            // disabled look.
            forgeBottomImg.material = active ? null : SharedImagesManagerEx.Instance.disabledUI;
        }
        else
        {
            // Otherwise shows up the reward as an image
            Init(_forgeBox, _count, active);
        }
    }

    /// <summary>
    /// Handles the user touch
    /// </summary>
    public void OnTouch()
    {
        // Plays sound
        SoundManager.instance.playSound(Sounds.SID_REPAIR, false);
        // Shows up rewards' popup
        SingleMapController.instance.OpenForgeRewardInfoPopup(_rewardType, arrowAnchorTr.position, _forgeBox, _count);
    }

    /// <summary>
    /// Recurses depth-first, so every descendant gets the layer, not only the root.
    /// </summary>
    private void SetLayer(Transform tr, LayerMask layer)
    {
        tr.gameObject.layer = layer;
        for (int i = 0, iMax = tr.childCount; i < iMax; ++i)
        {
            SetLayer(tr.GetChild(i), layer);
        }
    }

    private void CleanUpTitan()
    {
        // Destroys through CachingLoader only when both a titan and the loader exist. The uri is
        // cleared in every case.
        if (_titanGO != null && GenericSingleton<CachingLoader>.Instance != null)
        {
            GenericSingleton<CachingLoader>.Instance.Destroy(_titanUri, false, false);
            _titanGO = null;
        }
        _titanUri = string.Empty;
    }
    public void Init(int forgeBox, int count, bool active = true)
    {
        // Subtracts one from the box's image value to get the sprite index; for example, image 3
        // selects index 2.
        image.sprite = SharedImagesManagerEx.Instance.GetMiniForgeImage(GameDataManager.Instance.forgeBoxes[forgeBox].image - 1);

        image.material = active ? null : SharedImagesManagerEx.Instance.disabledUI;

        lblTitle.text = LocalizationManager.Instance.GetText(string.Format("tid_forge_{0}_title", forgeBox));
        // The count is shown with a leading x; for example, 5 becomes "x5".
        lblFree.text = "x" + count.ToString();
    }
}
