/*
 * Switches between four alliance sub-panels: my alliance, wars, funds and rankings. Each tab
 * handler brightens its own button, dims the other three, activates its panel and calls that
 * panel's Init with the player and this panel. WarPressed works differently: it dims all four
 * buttons and passes "wars" to the MegaManagerAlliance controller. Three of the TurnOnOff helpers
 * also deactivate panelMy, so panelMy must be activated after they run.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyAlliancePanel : MonoBehaviour
{
    public MyAllianceScreen panelMy;
    public AllianceWarsPanel panelWars;
    public AllianceFundsPanel panelFunds;
    public AllianceRankingsPanel panelRankings;
    public BlockerMessager blocker;
    public Image myAllianceButtonImage;
    public Text myAllianceButtonText;
    public Image warButtonImage;
    public Text warButtonText;
    public Image fundButtonImage;
    public Text fundButtonText;
    public Image rankingButtonImage;
    public Text rankingButtonText;

    [HideInInspector]
    public AlliancePlayer player;

    #region CLEANUP
    void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref myAllianceButtonImage);
        CleanUpUtils.CleanUp(ref warButtonImage);
        CleanUpUtils.CleanUp(ref fundButtonImage);
        CleanUpUtils.CleanUp(ref rankingButtonImage);
        panelMy = null;
        panelWars = null;
        panelFunds = null;
        panelRankings = null;
        blocker = null;
        player = null;

        myAllianceButtonText = null;
        warButtonText = null;
        fundButtonText = null;
        rankingButtonText = null;

    }

    #endregion

    /// <summary>
    /// The empty target opens my alliance, "wars" opens wars and "fund" opens funds. Any other
    /// target only stores the player.
    /// </summary>
    public void Init(AlliancePlayer aPlayer, string target = "")
    {
        player = aPlayer;
        if (target == string.Empty)
        {
            MyAliancePressed();
        }
        else if (target == "wars")
        {
            GoToWar();
        }
        else if (target == "fund")
        {
            FundPressed();
        }
    }

    /// <summary>
    /// Unlike the press handlers, this plays no click sound.
    /// </summary>
    public void GoToWar()
    {
        TurnOnOffMyAliance(false);
        TurnOnOffWar(true);
        TurnOnOffFund(false);
        TurnOnOffRanking(false);
        // The wars panel is activated before its Init runs.
        panelWars.gameObject.SetActive(true);
        panelWars.Init(player, this);

        panelMy.gameObject.SetActive(false);
        panelFunds.gameObject.SetActive(false);
        panelRankings.gameObject.SetActive(false);
    }

    public void MyAliancePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        TurnOnOffMyAliance(true);
        TurnOnOffWar(false);
        TurnOnOffFund(false);
        TurnOnOffRanking(false);
        panelWars.gameObject.SetActive(false);
        // Must come after the TurnOnOff calls, because three of them deactivate panelMy.
        panelMy.gameObject.SetActive(true);
        panelMy.Init(player, this);

        panelFunds.gameObject.SetActive(false);
        panelRankings.gameObject.SetActive(false);
    }

    public void WarPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        TurnOnOffMyAliance(false);
        TurnOnOffWar(false);
        TurnOnOffFund(false);
        TurnOnOffRanking(false);
        // No button is brightened here. Showing the wars panel is left to the controller's Init.
        MegaManagerAlliance.Instance.controller.Init("wars");
    }

    public void FundPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        TurnOnOffMyAliance(false);
        TurnOnOffWar(false);
        TurnOnOffFund(true);
        TurnOnOffRanking(false);
        panelWars.gameObject.SetActive(false);

        panelMy.gameObject.SetActive(false);
        panelRankings.gameObject.SetActive(false);
        panelFunds.gameObject.SetActive(true);
        panelFunds.Init(player, this);
    }

    public void RankingPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        TurnOnOffMyAliance(false);
        TurnOnOffWar(false);
        TurnOnOffFund(false);
        TurnOnOffRanking(true);
        panelWars.gameObject.SetActive(false);

        panelMy.gameObject.SetActive(false);
        panelFunds.gameObject.SetActive(false);
        panelRankings.gameObject.SetActive(true);
        panelRankings.Init(this);
    }

    private void TurnOnOffMyAliance(bool isOn)
    {
        // Color.white * 0.5f also halves alpha, giving (0.5, 0.5, 0.5, 0.5), so inactive buttons
        // appear both darker and partly transparent.
        myAllianceButtonImage.color = isOn ? Color.white : (Color.white * 0.5f);
        myAllianceButtonText.color = isOn ? Color.white : (Color.white * 0.5f);
    }

    private void TurnOnOffWar(bool isOn)
    {
        warButtonImage.color = isOn ? Color.white : (Color.white * 0.5f);
        warButtonText.color = isOn ? Color.white : (Color.white * 0.5f);
        // panelMy is hidden whatever isOn is. The wars, funds and ranking helpers all do the same.
        panelMy.gameObject.SetActive(false);
    }

    private void TurnOnOffFund(bool isOn)
    {
        fundButtonImage.color = isOn ? Color.white : (Color.white * 0.5f);
        fundButtonText.color = isOn ? Color.white : (Color.white * 0.5f);
        panelMy.gameObject.SetActive(false);
    }

    private void TurnOnOffRanking(bool isOn)
    {
        rankingButtonImage.color = isOn ? Color.white : (Color.white * 0.5f);
        rankingButtonText.color = isOn ? Color.white : (Color.white * 0.5f);
        panelMy.gameObject.SetActive(false);
    }
}
