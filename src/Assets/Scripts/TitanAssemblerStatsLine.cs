/*
 * Fills one row of titan stats with a localized name and a value, with a colored signed difference
 * in front of it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanAssemblerStatsLine : MonoBehaviour
{
    public Text lblType;
    public Text lblValue;
    public TitanStatsType titanStat;

    void OnDestroy()
    {
        lblType = null;
        lblValue = null;
    }

    public void Init()
    {
        lblType.text = LocalizationManager.Instance.GetText(titanStat);
        // "---" stays in place until SetValue is called.
        lblValue.text = "---";
    }

    // we need to separate this comparison because we need to set a custom text beside those brackets
    public void SetValue(uint value, int difference)
    {
        lblValue.text = value.ToString("n0");

        string dif = string.Empty;

        if (difference > 0)
        {
            // These color tags need rich text on the Text component. For example, value 120 with
            // difference -5 gives "<color=red>(-5)</color> 120".
            dif = string.Format("<color=lime>(+{0})</color>", difference);
        }
        else if (difference < 0)
        {
            dif = string.Format("<color=red>({0})</color>", difference);
        }

        // value.ToString() has no group separators, so the "n0" text written first is replaced.
        // The two resistance stats also get a percent sign.
        string strValue = value.ToString();
        
        if (titanStat == TitanStatsType.BALISTIC_RESISTANCE || titanStat == TitanStatsType.ENERGY_RESISTANCE)
        {
            strValue += "%";
        }
        
        lblValue.text = string.Format("{0} {1}", dif, strValue);
    }

    // Here we use floats because resistance is now with decimals
    public void SetValue(float value, float difference, bool percentage)
    {
        lblValue.text = value.ToString("n2");

        string dif = string.Empty;

        // Both the difference and the value are rounded to whole numbers. For example, 12.6 with a
        // difference of 0.4 shows no tag and then "13%" for a resistance.
        difference = Mathf.Round(difference);

        if (difference > 0)
        {
            dif = string.Format("<color=lime>(+{0})</color>", difference);
        }
        else if (difference < 0)
        {
            dif = string.Format("<color=red>({0})</color>", difference);
        }

        value = Mathf.Round(value);
        string strValue = value.ToString();
        
        if (titanStat == TitanStatsType.BALISTIC_RESISTANCE || titanStat == TitanStatsType.ENERGY_RESISTANCE)
        {
            strValue += "%";
        }

        lblValue.text = string.Format("{0}  {1}", dif, strValue);
    }
}
