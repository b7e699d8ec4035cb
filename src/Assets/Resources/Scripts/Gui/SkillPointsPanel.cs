/*
 * Shows the academy's regenerated skill points, a countdown to the next point, and a credits
 * button that refills them. Awake caches the academy and the skill point config, sets the button
 * price and runs Update once. Each frame Update derives the count from the academy's start
 * timestamp into nPoints, which SkillPointsAvailable reads. RefillSkillPoints reports through its
 * return value whether the purchase happened.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillPointsPanel : MonoBehaviour
{
    public Text lblSkillPoints;
    public Text lblTimer;
    public Text lblMaxPoints;
    public PayCreditsButton buyButton;
    private AcademyBuilding academy;
    private SkillPointsData skillPointsData;
    private int nPoints;

    /// <summary>
    /// This runs once per component lifetime, so the academy reference and the price stay fixed
    /// after creation.
    /// </summary>
    void Awake()
    {

        academy = (AcademyBuilding)PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.ACADEMY);
        skillPointsData = GameDataManager.Instance.skillPointsData;

        buyButton.SetValues(skillPointsData.point2c);

        Update();
    }
	
	// Update is called once per frame
	void Update ()
    {
	    int now = Utils.GetTimestamp();

        // A start timestamp of zero means full: the count is maxPoints and no timer is shown.
        if (academy.startTs == 0)
        {
            lblSkillPoints.text = skillPointsData.maxPoints.ToString();
            buyButton.GetComponent<Button>().interactable = false;
            lblMaxPoints.gameObject.SetActive(true);
            lblTimer.gameObject.SetActive(false);
            nPoints = skillPointsData.maxPoints;
        }
        else
        {
            // One point is earned per time2point seconds. For example, startTs 500, time2point 300
            // and now 1400 give floor(900 / 300) = 3 points.
            nPoints = Mathf.FloorToInt((now - academy.startTs) / (float)skillPointsData.time2point);

            nPoints = Mathf.Min(nPoints, skillPointsData.maxPoints);

            lblSkillPoints.text = nPoints.ToString();

            if (nPoints == skillPointsData.maxPoints)
            {
                buyButton.GetComponent<Button>().interactable = false;
                lblMaxPoints.gameObject.SetActive(true);
                lblTimer.gameObject.SetActive(false);
            }
            else
            {
                // This is when the next point arrives. With the example above it is 500 + 4 * 300
                // = 1700, so the timer shows 300 seconds.
                int max = academy.startTs + ((nPoints + 1) * skillPointsData.time2point);

                lblTimer.text = Utils.SecondsToDHMS(max - now);

                // Buying is enabled only once every point has been spent.
                buyButton.GetComponent<Button>().interactable = nPoints == 0;
                lblMaxPoints.gameObject.SetActive(false);
                lblTimer.gameObject.SetActive(true);
            }
        }
	}

    public bool RefillSkillPoints()
    {
        int cost = GameDataManager.Instance.skillPointsData.point2c;
        int m;
        int s;
        int c = 0;
        

        // Without enough credits the store opens and false is returned, with no refill and no
        // charge.
        if (PlayerManager.Instance.player.ResourcesAvailable(0, 0, cost, out m, out s, out c) == false)
        {
            PopupManager.Instance.ShowPopupStore(c);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return false;
        }

        academy.RefillSkillPoints();

        Utils.CreateResourcesParticles(0, 0, cost, buyButton.gameObject);

        bool removed = PlayerManager.Instance.player.RemoveResources(0, 0, cost, "points_skill", "skills");
        PlayerManager.Instance.player.SaveData();
        MegaManager.Instance.UpdateTopBar();

        // Send message to server
        CommandManager.Instance.SendSkillPointsBuyCommand();
        
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        
        
        // Recomputes right away so the labels and nPoints reflect the refill without waiting for
        // the next frame.
        Update();   
        return true;
    }

    public bool SkillPointsAvailable()
    {
        return nPoints > 0;
    }

}
