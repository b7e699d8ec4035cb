/*
 * One row of the speed-up popup. It shows how many of a speed-up type the player owns, its
 * localized name and icon, and either a Use button or a buy-and-use button with a credits price.
 * Both actions first ask the popup controller's CheckIfIsBetterChoice; when that is true, a yes/no
 * warning is shown and its answer continues the action. Buying charges credits, adds one to
 * quantity and then goes through ContinueUse. ContinueUse applies the speed-up via the controller,
 * lowers the counts and asks the controller to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpUIItem : MonoBehaviour
{
    public Image icon;
    public Text lblQuantity;
    public Text lblName;
    public Button btnUse;
    public Button btnGetAndUse;
    public Text lblCost;
    
    private PopupSpeedUpItems controller;

    private int type;
    public int quantity;
    private int cost;
    private int order;

    public bool active;

    /// <summary>
    /// order picks the icon (order - 1), and type indexes the speed-up data and localization keys.
    /// active is stored to decide later whether a used-up item is recorded.
    /// </summary>
    public void Init(PopupSpeedUpItems controller, int order, int type, int quantity, bool active)
    {
        this.controller = controller;

        this.type = type;
        this.quantity = quantity;
        this.order = order;

        this.active = active;
        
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

        cost = GameDataManager.Instance.speedUps[type].c;

        icon.sprite = SharedImagesManagerEx.Instance.GetSpeedUpSprite(order-1);
        icon.SetNativeSize();

        if(quantity > 0) {
            // During the speed-up context tutorial, the type 2 Use button is renamed so the
            // tutorial can find it by name.
            if(TutorialManager.instance.activeContextTutorial == ContextTutorials.SPEEDUPS && type == 2)
            {
                btnUse.gameObject.name = "tut_button_use_speedup"; // can be used from any of the 3 lists of speedUps
            }
            btnUse.gameObject.SetActive(true);
            btnGetAndUse.gameObject.SetActive(false);
        } else {
            btnUse.gameObject.SetActive(false);
            btnGetAndUse.gameObject.SetActive(true);

            // The price label is filled only when none are owned, since only then is the buy
            // button visible.
            lblCost.text = GameDataManager.Instance.speedUps[type].c.ToString();
        }
    }

    public void UsePressed()
    {
        if (controller.CheckIfIsBetterChoice(type))
        {
            PopupManager.Instance.ShowYesNoPopup(
                LocalizationManager.Instance.GetText("tid_warning_to_big_speedup"),
                LocalizationManager.Instance.GetText("tid_warning_to_big_speedup_desc"), ContinueUse);
            
        }
        else
        {
            ContinueUse(true);
        }
    }

    void ContinueUse(bool yes)
    {
        // A No answer from the warning popup leaves every count unchanged.
        if (!yes)
        {
            return;
        }
        
        controller.UseSpeedUp(type);
        quantity -= 1;
        
        // The controller's shared count is clamped at zero, while this row's own quantity is not.
        controller.currentQuantity[type] -= 1;
        if (controller.currentQuantity[type] <= 0)
        {
            controller.currentQuantity[type] = 0;
        }
        
        // Only rows created with active false record their type, and only once their own quantity
        // runs out.
        if (!active && quantity <= 0)
        {
            controller.usedInActive.Add(type);
        }
        
        controller.Refresh(type);
    }

    public void GetAndUsePressed()
    {
        int m;
        int s;
        int cred;


        // The credit check runs before any warning, so a player without enough credits sees the
        // store instead.
        if (!PlayerManager.Instance.player.ResourcesAvailable(0, 0, cost, out m, out s, out cred))
        {
            PopupManager.Instance.ShowPopupStore(cred); 
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }

        if (controller.CheckIfIsBetterChoice(type))
        {
            PopupManager.Instance.ShowYesNoPopup(
                LocalizationManager.Instance.GetText("tid_warning_to_big_speedup"),
                LocalizationManager.Instance.GetText("tid_warning_to_big_speedup_desc"), ContinueGetAndUse);

        }
        else
        {
            ContinueGetAndUse(true);
        }

       
    }
    
    void ContinueGetAndUse(bool yes)
    {
        if (!yes)
        {
            return;
        }
        
        bool removed = PlayerManager.Instance.player.RemoveResources(0, 0, cost, "item_buy_speedup_" + type, "speedup");
        
        MegaManager.Instance.topBar.UpdateTopBar();
        // Adding one here cancels the decrement in ContinueUse, so a bought item leaves quantity
        // unchanged overall.
        quantity += 1;
        ContinueUse(true);
    }
}
