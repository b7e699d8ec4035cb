/*
 * Drives the market purchase popup for one offer. MarketController calls Init, which picks the
 * price for the current showroom, shows either the credits button or the titanium/uranium button,
 * and activates only the display element that matches the offer's type. ConfirmPressed checks the
 * player's resources, grants the item through the matching Give method, deducts the price and
 * reports the claim. It then runs StartBuyAnimation, which hands off to BoughtAnimationFinished to
 * show the result panel. The element and controller stored by Init are used by every later call,
 * so Init must run before any button handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class MarketBuyPopup : MonoBehaviour
{
    /// <summary>
    /// Set by Init. The GoTo methods use it to close the whole market after closing this popup.
    /// </summary>
    MarketController controller;
    public MarketResourcesElement resourcesElement;
    public MarketArtifactElement artifactElement;
    public MarketPieceElement pieceElement;
    public MarketPilotElement pilotElement;

    public GameObject boughtSprite;
    public GameObject boughtPanel;
    public GameObject okButton;
    public GameObject goButton;

    public Text lblCoins;
    public Text lblGOButton;

    public PayResourcesButton btnCost;
    public PayCreditsButton btnCostCredits;

    /// <summary>
    /// Currency code chosen by SetCost. Init and ConfirmPressed treat "c" as credits, "t" as
    /// titanium and "u" as uranium.
    /// </summary>
    public string costType;
    public int costValue;

    MarketElementData element;

    /// <summary>
    /// Length in seconds of the punch-scale on the bought stamp, and of the wait before the result
    /// panel appears.
    /// </summary>
    float duration = 0.9f;

    void OnDestroy()
    {
        controller = null;
        element = null;
        resourcesElement = null;
        artifactElement = null;
        pieceElement = null;
        pilotElement = null;
        boughtSprite = null;
        boughtPanel = null;
        okButton = null;
        goButton = null;
        lblCoins = null;
        lblGOButton = null;
        btnCost = null;
        btnCostCredits = null;
    }

    public void Init(MarketElementData aElement, MarketController aController)
    {
        controller = aController;
        element = aElement;

        // ShowBuyPopup reuses this same popup for each offer, so the result panel from an earlier
        // purchase is hidden here.
        boughtPanel.SetActive(false);

        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);

        // SetCost fills costType and costValue, and the branch below depends on them.
        SetCost(showRoom);

        // A credits price shows only the credits button. Otherwise the resource button gets
        // costValue in the titanium or the uranium slot and zero in the other.
        if (costType == "c")
        {
            btnCostCredits.gameObject.SetActive(true);
            btnCost.gameObject.SetActive(false);
            btnCostCredits.SetValues(costValue, true);
        }
        else
        {
            int costTitanium = costType == "t" ? costValue : 0;
            int costUranium = costType == "u" ? costValue : 0;

            btnCostCredits.gameObject.SetActive(false);
            btnCost.gameObject.SetActive(true);
            btnCost.SetValues(costTitanium, costUranium, true);
        }

        // All four displays are hidden first so that only the one for this offer's type is
        // visible. An element type outside the four cases leaves all of them hidden.
        resourcesElement.gameObject.SetActive(false);
        artifactElement.gameObject.SetActive(false);
        pieceElement.gameObject.SetActive(false);
        pilotElement.gameObject.SetActive(false);

        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                ShowArtifact();
                break;
            case MarketElementType.PIECES:
                ShowPiece();
                break;
            case MarketElementType.RESOURCES:
                ShowResources();
                break;
            case MarketElementType.PILOTS:
                ShowPilot();
                break;
        }

        // The bought stamp shown by StartBuyAnimation is hidden again for the new offer.
        this.boughtSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks the global reward order and, for each currency code, prefers a positive price under
    /// the showroom-specific key (such as "t_2") over one under the plain key ("t"). A later match
    /// in the order overwrites an earlier one, so the last currency with a positive price wins. For
    /// example, with order ["t","u"], showroom 2 and costs {"t_2":30,"u":50}, the result is "u"
    /// with 50. If nothing matches, costType and costValue keep their previous values.
    /// </summary>
    public void SetCost(int num)
    {
        foreach (JSONNode type in GameDataManager.Instance.GetGlobal(GLOBAL.REWARD_ORDER).AsArray)
        {
            if (element.costs.ContainsKey(type.Value + "_" + num) && element.costs[type.Value + "_" + num] > 0)
            {
                costType = type.Value;
                costValue = element.costs[type.Value + "_" + num];
            }
            else if (element.costs.ContainsKey(type.Value) && element.costs[type.Value] > 0)
            {
                costType = type.Value;
                costValue = element.costs[type.Value];
            }
        }
    }

    /// <summary>
    /// Each Show method finds the offer id for the current showroom under the key "showroom_N" in
    /// element.showRooms, then reads that id from the matching market catalog in GameDataManager.
    /// </summary>
    public void ShowArtifact()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string artifactID = element.showRooms["showroom_" + showRoom];
        JSONClass artifactObj = GameDataManager.Instance.marketArtifacts[artifactID];

        string artifact = artifactObj["artifact"].Value;

        this.artifactElement.gameObject.SetActive(true);
        this.artifactElement.Init(artifact, artifactObj["amount"].Value);
    }

    public void ShowPiece()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string pieceID = element.showRooms["showroom_" + showRoom];
        JSONClass pieceObj = GameDataManager.Instance.marketPieces[pieceID];

        this.pieceElement.gameObject.SetActive(true);
        this.pieceElement.Init(pieceObj);
    }

    public void ShowResources()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string resourceID = element.showRooms["showroom_" + showRoom];
        JSONClass resourcesObj = GameDataManager.Instance.marketResources[resourceID];

        int uranium = resourcesObj["u"].AsInt;
        // Both currencies are read even if one is zero, because MarketResourcesElement hides any
        // amount that is not positive. Note that its Init takes titanium first.
        int titanium = resourcesObj["t"].AsInt;

        this.resourcesElement.gameObject.SetActive(true);
        this.resourcesElement.Init(titanium, uranium);
    }

    public void ShowPilot()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string pilotID = element.showRooms["showroom_" + showRoom];
        JSONClass pilotObj = GameDataManager.Instance.marketPilotCards[pilotID];
        string pilot = pilotObj["pilot"].Value;

        this.pilotElement.gameObject.SetActive(true);
        this.pilotElement.Init(pilot, pilotObj["cards"].AsInt);
    }

    /// <summary>
    /// Only hides the popup. The controller and element stay set, so the GoTo methods can still use
    /// the controller afterwards.
    /// </summary>
    public void ClosePressed()
    {
        this.gameObject.SetActive(false);
    }

    public void ConfirmPressed()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);

        // Stays -1 unless the offer is a piece, in which case GivePiece sets it to the new part's
        // uid.
        int pieceID = -1;
        string argument = string.Empty;

        // Only the variable matching costType receives costValue; the other two are zero.
        int costTitanium = costType == "t" ? costValue : 0;
        int costUranium = costType == "u" ? costValue : 0;
        int costCredits = costType == "c" ? costValue : 0;

        int needTitanium, needUranium, needInGameMoney;

        // ResourcesAvailable reports the shortfall in each currency through the out parameters.
        if (!PlayerManager.Instance.player.ResourcesAvailable(costTitanium, costUranium, costCredits,
            out needTitanium, out needUranium, out needInGameMoney))
        {
            // A resource price opens the no-resources popup with the titanium and uranium
            // shortfall and passes ConfirmPressed as its callback. A credits price opens the store
            // with the missing amount. Both play the error click and return before anything is
            // granted or charged.
            if (costCredits == 0)
            {
                PopupManager.Instance.ShowPopupNoResources(needTitanium, needUranium, ConfirmPressed);
                SoundManager.instance.PlayClick(ButtonClicks.ERROR);
                return;
            }
            else
            {
                PopupManager.Instance.ShowPopupStore(needInGameMoney);
                SoundManager.instance.PlayClick(ButtonClicks.ERROR);
                return;
            }
            
        }

        // The item is granted before the price is removed. argument receives the Give method's
        // identifier, which is used for analytics and for the removal's source label.
        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                argument = GiveArtifact();
                break;
            case MarketElementType.PIECES:
                argument = GivePiece(out pieceID);
                break;
            case MarketElementType.RESOURCES:
                argument = GiveResources();
                break;
            case MarketElementType.PILOTS:
                argument = GivePilot();
                break;
        }

        AnalyticsManager.Instance.MarketClaim(argument);

        // The source label is "market_" plus the identifier, for example "market_t_500_u_0" for a
        // resources offer.
        PlayerManager.Instance.player.RemoveResources(costTitanium, costUranium, costCredits, "market_" + argument, "market");
        MegaManager.Instance.UpdateTopBarInfo();
        // int.Parse throws if packId is not a decimal integer; in that case the animation below
        // does not start.
        CommandManager.Instance.SendMarketClaim(int.Parse(element.packId), pieceID);
        StartCoroutine(StartBuyAnimation());
    }

    /// <summary>
    /// Hides both price buttons, punches the stamp for duration seconds and then shows the result
    /// panel. It then waits a time that depends on the offer type and fades the stamp.
    /// </summary>
    IEnumerator StartBuyAnimation()
    {
        btnCost.gameObject.SetActive(false);
        btnCostCredits.gameObject.SetActive(false);

        boughtSprite.SetActive(true);
        boughtSprite.GetComponent<CanvasGroup>().alpha = 1f;
        iTween.PunchScale(boughtSprite, Vector3.one * 2f, duration);

        yield return new WaitForSeconds(duration);

        BoughtAnimationFinished();

        // Artifacts and resources keep the stamp up for 1 second; pieces and pilots keep it up for
        // 0.2 seconds.
        float timeBoughtSpriteOnScreen = 1f;

        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                break;
            case MarketElementType.PIECES:
                timeBoughtSpriteOnScreen = 0.2f;
                break;
            case MarketElementType.RESOURCES:
                break;
            case MarketElementType.PILOTS:
                timeBoughtSpriteOnScreen = 0.2f;
                break;
        }


        yield return new WaitForSeconds(timeBoughtSpriteOnScreen);

        // The third argument is the reciprocal of the wait: 1 for a 1-second wait and 5 for a
        // 0.2-second wait.
        StartCoroutine(boughtSprite.GetComponent<CanvasGroupFader>().StartFade(0f, 1f, 1f / timeBoughtSpriteOnScreen, 0f));
    }

    /// <summary>
    /// Shows the result panel and the buttons for the offer type. Resources get only OK; the others
    /// also get a go button labelled for the hangar or the academy. The displayed element's Bought
    /// then starts its glow.
    /// </summary>
    private void BoughtAnimationFinished()
    {
        boughtPanel.gameObject.SetActive(true);

        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                goButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(true);
                lblGOButton.text = LocalizationManager.Instance.GetText("tid_market_go_to_hangar");
                artifactElement.Bought();
                break;
            case MarketElementType.PIECES:
                goButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(true);
                lblGOButton.text = LocalizationManager.Instance.GetText("tid_market_go_to_hangar");
                pieceElement.Bought();
                break;
            case MarketElementType.RESOURCES:
                goButton.gameObject.SetActive(false);
                okButton.gameObject.SetActive(true);
                resourcesElement.Bought();
                break;
            case MarketElementType.PILOTS:
                goButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(true);
                lblGOButton.text = LocalizationManager.Instance.GetText("tid_market_go_to_academy");
                pilotElement.Bought();
                break;
        }
    }

    /// <summary>
    /// Adds the configured amount of the artifact to the player, saves, and returns the artifact
    /// string as the identifier.
    /// </summary>
    private string GiveArtifact()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string artifactId = element.showRooms["showroom_" + showRoom];
        JSONClass artifactObj = GameDataManager.Instance.marketArtifacts[artifactId];

        string artifact = artifactObj["artifact"].Value;
        Artifact artifactClass = Artifact.GetArtifactBasedOnString(artifact);
        PlayerManager.Instance.player.AddArtifact(artifactClass, artifactObj["amount"].AsInt);
        PlayerManager.Instance.player.SaveData();

        return artifact;
    }

    private string GivePiece(out int pieceId)
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string pieceID = element.showRooms["showroom_" + showRoom];
        JSONClass pieceObj = GameDataManager.Instance.marketPieces[pieceID];

        // Builds the owned part from the catalog JSON. The second argument is true here, while
        // MarketPieceElement passes false when building the part for display.
        PlayerTitanPart part = PlayerTitanPart.CreateFromTitanJSON(pieceObj, true);

        bool returnToAssembly = false;
        PlayerManager.Instance.player.AddTitanPart(part, ref returnToAssembly);
        PlayerManager.Instance.player.SaveData();

        // The uid must parse as an integer because it is sent with the claim command; int.Parse
        // throws otherwise.
        pieceId = int.Parse(part.uid);

        // The identifier joins class, part type, category, rarity and modification, each in lower
        // case and separated by underscores.
        return part.titanPart.titanClass.ToString().ToLower() + "_" +
               part.titanPart.partType.ToString().ToLower() + "_" +
               part.titanPart.titanCategory.ToString().ToLower() + "_" +
               part.rarity.ToString().ToLower() + "_" +
               part.titanPart.partModification.ToString().ToLower();
    }

    private string GiveResources()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string resourceID = element.showRooms["showroom_" + showRoom];
        JSONClass resourceObj = GameDataManager.Instance.marketResources[resourceID];

        int uranium = resourceObj["u"].AsInt;
        int titanium = resourceObj["t"].AsInt;

        // Grants titanium and uranium with zero credits, and refreshes the top bar before saving.
        PlayerManager.Instance.player.AddResources(titanium, uranium, 0,
            false, "market", "market");
        MegaManager.Instance.UpdateTopBar();
        PlayerManager.Instance.player.SaveData();

		// The identifier encodes both amounts; for example, 500 titanium and no uranium gives
		// "t_500_u_0".
		string argument = $"t_{titanium}_u_{uranium}";

		return argument;
    }

    private string GivePilot()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string pilotID = element.showRooms["showroom_" + showRoom];
        JSONClass pilotObj = GameDataManager.Instance.marketPilotCards[pilotID];
        string pilot = pilotObj["pilot"].Value;
        int pilotCards = pilotObj["cards"].AsInt;
        // Adds the configured number of cards for the pilot, saves, and returns the pilot string
        // as the identifier.
        PlayerManager.Instance.player.AddCards(pilot, pilotCards, true);
        PlayerManager.Instance.player.SaveData();

        return pilot;
    }

    //Onclick on button that confirms go to 2d module
    public void GOPressed()
    {
        // Resources have no destination, and BoughtAnimationFinished keeps the go button hidden
        // for them.
        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                GoToFuser();
                break;
            case MarketElementType.PIECES:
                GoToAssembler();
                break;
            case MarketElementType.RESOURCES:
                break;
            case MarketElementType.PILOTS:
                GoToAcademy();
                break;
        }
    }

    //Change panel to fusser and close this popups
    private void GoToFuser()
    {
        // The popup must close first. controller.ClosePressed closes only the popup while it is
        // active, so with this order it closes the market instead.
        ClosePressed();
        controller.ClosePressed();
        MainMenuController.Instance.OpenBuilding(BuildingType.HANGAR, false);
    }
    //Change panel to assembler and close this popups
    private void GoToAssembler()
    {
        ClosePressed();
        controller.ClosePressed();
        // Opens the hangar, the same building that GoToFuser opens, after closing in the same
        // order.
        MainMenuController.Instance.OpenBuilding(BuildingType.HANGAR, false);
    }
    //Change panel to pilot academy and close this popups
    private void GoToAcademy()
    {
        ClosePressed();
        controller.ClosePressed();
        // Closes in the same order as GoToFuser, then opens the academy building.
        MainMenuController.Instance.OpenBuilding(BuildingType.ACADEMY, false);
    }
}
