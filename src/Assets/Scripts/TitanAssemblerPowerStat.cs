/*
 * Shows one power or level value, and colors and flips an arrow to show whether the value rose,
 * fell or stayed the same.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanAssemblerPowerStat : MonoBehaviour
{
    public Text lblValue;
    public Text lblValueDiff;
    public Text lblDifference;
    public Image arrow;
    public TitanStatsType titanStat;
    public GameObject noDiffStat;
    public GameObject diffStat;

    public void Init()
    {
        lblValue.text = "---";
    }

    // we need to separate this comparison because we need to set a custom text beside those brackets
    public void SetValue(uint value, int difference)
    {
        lblValue.text = value.ToString("n0");
        lblValueDiff.text = value.ToString("n0");

        // noDiffStat is shown when the difference is zero and diffStat when it is not; the same
        // value is written into both labels.
        noDiffStat.SetActive(difference == 0.0f);
        diffStat.SetActive(difference != 0.0f);

        if (difference != 0)
        {
            string dif = difference.ToString("n0");
            if (difference > 0)
            {
                dif = "+" + dif;
            }
            
            lblDifference.text += "(" + dif + ")";
        }

        // The label ends up holding the plain difference, for example "5" in green or "-5" in red.
        if (difference > 0)
        {
            lblDifference.color = Color.green;
            lblDifference.text = difference.ToString("n0");

            // The scale is reset to one because a negative difference earlier flips the arrow
            // through a y scale of -1.
            arrow.transform.localScale = Vector3.one; 
            arrow.GetComponent<Image>().enabled = true;
            arrow.color = Color.green;
        }
        else if (difference == 0)
        {
            lblDifference.color = Color.white;
            lblDifference.text = string.Empty;

            arrow.GetComponent<Image>().enabled = false;
            arrow.color = Color.red;
        }
        else if (difference < 0)
        {
            lblDifference.color = Color.red;
            lblDifference.text = difference.ToString("n0");

            arrow.transform.localScale = new Vector3(1, -1, 1);
            arrow.GetComponent<Image>().enabled = true;
            arrow.color = Color.red;
        }
    }
}
