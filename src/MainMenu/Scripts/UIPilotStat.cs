/*
 * Shows one pilot stat as a localized label plus a row of slot images. Child i is shown when i is
 * below the stat value, so 3 over 5 slots lights the first three. The tooltip is hidden on each
 * Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotStat : MonoBehaviour {
    public Transform fullSlots;
    public PilotStat statType;
    public Text desc;
    public GameObject tooltip;
    public Text fullDesc;

    public void Init(string pilot)
    {
        desc.text = LocalizationManager.Instance.GetText("tid_pilot_stat_" + statType.ToString().ToLower());
        int statValue = GameDataManager.Instance.pilots[pilot].GetStat(statType);
        int i = 0;
        for (i = 0; i < fullSlots.childCount; i++)
        {
            fullSlots.GetChild(i).gameObject.SetActive(i < statValue);
        }
		tooltip.gameObject.SetActive (false);
		fullDesc.text = LocalizationManager.Instance.GetText("tid_pilot_stat_" + statType.ToString().ToLower() + "_desc");
    }
}
