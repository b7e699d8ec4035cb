/*
 * Shows how many scout points the defense building has regenerated, a countdown to the next point,
 * and a credits button that refills them. Start caches the defense building and the scout point
 * config, sets the button price and runs Update once so the labels are right before the first
 * frame. OnEnable reruns Start, so a reopened panel fetches the building again. Each frame Update
 * derives the count from the building's start timestamp and stores it in nPoints, which
 * ScoutsAvailable reads. BuyPressed checks credits, refills the building, charges the player,
 * saves and then notifies the server.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoutsPanel : MonoBehaviour
{
    public Text lblScouts;
    public Text lblTimer;
    public Text lblMaxPoints;
    public PayCreditsButton buyButton;

    private DefenseBuilding defenseBuilding;
    private ScoutsPointData scoutsPointData;
    private int nPoints;
    private void OnDestroy()
    {
        lblScouts = null;
        lblTimer = null;
        lblMaxPoints = null;
        buyButton = null;
        defenseBuilding = null;
        scoutsPointData = null;
    }
    void OnEnable()
    {
        Start();
    }


    void Start()
    {
        defenseBuilding = (DefenseBuilding)PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE);
        scoutsPointData = GameDataManager.Instance.scoutsPointData;

        buyButton.SetValues(scoutsPointData.point2c);

        Update();
    }

    void Update()
    {
        int now = Utils.GetTimestamp();

        // A start timestamp of zero is treated as full: the count is maxPoints, the max label
        // shows and the timer is hidden.
        if (defenseBuilding.startTs == 0)
        {
            lblScouts.text = scoutsPointData.maxPoints.ToString();
            buyButton.GetComponent<Button>().interactable = false;
            lblMaxPoints.gameObject.SetActive(true);
            lblTimer.gameObject.SetActive(false);
            nPoints = scoutsPointData.maxPoints;
        }
        else
        {
            // One point is earned per time2point seconds since startTs. For example, startTs 1000,
            // time2point 600 and now 2300 give floor(1300 / 600) = 2 points.
            nPoints = Mathf.FloorToInt((now - defenseBuilding.startTs) / (float)scoutsPointData.time2point);

            nPoints = Mathf.Min(nPoints, scoutsPointData.maxPoints);

            lblScouts.text = nPoints.ToString();

            if (nPoints == scoutsPointData.maxPoints)
            {
                buyButton.GetComponent<Button>().interactable = false;
                lblMaxPoints.gameObject.SetActive(true);
                lblTimer.gameObject.SetActive(false);
            }
            else
            {
                // This is the timestamp at which the next point arrives. With the example above it
                // is 1000 + 3 * 600 = 2800, so the timer shows 500 seconds.
                int max = defenseBuilding.startTs + ((nPoints + 1) * scoutsPointData.time2point);

                lblTimer.text = Utils.SecondsToDHMS(max - now);

                // Buying is enabled only when no point is left, not merely when the count is below
                // the maximum.
                buyButton.GetComponent<Button>().interactable = nPoints == 0;
                lblMaxPoints.gameObject.SetActive(false);
                lblTimer.gameObject.SetActive(true);
            }
        }
    }

    public void BuyPressed()
    {
        int cost = GameDataManager.Instance.scoutsPointData.point2c;
        int m;
        int s;
        int c = 0;

        // c receives the credits value from the check and is passed to the store popup. When the
        // check fails, nothing is refilled or spent.
        if (PlayerManager.Instance.player.ResourcesAvailable(0, 0, cost, out m, out s, out c) == false)
        {
            PopupManager.Instance.ShowPopupStore(c);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }

        // The building is refilled locally first, then credits are removed and saved, and the
        // server is told last.
        defenseBuilding.RefillScoutPoints();

        Utils.CreateResourcesParticles(0, 0, cost, buyButton.gameObject);

        bool removed = PlayerManager.Instance.player.RemoveResources(0, 0, cost, "points_scout", "pvp");
        PlayerManager.Instance.player.SaveData();
        MegaManager.Instance.UpdateTopBar();
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        // Send message to server
        CommandManager.Instance.SendScoutBuyCommand();
    }


    public bool ScoutsAvailable()
    {
        return nPoints > 0;
    }
}
