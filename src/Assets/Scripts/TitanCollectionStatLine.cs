/*
 * Fills one row comparing a stat between two titans, with the stat's icon beside it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanCollectionStatLine : MonoBehaviour {
    public Text lblType;
    public Text lblValue;
    public Image arrow;
    public TitanStatsType titanStat;

    public void Init() {
        lblType.text = LocalizationManager.Instance.GetText(titanStat);
        lblValue.text = "---";
    }

    public void SetValue(uint value1, uint value2) {
        lblValue.text = value1.ToString("n0");

        // When the two values differ, the single value is replaced by " (v1 / v2)", for example "
        // (1,200 / 900)".
        if (value1 != value2) {
            lblValue.text = " (" + value1.ToString("n0") + " / " + value2.ToString("n0") + ")";
        }

        Sprite s = SharedImagesManagerEx.Instance.GetStatIcon(titanStat);

        if (s != null) {
            arrow.sprite = s;
            arrow.transform.localScale = new Vector3(1, 1, 1);
        } else {
            // A zero scale hides the icon when no sprite exists for this stat.
            arrow.transform.localScale = new Vector3(0, 0, 0);
        }
    }

    public void SetValue(float value1, float value2, bool percentage) {
        lblValue.text = value1.ToString("n2");

        // Unequal values are shown without decimals and get a percent sign when percentage is
        // true; for example, 12.4 and 10 give " (12% / 10%)". Equal values keep two decimals.
        if (value1 != value2 && percentage) {
            lblValue.text = " (" + value1.ToString("n0") + "% / " + value2.ToString("n0") + "%)";
        } else if (value1 != value2 && !percentage) {
            lblValue.text = " (" + value1.ToString("n0") + " / " + value2.ToString("n0") + ")";
        }

        Sprite s = SharedImagesManagerEx.Instance.GetStatIcon(titanStat);

        if (s != null) {
            arrow.sprite = s;
            arrow.transform.localScale = new Vector3(1, 1, 1);
        } else {
            arrow.transform.localScale = new Vector3(0, 0, 0);
        }
    }
}
