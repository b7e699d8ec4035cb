/*
 * Shows one alliance's tile on the alliance war map. Init fills the name, level, flag and flag
 * count from a JSON object, then lays out the tile for one of two stages. Stage one shows border01
 * and the attack button, and tints the ground only for the player's own alliance. Stage two shows
 * border02, hides the attack button, and takes ground and border colors from the controller,
 * chosen by wonder ownership or by a status string. AttackPressed hands the stored JSON back to
 * the controller, so Init must run before the button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceCountry : MonoBehaviour
{
    #region References
    [Header("Images")]
    public Image border01;
    public Image border02;
    public Image ground;

    public Sprite flagNormal;
    public Sprite flagYellow;

    [Header("Faction Info")]
    public FlagConstructor flag;
    public Image flagImage;
    public Text lblName;
    public Text lblFlags;
    public Text lblLevel;

    [Header("General")]
    public Text lblFlagsAddingInfo;

    public Button btnAttack;

    #endregion

    #region Private Vars

    /// <summary>
    /// The JSON object given to Init. Stage two reads it again, and AttackPressed passes it back to
    /// the controller.
    /// </summary>
    private JSONClass data;
    private AllianceWarMapManager controller;

    /// <summary>
    /// True when the tile is the player's own alliance. When no other case applies, only then does
    /// the ground show homeColor.
    /// </summary>
    private bool mine;

    #endregion

    #region Unity Methods
    void OnDestroy()
    {
        flagNormal = null;
        flagYellow = null;
        flag = null;
        lblName = null;
        lblFlags = null;
        lblLevel = null;
        lblFlagsAddingInfo = null;

        data = null;
        controller = null;

        CleanUpUtils.CleanUp(ref border01);
        CleanUpUtils.CleanUp(ref border02);
        CleanUpUtils.CleanUp(ref ground);

        CleanUpUtils.CleanUp(ref flagImage);
        CleanUpUtils.CleanUp(ref btnAttack);
    }

    public void Init(bool stage01, JSONClass aData, AllianceWarMapManager aController, bool aMine, string status = "")
    {
        data = aData;
        controller = aController;
        mine = aMine;

        lblName.text = data["name"].Value;
        lblLevel.text = data["level"].Value;
        flag.Init(new FlagAlliance(data["flag"].Value));
        // Reading the value as an int and printing it again shows the flag count as a plain
        // integer string.
        lblFlags.text = data["flags"].AsInt.ToString();

        // Hidden here so stage one never shows it. Stage two turns it back on only for the wonder
        // owner.
        lblFlagsAddingInfo.gameObject.SetActive(false);
        if(stage01)
            InitStage01();
        else
            InitStage02(status);
    }

    private void InitStage01()
    {
        if (!mine)
        {
            ground.gameObject.SetActive(false);
        }
        else
        {
            ground.gameObject.SetActive(true);
            ground.color = controller.homeColor;
        }

        border01.gameObject.SetActive(true);
        border02.gameObject.SetActive(false);

        // The attack button is optional on the prefab, so both stages null-check it before
        // toggling it.
        if (btnAttack != null)
            btnAttack.gameObject.SetActive(true);
    }

    private void InitStage02(string status)
    {
        if (data["alliance"].AsInt == controller.wonderOwner)
        {
            lblFlagsAddingInfo.gameObject.SetActive(true);
            // The localized text holds a number placeholder that receives the flags-per-minute
            // value from the game's alliance data.
            lblFlagsAddingInfo.text = string.Format(LocalizationManager.Instance.GetText("tid_adding_NUM_flags"), GameDataManager.Instance.allianceData.flagsPerMinute);
        }
        else
        {
            lblFlagsAddingInfo.gameObject.SetActive(false);
        }

        // With an empty status, colors follow ownership. The wonder-owner check comes first, so an
        // own alliance that holds the wonder gets ownerColor rather than homeColor. A status other
        // than "", "attack" or "edit" leaves the ground and border02 as they were.
        if (status == string.Empty)
        {
            if (data["alliance"].AsInt == controller.wonderOwner)
            {
                ground.gameObject.SetActive(true);
                ground.color = controller.ownerColor;
                border02.color = controller.ownerColor;
            }
            else if (!mine)
            {
                ground.gameObject.SetActive(false);
                border02.color = Color.white;
                ground.gameObject.SetActive(false);
            }
            else
            {
                ground.gameObject.SetActive(true);
                ground.color = controller.homeColor;
                border02.color = Color.white;
            }
        }
        else if (status == "attack")
        {
            ground.gameObject.SetActive(true);
            ground.color = controller.attackingColor;
            border02.color = controller.attackingColor;
        }
        else if (status == "edit")
        {
            ground.gameObject.SetActive(true);
            ground.color = controller.reparingColor;
            border02.color = controller.reparingColor;
        }

        border01.gameObject.SetActive(false);
        border02.gameObject.SetActive(true);

        if (btnAttack != null)
            btnAttack.gameObject.SetActive(false);
    }
    #endregion

    #region Actions


    #endregion

    #region Button Methods
    public void AttackPressed()
    {
        // Passes the stored alliance JSON, so it attacks whichever alliance the last Init call set
        // up.
        controller.AttackPressed(data);
    }


    #endregion
}
