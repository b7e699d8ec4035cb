/*
 * Shows the remaining time and total damage bonus of the player's damage boost, and hides itself
 * when there is no boost or it has run out.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterTimer : MonoBehaviour {

    public Text lblAmount;
    public Text lblTime;

    public BoosterVideoAds data;

    void Start ()
    {
        data = (BoosterVideoAds)GameDataManager.Instance.videoAdsData["boosters"][1];
    }

    void Update ()
    {
        DamageBoost boost = PlayerManager.Instance.player.damageBoost;

        if (boost == null)
        {
            gameObject.SetActive(false);
            return;
        }

        int remainingTime = (boost.end - Utils.GetTimestamp());
        if (remainingTime < 0)
        {
            gameObject.SetActive(false);
            return;
        }

        // The bonus is the per-boost damage times the boost count; for example, dmg 0.05 with 3
        // boosts gives "+15%".
        lblAmount.text = string.Format("+{0}%", Mathf.RoundToInt(data.dmg * boost.numBoosts * 100f));
        lblTime.text = Utils.SecondsToDHMS(remainingTime);
    }
}
