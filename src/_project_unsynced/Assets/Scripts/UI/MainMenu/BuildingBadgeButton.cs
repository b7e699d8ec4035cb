/*
 * Adds a numeric badge to a building button. Subclasses set BadgeNumber through the protected
 * setter, which keeps the badge object and text in step.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BuildingBadgeButton : BuildingButton
{
    public GameObject BadgeGO;
    public Text BadgeTxt;
    private int _badgeNumber;

    public int BadgeNumber
    {
        get
        {
            return _badgeNumber;
        }

        protected set
        {
            _badgeNumber = value;
            // The badge hides for zero or negative values, but the text is still updated, so it is
            // already correct when the badge reappears.
            BadgeGO.SetActive(_badgeNumber > 0);
            BadgeTxt.text = _badgeNumber.ToString();
        }
    }
}
