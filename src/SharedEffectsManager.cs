/*
 * Holds scene references to shared visual effect objects and returns the one that matches a rarity
 * or a star count. Awake publishes the single Instance, and OnDestroy clears it only if it still
 * points here.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharedEffectsManager : MonoBehaviour
{
    public static SharedEffectsManager Instance { get { return _instance; } }

    public GameObject spriteGlow;
    public GameObject revealCardCommon;
    public GameObject revealCardUncommon;
    public GameObject revealCardRare;
    public GameObject revealCardEpic;
    public GameObject revealCardLegendary;
    public GameObject[] TitanPartRevealedFxArray;
    public GameObject titanAssembledFx;
    public GameObject justUnlockedSkillFx;
    public GameObject skillLevelUpFx;
    public GameObject uraniumTrailFx;
    public GameObject titaniumTrailFx;
    public GameObject creditsTrailFx;
    public GameObject xpTrailFx;
    public GameObject uraniumShineFx;
    public GameObject titaniumShineFx;
    public GameObject creditsShineFx;

    static SharedEffectsManager _instance = null;

    void OnDestroy() {
        revealCardRare = null;
        revealCardEpic = null;
        revealCardLegendary = null;

        if (_instance == this)
            _instance = null;

        CleanUpUtils.CleanUp(ref TitanPartRevealedFxArray);
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// GetComponentsInChildren includes obj's own Image and, by default, skips inactive children,
    /// so only active images take the colour c.
    /// </summary>
    public void TintGlow(ref GameObject obj, Color c)
    {
        Image[] images = obj.GetComponentsInChildren<Image>();
        foreach (Image i in images)
            i.color = c;
    }

    /// <summary>
    /// Only the five listed rarities map to a reveal object; any other value returns null, so
    /// callers must handle a missing result.
    /// </summary>
    public GameObject GetReveal(TitanSubCategory rarity)
    {
        switch (rarity)
        {
            case TitanSubCategory.RARE:
                {
                    return revealCardRare;
                }
            case TitanSubCategory.EPIC:
                {
                    return revealCardEpic;
                }
            case TitanSubCategory.LEGENDARY:
                {
                    return revealCardLegendary;
                }
            case TitanSubCategory.COMMON:
                {
                    return revealCardCommon;
                }
            case TitanSubCategory.UNCOMMON:
                {
                    return revealCardUncommon;
                }
            default: return null;
        }
    }

    /// <summary>
    /// Star counts are 1-based against the array: with five entries, 3 stars returns element 2,
    /// while 0, negatives or 6 return null.
    /// </summary>
    public GameObject GetStarsFx(int stars)
    {
        if (stars > 0 && stars <= TitanPartRevealedFxArray.Length)
            return TitanPartRevealedFxArray[stars - 1];
        return null;
    }
}
