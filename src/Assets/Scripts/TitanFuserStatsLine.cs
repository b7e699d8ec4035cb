/*
 * Fills one fuser row with a stat's current value and, when asked, the value it would have after
 * fusing, in green if it goes up.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanFuserStatsLine : MonoBehaviour
{
    public Text lblType;
    public Text lblValue;
    public Text lblValueMod;
    public TitanStatsType titanStat;

    void OnDestroy()
    {
        lblType = null;
        lblValue = null;
        lblValueMod = null;
    }

    public void Init()
    {
        lblType.text = LocalizationManager.Instance.GetText(titanStat);
    }

    public void SetValue(uint value, uint newValue, bool showNewValue)
    {
        lblValue.text = value.ToString("n0");
        // The new value is hidden as an empty string when showNewValue is false. It turns green
        // only when it is strictly higher than the current value.
        lblValueMod.text = showNewValue ? newValue.ToString("n0") : string.Empty;
        lblValueMod.color = newValue > value ? Color.green : Color.white;
    }

    // Here we use floats because resistance is now with decimals
    public void SetValue(float value, float newValue, bool showNewValue, bool percentage)
    {
        // Both values keep two decimals; with percentage set, for example, 12.50 and 13.75 become
        // "12.50%" and "13.75%".
        string strValue = value.ToString("n2");
        string strNewValue = showNewValue ? newValue.ToString("n2") : string.Empty;

        if (percentage)
        {
            strValue += "%";
            // The percent sign is only added to the new value when that value is shown, so a
            // hidden value stays empty.
            strNewValue += showNewValue ? "%" : string.Empty;
        }

        lblValue.text = strValue;
        lblValueMod.text = strNewValue;
        lblValueMod.color = newValue > value ? Color.green : Color.white;
    }
}
