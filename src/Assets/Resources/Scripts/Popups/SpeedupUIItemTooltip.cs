/*
 * Fills a tooltip with the quantity, localized name and icon of one speed-up type. It reads the
 * same speed-up data and localization keys as the list rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpUIItemTooltip : MonoBehaviour
{
    public Image icon;
    public Text lblQuantity;
    public Text lblName; 
    public Text lblCost; 

    public void Init(int type, int quantity)
    {
        
        // Quantity is shown with an x prefix; for example, 3 becomes x3.
        lblQuantity.text = "x" + quantity;

        int time = GameDataManager.Instance.speedUps[type].time;
        int days = Mathf.FloorToInt(time / 1440);
        time = time % 1440;
        int hours = Mathf.FloorToInt(time / 60);
        time = time % 60;
        int minutes = Mathf.FloorToInt(time);
        
        string timestring = string.Empty;
        if(days > 0)
        {
            timestring += string.Format("{0}d", days);
        }
        if(hours > 0)
        {
            timestring += string.Format("{0:00}h ", hours);
        }
        if(minutes > 0)
        {
            timestring += string.Format("{0:00}m ", minutes);
        }
        
        lblName.text = LocalizationManager.Instance.GetText("tid_"+type+"_speedup_name");

        // The icon index here is type - 1, whereas a list row uses its order - 1.
        icon.sprite = SharedImagesManagerEx.Instance.GetSpeedUpSprite(type - 1);
        icon.SetNativeSize();
    }
}
