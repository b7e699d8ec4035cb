/*
 * Fills one market slot. MarketShop supplies the shop's current showroom number, which picks both
 * the showroom entry shown and the cost key used. The element type enables one of four sub-views
 * (piece card, pilot card, resources, artifact), and the matching Init method reads its entry from
 * the game data tables. SetCost then chooses the price, which is shown on either the credits
 * button or the resources button. An inactive slot gets a disabled material on every image except
 * the locked sticker, and its buttons stop responding.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIMarketElement : MonoBehaviour {

    public Text lblTitle;
    public PayResourcesButton cost;
    public PayCreditsButton costCredits;
    public CardPiece card;
    public UIPilotCard uiPilot;
    public GameObject rootResources;
    public GameObject rootArtifact;
    public GameObject rooTitanium;
    public GameObject rootUranium;
    public Text lblTitanium;
    public Text lblUranium;
    public Image imgArtifact;
    public Text lblArtifact;
    public GameObject rootLocked;
    public Text lblLocked;
    public Button but;
    public Button butTodo;
    public MarketController controller;
    public Image lockedSticker;
    /// <summary>
    /// Price type and amount chosen by SetCost; "c" means credits, while "t" and "u" go to the
    /// resources button.
    /// </summary>
    public string costType;
    public int costValue;

    /// <summary>
    /// Current showroom number of this element's shop, used in the "showroom_" and cost keys.
    /// </summary>
    private int num;
    public MarketElementData data;

    public void Init(MarketElementData aData, bool active, MarketController aController, int minBaseLevel)
    {
        data = aData;
        controller = aController;

        num = MarketShop.GetCurrentShowRoom(data.marketShopType);

        card.gameObject.SetActive(data.elementType == MarketElementType.PIECES);
        uiPilot.gameObject.SetActive(data.elementType == MarketElementType.PILOTS);
        rootResources.gameObject.SetActive(data.elementType == MarketElementType.RESOURCES);
        rootArtifact.gameObject.SetActive(data.elementType == MarketElementType.ARTIFACTS);

        switch (data.elementType)
        {
            case MarketElementType.ARTIFACTS:
                InitArtifact();
                break;
            case MarketElementType.PIECES:
                InitPiece();
                break;
            case MarketElementType.RESOURCES:
                InitResources();
                break;
            case MarketElementType.PILOTS:
                InitPilot();
                break;
        }

        SetCost();

        if (costType == "c")
        {
            costCredits.gameObject.SetActive(true);
            cost.gameObject.SetActive(false);
            costCredits.SetValues(costValue, true);
        }
        else
        {
            // Only one of the two values is non-zero: for "t" the amount is the first argument,
            // for "u" the second.
            int currentResourceType = costType == "t" ? costValue : 0;
            int currentResourceQuantity = costType == "u" ? costValue : 0;
            costCredits.gameObject.SetActive(false);
            cost.gameObject.SetActive(true);
            cost.SetValues(currentResourceType, currentResourceQuantity, true);
        }

        foreach (Image image in GetComponentsInChildren<Image>())
        {
            // Null restores the default UI material; the locked sticker keeps its own colours on a
            // greyed slot.
            image.material = active || image == lockedSticker ? null : SharedImagesManagerEx.Instance.disabledUI;
        }

        but.interactable = active;
        butTodo.interactable = active;
        rootLocked.gameObject.SetActive(!active);
        lblLocked.text = LocalizationManager.Instance.GetText("tid_market_locked", minBaseLevel);
    }

    /// <summary>
    /// Walks the types in REWARD_ORDER. A showroom-specific key such as "t_2" beats the plain "t"
    /// for that type, and a later type with a positive cost overwrites an earlier one, so the last
    /// match in the order wins. If nothing matches, costType and costValue keep their earlier
    /// values.
    /// </summary>
    private void SetCost()
    {
        foreach(var name in GameDataManager.Instance.GetGlobal(GLOBAL.REWARD_ORDER).AsArray)
        {
            if (data.costs.ContainsKey(name.Value + "_" + num) && data.costs[name.Value + "_" + num] > 0)
            {
                costType = name.Value;
                costValue = data.costs[name.Value + "_" + num];
            }
            else if(data.costs.ContainsKey(name.Value) && data.costs[name.Value] > 0)
            {
                costType = name.Value;
                costValue = data.costs[name.Value];
            }
        }
    }

    void InitArtifact()
    {
        // The showroom entry's id keys into the market artifact table, whose "artifact" name gives
        // the icon and the rarity title.
        string id = data.showRooms["showroom_" + num];
        JSONClass jsonArtifact = GameDataManager.Instance.marketArtifacts[id];
        string artifactName = jsonArtifact["artifact"];
        imgArtifact.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(artifactName);
        lblArtifact.text = jsonArtifact["amount"];
        Artifact aT = Artifact.GetArtifactBasedOnString(artifactName);
        lblTitle.text = LocalizationManager.Instance.GetText("tid_artifact_" + aT.rarity.ToString().ToLower());
    }

    void InitPiece()
    {
        string id = data.showRooms["showroom_" + num];
        JSONClass jsonTitanPart = GameDataManager.Instance.marketPieces[id];
        PlayerTitanPart titanPart = PlayerTitanPart.CreateFromTitanJSON(jsonTitanPart, false);
        lblTitle.text = LocalizationManager.Instance.GetText("tid_market_" + titanPart.rarity.ToString().ToLower() + "_piece");
        card.Init(titanPart, null, false, 0.3F, 0F);
    }

    void InitResources()
    {
        string id = data.showRooms["showroom_" + num];
        JSONClass jsonMachine = GameDataManager.Instance.marketResources[id];

        // Each resource row is shown only when its amount is positive; "n0" adds group separators
        // without decimals.
        int uranium = jsonMachine["u"].AsInt;
        int titanium = jsonMachine["t"].AsInt;

        rooTitanium.gameObject.SetActive(titanium > 0);
        rootUranium.gameObject.SetActive(uranium > 0);
        lblUranium.text = uranium.ToString("n0");
        lblTitanium.text = titanium.ToString("n0");

        lblTitle.text = LocalizationManager.Instance.GetText("tid_popup_buy_resources_element");
    }

    void InitPilot()
    {
        string id = data.showRooms["showroom_" + num];
        JSONClass jsonPilot = GameDataManager.Instance.marketPilotCards[id];
        string pilot = jsonPilot["pilot"];
        uiPilot.Init(pilot, jsonPilot["cards"].AsInt);
        lblTitle.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
    }

    /// <summary>
    /// Hands this element's data to the controller, which shows the purchase popup.
    /// </summary>
    public void BuyPressed()
    {
        controller.ShowBuyPopup(data);
    }
}
