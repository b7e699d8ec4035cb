/*
 * Fills a tooltip comparing a titan part's stats at level 1 and level 30. Minimum values come from
 * a separate part built with PlayerTitanPart.CreateUselessTitanPart from a JSON description
 * rebuilt from the part's type, category, modification and class; maximum values come from the
 * pieceStats table through GetMaxArmor. Attack rows are shown only for arms, with the ranged or
 * melee icons matching the arm's attack type; bodies and legs show armour only.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AssemblerPieceTooltip : MonoBehaviour
{
    public Text txtLvlMinArmor;
    public Text txtLvlMaxArmor;
    public Text txtLvlMinArmorValue;
    public Text txtLvlMaxArmorValue;
    public Text txtLvlMinAttack;
    public Text txtLvlMaxAttack;
    public Text txtLvlMinAttackValue;
    public Text txtLvlMaxAttackValue;
    public GameObject objMinAttackRange;
    public GameObject objMinAttackMelee;
    public GameObject objMaxAttackRange;
    public GameObject objMaxAttackMelee;
    public GameObject objAttackMin;
    public GameObject objAttackMax;

    public void Init(PlayerTitanPart ptp)
    {
        // The level captions are fixed text; only the values below depend on the part.
        txtLvlMinArmor.text = LocalizationManager.Instance.GetText("tid_lvl") + " 1";
        txtLvlMaxArmor.text = LocalizationManager.Instance.GetText("tid_lvl") + " 30";
        txtLvlMinAttack.text = LocalizationManager.Instance.GetText("tid_lvl") + " 1";
        txtLvlMaxAttack.text = LocalizationManager.Instance.GetText("tid_lvl") + " 30";
        JSONClass partMin = new JSONClass();
        switch (ptp.titanPart.partType)
        {
            case TitanPartType.ARM:
                // Format argument 2 leads, so a melee arm gives arm_melee_category_modification,
                // with both enum names lower-cased.
                partMin["ref"] = string.Format("{2}_{0}_{1}", ptp.titanPart.titanCategory.ToString().ToLower(),
                               ptp.titanPart.partModification.ToString().ToLower(),
                               ((ptp.titanPart.attackType == AttackType.MELEE) ? "arm_melee" : "arm_ranged"));
                partMin["class"] = ptp.titanPart.titanClass.ToString().ToLower();
                break;
            case TitanPartType.BODY:
                partMin["ref"] = string.Format("body_{0}_{1}", ptp.titanPart.titanCategory.ToString().ToLower(),
                               ptp.titanPart.partModification.ToString().ToLower());
                partMin["class"] = ptp.titanPart.titanClass.ToString().ToLower();
                break;
            case TitanPartType.LEGS:
                partMin["ref"] = string.Format("legs_{0}_{1}", ptp.titanPart.titanCategory.ToString().ToLower(),
                               ptp.titanPart.partModification.ToString().ToLower());
                partMin["class"] = ptp.titanPart.titanClass.ToString().ToLower();
                break;
        }
        PlayerTitanPart ptpMin = PlayerTitanPart.CreateUselessTitanPart(partMin);

        uint[] maxArmor = GetMaxArmor(ptp);

        txtLvlMinArmorValue.text = ptpMin.armor.ToString();
        // For arms GetMaxArmor puts 0 in slot 0, so the max armour label shows 0 while slot 1
        // carries the max damage.
        txtLvlMaxArmorValue.text = maxArmor[0].ToString();
        if (ptp.titanPart.partType == TitanPartType.ARM)
        {
            objAttackMin.SetActive(true);
            objAttackMax.SetActive(true);
            txtLvlMinAttackValue.text = ptpMin.damage.ToString();
            txtLvlMaxAttackValue.text = maxArmor[1].ToString();
            if (ptp.titanPart.attackType == AttackType.RANGED)
            {
                objMinAttackRange.SetActive(true);
                objMaxAttackRange.SetActive(true);
                objMinAttackMelee.SetActive(false);
                objMaxAttackMelee.SetActive(false);
            }
            else
            {
                objMinAttackRange.SetActive(false);
                objMaxAttackRange.SetActive(false);
                objMinAttackMelee.SetActive(true);
                objMaxAttackMelee.SetActive(true);
            }
        }
        else
        {
            objAttackMin.SetActive(false);
            objAttackMax.SetActive(false);
        }
    }

    /// <summary>
    /// Reads one value from pieceStats[class][getIdForMinMax()][modification] and returns it as {
    /// armor, damage }: in slot 1 for arms, in slot 0 for bodies and legs, with the other slot 0.
    /// </summary>
    private uint[] GetMaxArmor(PlayerTitanPart ptp)
    {
        uint armor = 0;
        uint damage = 0;
        uint heal = 0;
        string id = ptp.getIdForMinMax();
        ObmelorDictionary<TitanPartModification, uint> armorDict = GameDataManager.Instance.pieceStats[ptp.titanPart.titanClass][id];

        armor = (uint)((ptp.titanPart.partType == TitanPartType.ARM) ? 0 : armorDict[ptp.titanPart.partModification]);
        damage = (uint)((ptp.titanPart.partType == TitanPartType.ARM) ? armorDict[ptp.titanPart.partModification] : 0);
        return new uint[] { armor, damage };

    }
}
